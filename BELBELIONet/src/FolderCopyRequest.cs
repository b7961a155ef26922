/*
 * Copies a folder by POST. The source folder number forms the path, so 6 gives /folders/6/copy,
 * while the target folder number is the serialized field.
 */
using Newtonsoft.Json;
using System;
using BELBELIO.Net;

namespace BELBELIO.Net
{
    public class FolderCopyRequest : BELBELIORequest
    {
        // 복사하고자 하는 타겟 폴더 관리번호
        public long folderManagementNumber;
        // 원본 폴더 관리번호
        [JsonIgnore]
        public long srcFolderManagementNumber;
        public override string subPath()
        {
            return string.Format("/folders/{0}/copy", srcFolderManagementNumber);
        }

        public void request(Action<BELBELIOResponse> successHandler, Action<string> failedHandler) {
            base.request<BELBELIOResponse>(Method.post, successHandler, failedHandler);
        }
    }
}
