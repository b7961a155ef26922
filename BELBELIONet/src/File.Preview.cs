/*
 * Requests a file's previews with GET /files/{fileId}/preview; the response gives a total count
 * and a list of string IDs, held as two separate fields.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using BELBELIO.Net;

namespace BELBELIO.Net
{
    public class FilePreviewRequest : BELBELIORequest
    {
        [JsonIgnore]
        public long fileId;

        public override String subPath()
        {
            return String.Format("/files/{0}/preview", fileId);
        }

        public void request(Action<FilePreviewResponse> successHandler, Action<string> failedHandler) {
            base.request<FilePreviewResponse>(Method.get, successHandler, failedHandler);
        }
    }

    public class FilePreviewResponse : BELBELIOResponse
    {
        public int total;
        public List<string> ids;
    }
}
