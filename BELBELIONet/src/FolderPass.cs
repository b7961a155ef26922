/*
 * Three POST requests share the path pattern /folders/{folderid}/password/{action}, so folder 10
 * with confirm gives /folders/10/password/confirm. The folder ID is JsonIgnored and appears only
 * in the path. Only the serialized password fields differ: confirm sends password, unset sends
 * prePassword, and set sends both.
 */
using Newtonsoft.Json;
using System;
using BELBELIO.Net;

namespace BELBELIO.Net
{
    public class FolderPassConfirmRequest : BELBELIORequest
    {
        // 폴더 비밀번호
        public string password;

        [JsonIgnore]
        public long folderid;
        public override string subPath()
        {
            return String.Format("/folders/{0}/password/confirm", folderid);
        }

        public void request(Action<BELBELIOResponse> successHandler, Action<string> failedHandler) {
            base.request<BELBELIOResponse>(Method.post, successHandler, failedHandler);
        }
    }

    /// <summary>
    /// Sends only the existing password, under the prePassword key.
    /// </summary>
    public class FolderPassUnsetRequest : BELBELIORequest
    {

        // 폴더 비밀번호
        public string prePassword;

        [JsonIgnore]
        public long folderid;
        public override string subPath()
        {
            return String.Format("/folders/{0}/password/unset", folderid);
        }

        public void request(Action<BELBELIOResponse> successHandler, Action<string> failedHandler) {
            base.request<BELBELIOResponse>(Method.post, successHandler, failedHandler);
        }
    }

    /// <summary>
    /// Both password fields are plain public fields, so both are serialized even when one is left
    /// null.
    /// </summary>
    public class FolderPassSetRequest : BELBELIORequest
    {
        // 폴더 비밀번호
        public string password;
        // 기존 폴더 비밀번호
        public string prePassword;

        [JsonIgnore]
        public long folderid;

        public override string subPath()
        {
            return String.Format("/folders/{0}/password/set", folderid);
        }

        public void request(Action<BELBELIOResponse> successHandler, Action<string> failedHandler) {
            base.request<BELBELIOResponse>(Method.post, successHandler, failedHandler);
        }
    }
}
