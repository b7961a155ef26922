/*
 * Gets streaming link information for a file with get on
 * /encode/{fileManagementNumber};resolution={quality}/streaming, where toStringValue turns quality
 * into text. Both inputs are JsonIgnore, so they travel only in the path, and the reply's
 * streaming field holds a StreamingInfo.
 */
using System;
using BELBELIO.Common;

/*
  스트리밍 영상 링크 조회 요청
 */
namespace BELBELIO.Net
{
    public class StreamingServerRequest:BELBELIORequest
    {
        [Newtonsoft.Json.JsonIgnore]
        public long fileManagementNumber;
        [Newtonsoft.Json.JsonIgnore]
        public StreamingQuality quality;

        public override string subPath()
        {

            return string.Format("/encode/{0};resolution={1}/streaming", this.fileManagementNumber, quality.toStringValue());
        }

        public void request(Action<StreamingServerResponse> successHandler, Action<string> failedHandler)
        {
            this.request(BELBELIORequest.Method.get, successHandler, failedHandler);
        }
    }
    public class StreamingServerResponse : BELBELIOResponse
    {
        public StreamingInfo streaming;
    }
}
