using System;

namespace BELBELIO.Net
{
    public class WebOfficeFolderRenameRequest : FolderRenameRequest
    {
        public override string subPath()
        {
            // This prefixes the base folder rename path with "/weboffice".
            string path = String.Format("/weboffice{0}", base.subPath());
            return path;
        }
    }
}
