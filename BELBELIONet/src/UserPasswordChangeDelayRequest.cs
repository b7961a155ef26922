/*
 * Posts to /user/passwordChangeDelay with {} as its JSON, since it has no fields, and reports only
 * the base code and message.
 */
using System;
using BELBELIO.Common;

namespace BELBELIO.Net
{
    public class UserPasswordChangeDelayRequest : BELBELIORequest
    {
        public override string subPath()
        {
            return "/user/passwordChangeDelay";
        }

        public void request(Action<BELBELIOResponse> successHandler, Action<string> failedHandler)
        {
            this.request<BELBELIOResponse>(Method.post, successHandler, failedHandler);
        }
    }
}
