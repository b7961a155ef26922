namespace BELBELIO.Net
{
    /// <summary>
    /// 사용량 정보
    /// </summary>
    public class Capacity
    {
        /// <summary>
        /// Values are as the server sends them; the code does not check that used + usable equals
        /// total.
        /// </summary>
        public long total;   // 전체크기
        public long used;    // 사용된 크기
        public long usable;  // 사용가능 크기
    }
}
