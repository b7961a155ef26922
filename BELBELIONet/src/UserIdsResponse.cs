using BELBELIO.Common;

namespace BELBELIO.Net
{
    //*
    // * 암호화되지않은 id 조회 응답
    // */
    public class UserIdsResponse : BELBELIOResponse
    {
        public User user;
    }

}
