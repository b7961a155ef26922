/*
 * Base class for API request objects. Each subclass gives its endpoint through subPath and its
 * payload through public fields or a toJson override, then calls request or requestSynchronous
 * with a verb. The dispatchers route to per-verb helpers, and each helper builds a new HttpClient
 * for that one call. Post, delete and put pass the whole request object to the client, while get
 * passes only the path string. The async helpers report through the success or failure callbacks;
 * the sync helpers return the typed response.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Web;
using BELBELIO.Common;
using System.Windows;
using Newtonsoft.Json;

namespace BELBELIO.Net
{
    public abstract class BELBELIORequest
    {
        /// <summary>
        /// Verbs accepted by request and requestSynchronous; each value maps to one async helper,
        /// and get, post and delete also map to a sync helper.
        /// </summary>
        protected enum Method
        {
            get,
            post,
            delete,
            put
        }

        /// <summary>
        /// Endpoint path for this request; subclasses may embed path parameters and query strings
        /// in it, and the get helpers hand this string straight to the client.
        /// </summary>
        public abstract string subPath();

        /// <summary>
        /// The Response type argument fixes what successHandler receives; the BELBELIOResponse
        /// constraint guarantees code, message and isSuccess exist on it. No client object is kept
        /// between calls.
        /// </summary>
        protected void requestPost<Response>(Action<Response> successHandler,
            Action<string> failedHandler, Dictionary<string, string> additionalHeaders = null) where Response : BELBELIOResponse
        {
            var client = new HttpClient();
            client.requestPost(this, successHandler, failedHandler, additionalHeaders);
        }

        /// <summary>
        /// Only the subPath string reaches the client here, so anything the request needs for a get
        /// must already be in its path or query.
        /// </summary>
        protected void requestGet<Response>(Action<Response> successHandler,
            Action<string> failedHandler, Dictionary<string, string> additionalHeaders = null) where Response : BELBELIOResponse
        {
            var client = new HttpClient();
            client.requestGet(subPath(), successHandler, failedHandler, additionalHeaders);
        }

        protected void requestDelete<Response>(Action<Response> successHandler,
        Action<string> failedHandler, Dictionary<string, string> additionalHeaders = null) where Response : BELBELIOResponse
        {
            var client = new HttpClient();
            client.requestDelete(this, successHandler, failedHandler, additionalHeaders);
        }

        protected void requestPut<Response>(Action<Response> successHandler,
        Action<string> failedHandler, Dictionary<string, string> additionalHeaders = null) where Response : BELBELIOResponse
        {
            var client = new HttpClient();
            client.requestPut(this, successHandler, failedHandler, additionalHeaders);
        }

        /// <summary>
        /// Blocking counterpart of requestPost; it returns whatever the client produces for the
        /// given response type.
        /// </summary>
        protected Response requestPostSync<Response>(Dictionary<string, string> additionalHeaders = null) where Response : BELBELIOResponse
        {
            var client = new HttpClient();
            return client.requestPostSync<Response>(this, additionalHeaders);
        }

        protected Response requestGetSync<Response>(Dictionary<string, string> additionalHeaders = null) where Response : BELBELIOResponse
        {
            var client = new HttpClient();
            return client.requestGetSync<Response>(this, additionalHeaders);
        }

        protected Response requestDeleteSync<Response>(Dictionary<string, string> additionalHeaders = null) where Response : BELBELIOResponse
        {
            var client = new HttpClient();
            return client.requestDeleteSync<Response>(this, additionalHeaders);
        }

        /// <summary>
        /// Single entry point for subclasses: the switch picks the verb helper and passes on the
        /// same handlers and headers. For example, Method.delete goes to requestDelete.
        /// </summary>
        protected void request<Response>(Method method, Action<Response> successHandler, Action<string> failedHandler, Dictionary<string, string> additionalHeaders = null) where Response : BELBELIOResponse
        {
            switch (method)
            {
                case Method.get:
                    this.requestGet<Response>(successHandler, failedHandler, additionalHeaders);
                    break;
                case Method.post:
                    this.requestPost<Response>(successHandler, failedHandler, additionalHeaders);
                    break;
                case Method.delete:
                    this.requestDelete<Response>(successHandler, failedHandler, additionalHeaders);
                    break;
                case Method.put:
                    this.requestPut<Response>(successHandler, failedHandler, additionalHeaders);
                    break;
            }
        }

        /// <summary>
        /// Blocking dispatcher; when no case matches, control reaches default(Response), which is
        /// null for these class types, so callers must handle null.
        /// </summary>
        protected Response requestSynchronous<Response>(Method method, Dictionary<string, string> additionalHeaders = null) where Response : BELBELIOResponse
        {
            switch (method)
            {
                case Method.get:
                    return this.requestGetSync<Response>(additionalHeaders);
                case Method.post:
                    return this.requestPostSync<Response>(additionalHeaders);
                case Method.delete:
                    return this.requestDeleteSync<Response>(additionalHeaders);
            }

            return default(Response);
        }

        /// <summary>
        /// Serializes the public fields and properties of the concrete subclass with Newtonsoft;
        /// fields marked JsonIgnore in subclasses are left out, and several subclasses override
        /// this to emit only a list.
        /// </summary>
        public virtual string toJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
