/*
 * Posts path and id, both public fields in toJson, to /weboffice/info and parses the reply as an
 * ItemsResponse.
 */
using System;
using BELBELIO.Net;

namespace BELBELIO.Net
{
    public class WebOfficeInfoRequest : BELBELIORequest
    {
        public string path;
        public long id;

        public override string subPath()
        {
            return "/weboffice/info";
        }

        public void request(Action<ItemsResponse> successHandler, Action<string> failedHandler)
        {
            this.request<ItemsResponse>(Method.post, successHandler, failedHandler);
        }
    }
}
