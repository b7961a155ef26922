/*
 * Posts id to /user/searchUser and types the reply as a plain BELBELIOResponse, so only code and
 * message come back as fields.
 */
using System;
using BELBELIO.Common;

namespace BELBELIO.Net
{
    public class SearchUserRequest : BELBELIORequest
    {
        public string id;

        public override string subPath()
        {
            return "/user/searchUser";
        }

        public void request(Action<BELBELIOResponse> successHandler, Action<string> failedHandler)
        {
            this.request<BELBELIOResponse>(Method.post, successHandler, failedHandler);
        }
    }
}
