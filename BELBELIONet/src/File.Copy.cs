/*
 * Copies one file into another folder by POST. The source file number goes into the path, so 12
 * gives /files/12/copy, while the target folder number is the serialized field.
 */
using Newtonsoft.Json;
using System;
using BELBELIO.Net;

namespace BELBELIO.Net
{
    public class FileCopyRequest : BELBELIORequest
    {
        // 파일관리번호
        [JsonIgnore]
        public long fileManagementNumber;
        // 복사를 하고자 하는 타겟 폴더 번호
        public long folderManagementNumber;
        public override String subPath() {
            return String.Format("/files/{0}/copy", fileManagementNumber);
        }

        public void request(Action<BELBELIOResponse> successHandler, Action<string> failedHandler) {
            base.request<BELBELIOResponse>(Method.post, successHandler, failedHandler);
        }
    }
}
