using System;
using System.Collections.Generic;

namespace BELBELIO.Net
{
    /**
     * 태그 조회 요청 객체
     */ 
    public class TagRequest:TagRemoveRequest
    {
        /// <summary>
        /// This hides the DELETE request with a GET on the same path.
        /// </summary>
        public void request(Action<TagResponse> successHandler, Action<string> failedHandler)
        {
            this.request(BELBELIORequest.Method.get, successHandler, failedHandler);
        }
    }

    /**
     * 태그 조회 응답 객체
     */ 
    public class TagResponse:BELBELIOResponse
    {
        public class TagInfo
        {
            public string name;
            public string flfldrManageNo; //파일,폴더 관리번호 (fileManagementNumber,folderManagementNumber)
            /// <summary>
            /// "f" means file and "d" means folder.
            /// </summary>
            public string flfldrSe; //파일/폴더 구분 f or d
        }

        public List<TagInfo> tag;
    }
}
