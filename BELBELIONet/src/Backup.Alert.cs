/*
 * Builds a POST to /backup/alert that carries a user ID, and hands success or failure to the two
 * callbacks.
 */
using Newtonsoft.Json;
using System;
namespace BELBELIO.Net
{
    public class BackupAlertRequest : BELBELIORequest
    {
        // 사용자 ID
        public string userId;

        public override String subPath()
        {
            return "/backup/alert";
        }

        public void request(Action<BELBELIOResponse> successHandler, Action<string> failedHandler) {
            base.request<BELBELIOResponse>(Method.post, successHandler, failedHandler);
        }
    }
}
