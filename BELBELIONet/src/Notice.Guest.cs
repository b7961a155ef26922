/*
 * Fetches a single guest notice with GET /notice/guest; its nested Notice has the same fields as
 * the anonymous notice type but is a separate class.
 */
using System;
namespace BELBELIO.Net
{
    public class GuestNoticeRequest : BELBELIORequest
    {
        public override String subPath()
        {
            return "/notice/guest";
        }

        public void request(Action<GuestNoticeResponse> successHandler, Action<string> failedHandler) {
            base.request<GuestNoticeResponse>(Method.get, successHandler, failedHandler);
        }
    }

    public class GuestNoticeResponse :BELBELIOResponse{
        public Notice guestNotice;

        public class Notice
        {
            public long noticeId;
            public long id;
            public string notice;
        }
    }
}
