/*
 * Fetches the event list with GET /event/list. Each Event keeps every value as a string, including
 * isHtml and the separate begin and end date and time parts, so callers parse them as needed.
 */
using System.Collections.Generic;
using System;
namespace BELBELIO.Net
{
    public class EventRequest : BELBELIORequest
    {
        public override String subPath()
        {
            return "/event/list";
        }

        public void request(Action<EventResponse> successHandler, Action<string> failedHandler) {
            base.request<EventResponse>(Method.get, successHandler, failedHandler);
        }
    }

    public class EventResponse : BELBELIOResponse
    {
        public List<Event> events;

        public class Event
        {
            public string isHtml;
            public string subject;
            public string option;
            public string beginDate;
            public string beginTime;
            public string endDate;
            public string endTime;
            public string summary;
            public string thumbnail;
            public string description;
        }
    }
}
