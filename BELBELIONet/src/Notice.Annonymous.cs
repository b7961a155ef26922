/*
 * Fetches a notice with GET and returns it in AnnonymousNoticeResponse.annonymousNotice; all three
 * inputs are JsonIgnored and only shape the path.
 */
using Newtonsoft.Json;
using System;
using BELBELIO.Net;

namespace BELBELIO.Net
{
    public class AnnonymousNoticeRequest : BELBELIORequest
    {
        [JsonIgnore]
        public string annymtyCnrsManageNo;

        [JsonIgnore]
        public long fileManagementNumber;

        [JsonIgnore]
        public bool isFolder;

        public override String subPath() {
            // For example, file 5 gives .../5;type=f. A null annymtyCnrsManageNo leaves an empty
            // segment, as in /annonymous//5;type=f.
            return String.Format("/annonymous/{0}/{1};type={2}", annymtyCnrsManageNo,fileManagementNumber, isFolder ? "d" : "f");
        }

        public void request(Action<AnnonymousNoticeResponse> successHandler, Action<string> failedHandler) {
            base.request<AnnonymousNoticeResponse>(Method.get, successHandler, failedHandler);
        }
    }
    
    public class AnnonymousNoticeResponse :BELBELIOResponse {
        public Notice annonymousNotice;
        
        public class Notice {
            public long noticeId;
            public long id;
            public string notice;
        }
    }
}
