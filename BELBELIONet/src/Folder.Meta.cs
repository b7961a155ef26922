/*
 * Fetches a folder's metadata with GET /folders/{folderManagementNumber}. The number is a string
 * inserted as is, so "15" gives /folders/15; the result arrives in FolderMetaResponse.folder.
 */
using Newtonsoft.Json;
using BELBELIO.Net;
using System;
namespace BELBELIO.Net
{
    public class FolderMetaRequest : BELBELIORequest
    {
        [JsonIgnore]
        public string folderManagementNumber;

        public override String subPath()
        {
            return String.Format("/folders/{0}", folderManagementNumber);
        }

        public void request(Action<FolderMetaResponse> successHandler, Action<string> failedHandler) {
            base.request<FolderMetaResponse>(Method.get, successHandler, failedHandler);
        }
    }

    public class FolderMetaResponse : BELBELIOResponse
    {
        public FolderMetaInfo folder;
    }
}
