namespace BELBELIO.Net
{
    /// <summary>
    /// 폴더 상세 정보
    /// </summary>
    public class FolderMetaInfo
    {
        public long folderManagementNumber; // 폴더관리번호
        /// <summary>
        /// The server accepts only Y or N here.
        /// </summary>
        public string folderPasswordYn;     // 폴더비밀번호여부(Y/N, 지정된 값만 입력 가능)
        public long usId;                  // 등록사용자ID
        public string upperFolderManageNo;  // 상위폴더관리번호
        public string folderSttusCode;      // 폴더상태코드
        public string folderTyCode;         // 폴더유형코드
        /// <summary>
        /// 폴더구분(일반: N, 공유그룹폴더:SG, 공유그룹폴더항목:SGI, 설정그룹폴더:CC)
        /// </summary>
        public string folderSe;            
        public string memo;                 // 메모
        public long memoWrterId;           // 메모작성자ID
        public string memoWritngDt;         // 메모작성일시
        public string registDt;             // 등록일시
        public string updtDt;               // 수정일시
        public string encOwnerId;           // 원본SEED키
    }
}
