/*
 * Gets /webcad/version without parameters and delivers the version string in
 * WebCadVersionResponse.webcadVer.
 */
using System;

namespace BELBELIO.Net
{
    public class WebCadVersionRequest : BELBELIORequest
    {
        public override string subPath()
        {
            return "/webcad/version";
        }

        public void request(Action<WebCadVersionResponse> successHandler, Action<string> failedHandler)
        {
            this.request(BELBELIORequest.Method.get, successHandler, failedHandler);
        }
    }
}
