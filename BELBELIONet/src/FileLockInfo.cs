namespace BELBELIO.Net
{
    /// <summary>
    /// 파일 잠금 정보
    /// </summary>
    public class FileLockInfo
    {
        /// <summary>
        /// When true, sessionId holds the session that has the file open for editing.
        /// </summary>
        public bool isLock;         // 파일 잠금 여부(true : 잠김, false : 잠김없음)
        public string sessionId;    // 현재 파일을 잠궈놓고 편집중인 세션ID(잠김이 아닐경우 null)
    }
}
