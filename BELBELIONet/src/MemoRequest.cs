/*
 * Registers or deletes a memo on a file or folder. Both operations share the same path and differ
 * only in the HTTP verb: POST registers and DELETE removes.
 */
using Newtonsoft.Json;
using BELBELIO.Net;
using System;
namespace BELBELIO.Net
{
    public class MemoRequest : BELBELIORequest
    {
        // 메모 내용 2048바이트로 제한
        public string memo;

        // 파일ID(폴더의 경우 폴더ID)
        [JsonIgnore]
        public long managementNumber;

        // 폴더 여부
        [JsonIgnore]
        public bool isFolder;

        public override String subPath()
        {
            // isFolder picks the type parameter, so folder 11 gives /memo/11;type=d and file 11
            // gives /memo/11;type=f.
            return String.Format("/memo/{0};type={1}", managementNumber, isFolder ? "d" : "f");
        }

        public void requestRegist(Action<BELBELIOResponse> successHandler, Action<string> failedHandler) {
            base.request<BELBELIOResponse>(Method.post, successHandler, failedHandler);
        }

        public void requestDelete(Action<BELBELIOResponse> successHandler, Action<string> failedHandler) {
            base.request<BELBELIOResponse>(Method.delete, successHandler, failedHandler);
        }
    }
}
