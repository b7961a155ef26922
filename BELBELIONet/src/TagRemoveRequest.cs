/*
 * Deletes tags through /tag/{managementNumber};type=f or d; both fields are JsonIgnore and appear
 * only in the path.
 */
using System;

namespace BELBELIO.Net
{
    public class TagRemoveRequest : BELBELIORequest
    {
        [Newtonsoft.Json.JsonIgnore]
        public long managementNumber;
        [Newtonsoft.Json.JsonIgnore]
        public bool isFolder;

        public override string subPath()
        {
            // isFolder picks d and false picks f; for example, managementNumber 42 with isFolder
            // true gives /tag/42;type=d.
            return string.Format("/tag/{0};type={1}", this.managementNumber, (isFolder ? "d" : "f"));
        }
        public void request(Action<BELBELIOResponse> successHandler, Action<string> failedHandler)
        {
            this.request(BELBELIORequest.Method.delete, successHandler, failedHandler);
        }
    }
}
