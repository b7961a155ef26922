/*
 * Posts per-user share roles for a folder to /share/{folderManageNo};requestType=d. The folder
 * number goes only into that path, and toJson sends only the userRole list as a JSON array.
 */
using System;
using System.Collections.Generic;
using BELBELIO.Common;

namespace BELBELIO.Net
{
    public class ShareProcessRequest : BELBELIORequest
    {
        /// <summary>
        /// Role flags are plain strings passed through unchanged; nothing here checks their values.
        /// </summary>
        public class UserRole
        {
            public string userName;
            public string userUseAuthentication;
            public string userRoleUpload;
            public string userRoleDownload;
            public string userRoleDelete;
            public string userRolePreview;
            public string userRoleComment;
        }


        [Newtonsoft.Json.JsonIgnore]
        public long folderManageNo;
        public List<UserRole> userRole;


        public override string subPath()
        {
            return string.Format("/share/{0};requestType=d", folderManageNo);
        }

        public override string toJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(userRole);
        }

        public void request(Action<BELBELIOResponse> successHandler, Action<string> failedHandler)
        {
            this.request<BELBELIOResponse>(Method.post, successHandler, failedHandler);

        }
    }
}
