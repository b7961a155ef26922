using System.Collections.Generic;
using System;
namespace BELBELIO.Net
{
    /// <summary>
    /// checkedCopy and callType are sent exactly as set, with no checking here. An unset callType
    /// is serialized as null.
    /// </summary>
    public class BackupStoreRequest : BELBELIORequest
    {
        // 폴더 관리번호
        public long folderId;
        // 한 개의 코스에 저장할지 여부 (true:한 개의 코스에 저장,false:분할하여 저장)
        public bool checkedCopy;
        // 호출 유형 (upload : 파일 처리 (예) 이미지 파일 리사이징) index : 색인 삭제 static : static파일 서버 복제 firstDelete : 최초 파일 삭제
        public string callType;
        // 폴더 및 파일 목록 리스트
        public List<BackupItem> items;
        public override String subPath() {
            return "/backup/store";
        }

        public void request(Action<BELBELIOResponse> successHandler, Action<string> failedHandler) {
            base.request<BELBELIOResponse>(Method.post, successHandler, failedHandler);
        }
    }
}
