/*
 * File lock request with /weboffice put in front of the base path, so a base path /a becomes
 * /weboffice/a.
 */
using System;

namespace BELBELIO.Net
{
    public class WebOfficeFileLockRequest : FileLockRequest
    {
        public override string subPath()
        {
            return String.Format("/weboffice{0}", base.subPath());
        }
    }
}
