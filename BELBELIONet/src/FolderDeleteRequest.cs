/*
 * Deletes a folder with HTTP DELETE; the path is built from the JsonIgnored folder number and the
 * complete flag, in the same way as the file delete request.
 */
using Newtonsoft.Json;
using System;
using BELBELIO.Net;

namespace BELBELIO.Net
{
    public class FolderDeleteRequest : BELBELIORequest
    {
        // 폴더 관리번호
        [JsonIgnore]
        public long folderManagementNumber;
        // 완전삭제여부, 값이 다를 경우 휴지통으로 이동
        [JsonIgnore]
        public bool complete;
        public override string subPath()
        {
            string path = string.Format("/folders/{0}", folderManagementNumber);
            // When complete is true, the matrix parameter is appended, so folder 8 gives
            // /folders/8;complete=true; when it is false the path stays /folders/8.
            if (complete)
            {
                path = string.Format("{0};complete=true", path);
            }
            return path;
        }

        public void request(Action<BELBELIOResponse> successHandler, Action<string> failedHandler) {
            base.request<BELBELIOResponse>(Method.delete, successHandler, failedHandler);
        }
    }
}
