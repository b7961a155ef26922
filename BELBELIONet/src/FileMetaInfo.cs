namespace BELBELIO.Net
{
    /// <summary>
    /// 파일 상세 정보
    /// </summary>
    public class FileMetaInfo
    {
        /// <summary>
        /// The server accepts only Y or N here.
        /// </summary>
        public string passwordYn;            // 비밀번호특성(Y/N, 지정된 값만 입력가능)
        public string folderManagementNumber; // 폴더관리번호
        public string fileManagementNumber;   // 파일관리번호
        public int fileVersion;              // 파일버전
        public string fileName;              // 파일명
        public long fileSize;                // 파일크기
        public string path;                  // 경로
        public string memo;                  // 메모
        public string fileHashcodeValue;     // 파일해쉬코드
        public string tag;                   // 태그
        public string encryptAlternative;    // 암호화대체문자
        public string fileEncOwnerId;        // 암호화된 원본SEED키
        public string thumnailCourse;        // 썸네일경로
        public string registDate;            // 등록일자
        public long register;                // 등록자
        public string updateDate;            // 수정일시
        public long updateUser;              // 수정사용자
    }
}
