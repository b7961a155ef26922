/*
 * Renames a folder by POST to /folders/{number}/rename, so 3 gives /folders/3/rename; the new name
 * is the serialized folderName.
 */
using Newtonsoft.Json;
using System;
using BELBELIO.Net;

namespace BELBELIO.Net
{
    public class FolderRenameRequest : BELBELIORequest
    {
        // 폴더명
        public string folderName;

        [JsonIgnore]
        public long folderManagementNumber;
        public override string subPath()
        {
            return String.Format("/folders/{0}/rename", folderManagementNumber);
        }

        public void request(Action<BELBELIOResponse> successHandler, Action<string> failedHandler) {
            base.request<BELBELIOResponse>(Method.post, successHandler, failedHandler);
        }
    }
}
