using System;

namespace BELBELIO.Net
{
    public class WebOfficeFileMetaRequest : FileMetaRequest
    {
        public override string subPath()
        {
            // This prefixes the base meta path with "/weboffice".
            string path = String.Format("/weboffice{0}", base.subPath());
            return path;
        }
    }
}
