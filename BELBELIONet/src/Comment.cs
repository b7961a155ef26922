namespace BELBELIO.Net
{
    /// <summary>
    /// 폴더/파일 코멘트 정보
    /// </summary>
    public class Comment
    {
        /// <summary>
        /// The value follows the format described here, so it can be built from folderItemType and
        /// folderItemId.
        /// </summary>
        public string id;           // OR.....000000000002124 // 게시글 ID(OR + 폴더아이템타입(D/F) + 폴더아이템ID(16자리의 0을 좌측에 붙임))
        public long folderItemId;       // 폴더 ID
        public string folderItemType;   // 폴더 아이템 타입 (D:폴더, F:파일)
        public string comment;          // 의견 정보
        public string drawing;          // 그림 정보
        public long register;           // 등록자
        public long updusr;             // 수정자
        public string registDt;         // 등록일자
        public string updtDt;           // 수정일시
    }
}
