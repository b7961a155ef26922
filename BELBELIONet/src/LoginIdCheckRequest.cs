/*
 * Posts the id field to /signup/loginIdCheck; the caller learns the outcome only from the base
 * reply's code and message.
 */
using System;


namespace BELBELIO.Net
{
    public class LoginIdCheckRequest : BELBELIORequest
    {
        public string id;

        public override string subPath()
        {
            return "/signup/loginIdCheck";
        }

        public void request(Action<BELBELIOResponse> successHandler, Action<string> failedHandler)
        {
            this.request(BELBELIORequest.Method.post, successHandler, failedHandler);
        }
    }
}
