/*
 * Reports encoding progress with a GET; all four values travel in the query string of the path,
 * and none is serialized.
 */
using Newtonsoft.Json;
using System;
using BELBELIO.Net;

namespace BELBELIO.Net
{
    public class EncodeCallbackRequest : BELBELIORequest
    {
        [JsonIgnore]
        public string fileid;
        [JsonIgnore]
        public string jobid;
        [JsonIgnore]
        public string trcnt;
        [JsonIgnore]
        public string completecnt;
        public override String subPath()
        {
            // A null field formats as an empty string, which gives a part such as jobid=&trcnt=.
            return String.Format("/encode/callback?fileid={0}&jobid={1}&trcnt={2}&completecnt={3}", fileid, jobid, trcnt, completecnt);
        }

        public void request(Action<BELBELIOResponse> successHandler, Action<string> failedHandler) {
            base.request<BELBELIOResponse>(Method.get, successHandler, failedHandler);
        }
    }
}
