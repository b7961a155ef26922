/*
 * Posts id to /webcad/session; the reply's nested Session holds a session id and its creation and
 * end times as strings.
 */
using System;
using BELBELIO.Common;

namespace BELBELIO.Net
{
    public class WebCadSessionRequest : BELBELIORequest
    {
       public string id;

        public override string subPath()
        {
            return "/webcad/session";
        }

        public void request(Action<WebCadSessionResponse> successHandler, Action<string> failedHandler)
        {
            this.request(BELBELIORequest.Method.post, successHandler, failedHandler);
        }

    }
}
