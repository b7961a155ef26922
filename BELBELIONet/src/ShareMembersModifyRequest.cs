/*
 * Posts a list of user permissions to /share/{folderManageNo}/members. The member delete and
 * member lookup requests use the same path format with the delete and get verbs.
 */
using System;
using System.Collections.Generic;
using BELBELIO.Common;
using Newtonsoft.Json;

namespace BELBELIO.Net
{
    /**
     * 공유 사용자 수정
     */ 
    public class ShareMembersModifyRequest : BELBELIORequest
    {
        public class FolderCnrsRole
        {
            public string cnrsAuthorCode;
        }

        public class FolderShareUserPermission
        {
            public string userLoginId;
            public List<FolderCnrsRole> folderCnrsRoles;

            /// <summary>
            /// Starts with an empty role list, so callers can add roles without a null check.
            /// </summary>
            public FolderShareUserPermission() {
                folderCnrsRoles = new List<FolderCnrsRole>();
            }
        }

        [JsonIgnore]
        public long folderManageNo;
        public List<FolderShareUserPermission> permissions;

        /// <summary>
        /// Serializes only the permissions list, so the JSON is a top-level array, for example
        /// [{"userLoginId":...,"folderCnrsRoles":[{"cnrsAuthorCode":...}]}], and folderManageNo
        /// travels only in the path.
        /// </summary>
        public override string toJson()
        {
            return JsonConvert.SerializeObject(permissions);
        }

        public override string subPath()
        {
            return string.Format("/share/{0}/members", folderManageNo);
        }

        public void request(Action<BELBELIOResponse> successHandler, Action<string> failedHandler)
        {
            this.request<BELBELIOResponse>(Method.post, successHandler, failedHandler);
        }
    }
}
