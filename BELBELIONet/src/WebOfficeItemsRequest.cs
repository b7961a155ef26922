using System;

namespace BELBELIO.Net
{
    public class WebOfficeItemsRequest : ItemsRequest
    {
        public override string subPath()
        {
            // This prefixes the base items path with "/weboffice".
            string path = String.Format("/weboffice{0}", base.subPath());
            return path;
        }
    }
}
