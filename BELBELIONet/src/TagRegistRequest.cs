/*
 * Posts a tag for a file or folder, reusing TagRemoveRequest's path and target fields and adding
 * tag to the JSON.
 */
using System;

namespace BELBELIO.Net
{
    public class TagRegistRequest : TagRemoveRequest
    {
        public string tag;

        public void request(Action<BELBELIOResponse> successHandler, Action<string> failedHandler)
        {
            this.request(BELBELIORequest.Method.post, successHandler, failedHandler);
        }
    }
}
