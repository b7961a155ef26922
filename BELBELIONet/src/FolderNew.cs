using Newtonsoft.Json;
using System;
using BELBELIO.Net;

namespace BELBELIO.Net
{
    /// <summary>
    /// All four fields, checkFolderDup included, go in the POST body to /folders. The new folder
    /// comes back in FolderNewResponse.folder.
    /// </summary>
    public class FolderNewRequest : BELBELIORequest
    {
        // 폴더명(폴더 생성은 "W" 모드일때로만 제한(사용자 웹),탐색기에서는 예외)
        public string folderName;

        // 폴더 관리번호
        public long upperFolderManagementNumber;

        // 폴더 설명(512자이상 글자제한(한글 같을 경우 256개))
        public string folderDescription;
        public string checkFolderDup;
        public override string subPath()
        {
            return "/folders";
        }

        public void request(Action<FolderNewResponse> successHandler, Action<string> failedHandler) {
            base.request<FolderNewResponse>(Method.post, successHandler, failedHandler);
        }
    }

    public class FolderNewResponse : BELBELIOResponse
    {
        public Folder folder;
    }
}
