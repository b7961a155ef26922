/*
 * Issues a GET to /backup/storage and delivers the result, typed as UsageResponse, or an error
 * string through the supplied callbacks.
 */
using System;
namespace BELBELIO.Net
{
    public class BackupUsageRequest : BELBELIORequest
    {
        public override String subPath()
        {
            return "/backup/storage";
        }

        public void request(Action<UsageResponse> successHandler, Action<string> failedHandler) {
            base.request<UsageResponse>(Method.get, successHandler, failedHandler);
        }
    }
}
