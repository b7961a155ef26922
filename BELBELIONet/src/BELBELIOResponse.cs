/*
 * Base reply with status code and message; isSuccess is true only when code is exactly "00000".
 */
namespace BELBELIO.Net
{
    public class BELBELIOResponse
    {
        public string code;
        public string message;

        public bool isSuccess()
        {
            return code == "00000";
        }
    }
}
