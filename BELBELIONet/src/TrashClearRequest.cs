/*
 * Sends delete to /trash with no parameters; toJson yields {} because there are no public fields,
 * and only code and message come back.
 */
using System;
using BELBELIO.Common;

namespace BELBELIO.Net
{
    public class TrashClearRequest : BELBELIORequest
    {
        public override string subPath()
        {
            return "/trash";
        }

        public void request(Action<BELBELIOResponse> successHandler, Action<string> failedHandler)
        {
            this.request<BELBELIOResponse>(Method.delete, successHandler, failedHandler);
        }
    }
}
