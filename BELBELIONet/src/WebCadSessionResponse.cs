/*
 * Inside this class, Session means the nested type, which holds the session id and two time
 * strings.
 */
using BELBELIO.Common;

namespace BELBELIO.Net
{
    public class WebCadSessionResponse : BELBELIOResponse
    {
        public class Session {
            public string sessionId;
            public string sessionCreatDt;
            public string sessionEndDt;
        }

        public Session session;
    }
}
