/*
 * Deletes a file with HTTP DELETE; both fields are JsonIgnored and are used only to build the
 * path.
 */
using Newtonsoft.Json;
using System;

namespace BELBELIO.Net
{
    public class FileDeleteRequest : BELBELIORequest
    {
        // 파일관리번호
        [JsonIgnore]
        public long fileManagementNumber;
        // 완전삭제여부, 값이 다를 경우 휴지통으로 이동
        [JsonIgnore]
        public bool complete;
        public override String subPath() {
            string path = String.Format("/files/{0}", fileManagementNumber);
            // When complete is set, the matrix parameter is appended, so file 7 gives
            // /files/7;complete=true; when it is false the path stays /files/7.
            if (complete)
            {
                path = String.Format("{0};complete=true", path);
            }
            return path;
        }

        public void request(Action<BELBELIOResponse> successHandler, Action<string> failedHandler) {
            base.request<BELBELIOResponse>(Method.delete, successHandler, failedHandler);
        }
    }
}
