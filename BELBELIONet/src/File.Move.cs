/*
 * Moves one file to another folder by POST. The file number forms the path, so 9 gives
 * /files/9/move, and the target folder number is serialized.
 */
using Newtonsoft.Json;
using System;
using BELBELIO.Net;

namespace BELBELIO.Net
{
    public class FileMoveRequest : BELBELIORequest
    {
        // 파일 관리번호
        [JsonIgnore]
        public long fileManagementNumber;
        // 이동하고자 하는 타겟 폴더 번호
        public long folderManagementNumber;
        public override String subPath() {
            return String.Format("/files/{0}/move", fileManagementNumber);
        }

        public void request(Action<BELBELIOResponse> successHandler, Action<string> failedHandler) {
            base.request<BELBELIOResponse>(Method.post, successHandler, failedHandler);
        }
    }
}
