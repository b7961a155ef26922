/*
 * Login reply carrying several account flag strings, the user's name nm and a Session object.
 */
using BELBELIO.Common;

namespace BELBELIO.Net
{
    public class UserAuthResponse : BELBELIOResponse
    {
        public string passwordChangeYn;
        public string freeYn;
        public string couponYn;
        public string guestYn;
        public string nm;
        public Session session;
    }
}
