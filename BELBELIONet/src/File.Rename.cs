/*
 * Renames a file by POST to /files/{number}/rename, so 4 gives /files/4/rename; the new name is
 * sent as the serialized fileName field.
 */
using Newtonsoft.Json;
using System;
using BELBELIO.Net;

namespace BELBELIO.Net
{
    public class FileRenameRequest : BELBELIORequest
    {
        // 파일 이름(폴더 명은 사용불가)
        public string fileName;

        [JsonIgnore]
        public long fileManagementNumber;

        public override String subPath() {
            return String.Format("/files/{0}/rename", fileManagementNumber);
        }

        public void request(Action<BELBELIOResponse> successHandler, Action<string> failedHandler) {
            base.request<BELBELIOResponse>(Method.post, successHandler, failedHandler);
        }
    }
}
