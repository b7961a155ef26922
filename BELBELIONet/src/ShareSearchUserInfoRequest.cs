/*
 * Posts id to /share/searchUserInfo and delivers a ShareSearchUserInfoResponse with the found
 * user's ids, login, email and name.
 */
using System;
using BELBELIO.Common;

namespace BELBELIO.Net
{
    public class ShareSearchUserInfoRequest : BELBELIORequest
    {
        public string id;

        public override string subPath()
        {
            return string.Format("/share/searchUserInfo");
        }

        public void request(Action<ShareSearchUserInfoResponse> successHandler, Action<string> failedHandler)
        {
            this.request<ShareSearchUserInfoResponse>(Method.post, successHandler, failedHandler);
        }
    }
}
