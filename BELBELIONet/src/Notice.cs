/*
 * Fetches notice items with GET /notice/items into NoticeResponse.items, which is a list of
 * NoticeItem objects.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
namespace BELBELIO.Net
{
    public class NoticeRequest : BELBELIORequest
    {
        public override String subPath()
        {
            return "/notice/items";
        }

        /// <summary>
        /// No fields are sent; the path alone selects the data.
        /// </summary>
        public void request(Action<NoticeResponse> successHandler, Action<string> failedHandler) {
            base.request<NoticeResponse>(Method.get, successHandler, failedHandler);
        }
    }

    public class NoticeResponse : BELBELIOResponse
    {
        public List<NoticeItem> items;
    }
}
