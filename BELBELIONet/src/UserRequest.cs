/*
 * Gets /user as a plain BELBELIOResponse. The second overload takes extra headers, which the base
 * dispatcher forwards to the get helper.
 */
using System;
using System.Collections.Generic;
using BELBELIO.Common;

namespace BELBELIO.Net
{
    public class UserRequest : BELBELIORequest
    {
        public override string subPath()
        {
            return "/user";
        }

        public void request(Action<BELBELIOResponse> successHandler, Action<string> failedHandler)
        {
            this.request<BELBELIOResponse>(Method.get, successHandler, failedHandler);
        }

        /// <summary>
        /// Headers come first in this overload, unlike the base helpers, where they are the
        /// optional last argument.
        /// </summary>
        public void request(Dictionary<string, string> additionalHeaders, Action<BELBELIOResponse> successHandler, Action<string> failedHandler)
        {
            this.request<BELBELIOResponse>(Method.get, successHandler, failedHandler, additionalHeaders);
        }
    }
}
