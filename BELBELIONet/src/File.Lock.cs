/*
 * Reads or changes a file's lock; requestType shapes both the path and the HTTP verb, and the lock
 * data comes back in FileLockResponse.file.
 */
using Newtonsoft.Json;
using System;
using BELBELIO.Net;

namespace BELBELIO.Net
{
    public class FileLockRequest : BELBELIORequest
    {
        // 파일 관리번호
        [JsonIgnore]
        public long fileManagementNumber;
        // 파일 잠금 여부 
        [JsonIgnore]
        public RequestType requestType;
        public enum RequestType { 
            read, change, on, off
        }
        public override String subPath() {
            var lockPath = String.Format("/files/{0}", fileManagementNumber);
            switch(requestType) {
            case RequestType.read:
                case RequestType.change:
                    lockPath = String.Format("{0}/lock", lockPath);
                    break;
                case RequestType.on:
                case RequestType.off:
                    // For on and off, the bool formats as True or False, so file 3 with on gives
                    // /files/3;status=True/lock; read and change both give /files/3/lock.
                    lockPath = String.Format("{0};status={1}/lock", lockPath, requestType == RequestType.on);
                    break;
            }
            return lockPath;
        }

        public void request(Action<FileLockResponse> successHandler, Action<string> failedHandler) {
            // Read maps to GET and every other type maps to PUT; the response type is inferred
            // from successHandler.
            base.request(requestType == RequestType.read ? Method.get : Method.put, successHandler, failedHandler);
        }
    }
    
    public class FileLockResponse: BELBELIOResponse{
        public FileLockInfo file;
    }
}
