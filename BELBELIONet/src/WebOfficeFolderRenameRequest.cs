/*
 * Folder rename request with /weboffice put in front of the base path, so /a becomes /weboffice/a.
 */
using System;

namespace BELBELIO.Net
{
    public class WebOfficeFolderRenameRequest : FolderRenameRequest
    {
        public override string subPath()
        {
            return String.Format("/weboffice{0}", base.subPath());
        }
    }
}
