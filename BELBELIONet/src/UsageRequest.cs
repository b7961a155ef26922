/*
 * Posts to /user/usage and types the reply as UsageResponse; folderManagementNumber is a public
 * field without JsonIgnore, so toJson includes it.
 */
using System;
using BELBELIO.Common;

namespace BELBELIO.Net
{
    public class UsageRequest : BELBELIORequest
    {
        public long folderManagementNumber;

        public override string subPath()
        {
            return "/user/usage";
        }

        public void request(Action<UsageResponse> successHandler, Action<string> failedHandler)
        {
            this.request<UsageResponse>(Method.post, successHandler, failedHandler);
        }

    }
}
