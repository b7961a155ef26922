namespace BELBELIO.Net
{
    /// <summary>
    /// 공지사항 정보
    /// </summary>
    public class NoticeItem
    {
        public string usable;        // 사용여부(Y/N)
        public string noticeSn;      // 공지사항일련번호
        public string htmlUseAt;     // HTML사용여부(Y/N)
        public string sj;            // 제목
        public string descript;      // 내용
        public string mainNoticeAt;  // 메인공지여부(Y/N)
        public string activeAt;      // 게시여부(Y/N)
        public long rdcnt;           // 조회수
        public string register;      // 등록자
        /// <summary>
        /// Unlike the string dates in the other models, these are numbers.
        /// </summary>
        public long registDt;        // 등록일시
        public string updusr;        // 수정자
        public long updtDt;          // 수정일시
    }
}
