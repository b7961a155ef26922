/*
 * Fetches a file's metadata with GET /files/{fileId}. The ID is a string here and goes into the
 * path as is; the result arrives in FileMetaResponse.file.
 */
using Newtonsoft.Json;
using System;
using BELBELIO.Net;

namespace BELBELIO.Net
{
    public class FileMetaRequest : BELBELIORequest
    {
        [JsonIgnore]
        public string fileId;

        public override String subPath()
        {
            return String.Format("/files/{0}", fileId);
        }

        public void request(Action<FileMetaResponse> successHandler, Action<string> failedHandler) {
            base.request<FileMetaResponse>(Method.get, successHandler, failedHandler);
        }
    }
    
    public class FileMetaResponse : BELBELIOResponse
    {
        public FileMetaInfo file;
    }
}
