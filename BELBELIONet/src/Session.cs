using System.Collections.Generic;

namespace BELBELIO.Net
{
    /// <summary>
    /// A login session as the server issues it; the account flags are copied onto it after login.
    /// </summary>
    public class Session
    {
        public string sessionId;
        public string userId;
        public string guestYn;
        public string couponYn;
        public string freeYn;
        public string nm;

        public bool isGuest()
        {
            return guestYn == "Y";
        }
    }

    public class User
    {
        public string name;
        public List<string> users;
    }
}
