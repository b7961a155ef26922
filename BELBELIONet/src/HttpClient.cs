/*
 * Sends the app's JSON requests to the server through WebClient, in blocking and callback forms,
 * and keeps the login session that every request's headers depend on. Each request serializes a
 * BELBELIORequest to UTF-8 JSON, resolves its subPath against the base URL, and takes its headers
 * from getHeaders, which add Authorization only while SharedObject holds a session. Responses are
 * deserialized into the caller's BELBELIOResponse type, and some paths map a failing code onto
 * SessionFailed and raise the static sessionHandler event. Async clients sit in the shared
 * _clients list from start to completion so cancelAllRequest can stop them, and each has a timer
 * that cancels it after its timeout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Net;

using Newtonsoft.Json;
using BELBELIO.Common;
using System.Security.Policy;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace BELBELIO.Net
{
    /// <summary>
    /// Instances hold no per-request state beyond baseUri; the session, the event and the client
    /// list are static, so every instance shares them.
    /// </summary>
    public class HttpClient
    {
        // Settings
        private Uri baseUri = new Uri(Constants.requestBaseUrl);
        /// <summary>
        /// Sent as the Content-Type of every request built by getHeaders, including GETs and
        /// DELETEs that carry no JSON body.
        /// </summary>
        static string contentType = "application/json;charset=utf-8";

        /// <summary>
        /// 세션 만료 처리 타입
        /// </summary>
        public enum SessionFailed
        {
            /// <summary>
            /// The numeric values are compared with response.code. A failing response whose code
            /// converts to one of these integers raises sessionHandler, for example "11004" gives
            /// notExist. A code such as 12000 that is not defined here raises nothing. Each
            /// StringValue holds the message for its code.
            /// </summary>
            [StringValue("SESSION 생성에 실패했습니다.")]
            createFail = 11002,              
            [StringValue("세션연장 요청은 1시간에 1번만 가능합니다")]
            holdReqTimeInvalid = 11003,      
            [StringValue("유효한 세션이 아닙니다")]
            notExist = 11004,                
            [StringValue("SESSION_ID 발급개수를 초과하였습니다")]
            countOver = 11005,               
            [StringValue("세션 만료시간까지 24시간 이내로 남았을 경우에만 연장요청이 가능합니다.")]
            failHold = 11006,                
            [StringValue("회원 정보가 존재하지 않습니다")]
            failInvalidUser = 11007,                 
            [StringValue("DUMY SESSION이 아닙니다.")]
            notDumy = 11008,      
            [StringValue("DUMY SESSION은 사용할수 없습니다")]
            dummySessionUseNot = 11009,         
            [StringValue("세션 만료일이 종료 되었습니다")]
            expireEnd = 11010,               
            [StringValue("세션 정보에 USID가 존재 하지 않습니다")]
            sessionExistUsid = 11011,        
            [StringValue("잘못된 세션입니다")]
            sessionFail = 11012,             
        }

        /// <summary>
        /// Tells sessionHandler subscribers which SessionFailed code caused the notification.
        /// </summary>
        public class SessionEventArgs : EventArgs
        {
            public SessionFailed failed { get; set; }
        }

        /// <summary>
        /// Static, so subscribers hear session failures from every HttpClient instance; for async
        /// requests it is raised from inside the completion handler.
        /// </summary>
        public static event EventHandler<SessionEventArgs> sessionHandler;

        /// <summary>
        /// Raises sessionHandler with expireEnd and a fresh HttpClient as sender, so callers get
        /// the same notification that a server-reported expiry produces; it does not clear the
        /// session itself.
        /// </summary>
        public static void forceSessionFail()
        {
            sessionHandler?.Invoke(new HttpClient(), new SessionEventArgs { failed = SessionFailed.expireEnd });
        }

        /// <summary>
        /// A session counts as present exactly when SharedObject.instance.CurrentSession is
        /// non-null; a successful login sets it, and closeSession or a successful logout clears it.
        /// </summary>
        public static bool hasSession()
        {
            return SharedObject.instance.CurrentSession != null;
        }

        /// <summary>
        /// Returns an empty string rather than null when no session exists.
        /// </summary>
        public static string sessionId()
        {
            if (hasSession())
                return SharedObject.instance.CurrentSession.sessionId;

            return "";
        }

        /// <summary>
        /// Only drops the local session reference and sends nothing to the server, unlike
        /// requestLogout; later requests go out without Authorization.
        /// </summary>
        public static void closeSession()
        {
            SharedObject.instance.CurrentSession = null;
        }

        public static Session session()
        {
            return SharedObject.instance.CurrentSession;
        }

        /// <summary>
        /// Adds ValidateServerCertificate to the process-wide certificate callback and limits every
        /// ServicePointManager connection to TLS 1.1 and 1.2, which affects more than this class's
        /// requests.
        /// </summary>
        public static void initSSL()
        {
            ServicePointManager.ServerCertificateValidationCallback +=
                ValidateServerCertificate;

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Builds a fresh header set for each request: Content-Type always, then Authorization
        /// formatted from the session id and the certification id and key when a session exists,
        /// then the caller's extras. WebHeaderCollection.Add on an existing name appends the new
        /// value instead of replacing it, so an extra Authorization is added to the generated one.
        /// </summary>
        private static WebHeaderCollection getHeaders(Dictionary<string, string> additionalHeaders)
        {
            WebHeaderCollection headers = new WebHeaderCollection();
            headers["Content-Type"] = contentType;

            if (hasSession())
                headers.Add("Authorization", String.Format(Constants.authorizationString, sessionId(), Constants.certificationId, Constants.certificationKey));

            if (additionalHeaders != null)
            {
                foreach (var key in additionalHeaders.Keys)
                {
                    headers.Add(key, additionalHeaders[key]);
                }
            }

            return headers;
        }

        /// <summary>
        /// Gives the same Authorization and extras as getHeaders but without Content-Type, as a
        /// plain dictionary. Dictionary.Add throws ArgumentException if an extra key repeats
        /// Authorization while a session exists.
        /// </summary>
        public static Dictionary<string, object> getBrowserHeader(Dictionary<string, string> additionalHeaders = null)
        {
            Dictionary<string, object> headers = new Dictionary<string, object>();

            if (hasSession())
                headers.Add("Authorization", String.Format(Constants.authorizationString, sessionId(), Constants.certificationId, Constants.certificationKey));

            if (additionalHeaders != null)
            {
                foreach (var key in additionalHeaders.Keys)
                {
                    headers.Add(key, additionalHeaders[key]);
                }
            }

            return headers;
        }


        /// <summary>
        /// When no session exists, the request carries the id, the password and the certification
        /// pair. When a session already exists, an empty UserAuthRequest is posted and the session
        /// travels in the Authorization header instead.
        /// </summary>
        public void requestLogin(string id, string pass, Action<UserAuthResponse> successHandler, Action<string> failedHandler)
        {
            UserAuthRequest request = new UserAuthRequest();

            if (!hasSession())
            {
                request = new UserAuthRequest
                {
                    id = id,
                    password = pass,
                    certificationId = Constants.certificationId,
                    certificationKey = Constants.certificationKey
                };
            }

            // 로그인 세션 체크 및 로그인 완료
            requestPost<UserAuthResponse>(request, (response) =>
            {
                // On success the server's session becomes current, and guestYn, couponYn, freeYn
                // and nm are copied from the response onto it, so later headers and isGuest use
                // them.
                if (response.isSuccess())
                {
                    SharedObject.instance.CurrentSession = response.session;
                    SharedObject.instance.CurrentSession.guestYn = response.guestYn;
                    SharedObject.instance.CurrentSession.couponYn = response.couponYn;
                    SharedObject.instance.CurrentSession.freeYn = response.freeYn;
                    SharedObject.instance.CurrentSession.nm = response.nm;
                }

                // Also called for failing responses, so callers must check isSuccess themselves.
                successHandler?.Invoke(response);
            }, (msg) =>
            {
                failedHandler?.Invoke(msg);
            });
        }

        /// <summary>
        /// Sends DELETE to the auth request's subPath; the local session is cleared only if the
        /// server reports success.
        /// </summary>
        public void requestLogout(Action<BELBELIOResponse> successHandler, Action<string> failedHandler)
        {
            UserAuthRequest request = new UserAuthRequest();

            requestDelete(request, (BELBELIOResponse response) =>
            {
                if (response.isSuccess())
                {
                    closeSession();
                }

                successHandler?.Invoke(response);
            }, (msg) =>
            {
                failedHandler?.Invoke(msg);
            });
        }

        /// <summary>
        /// Blocking POST that returns the deserialized response. It returns null when the transfer,
        /// the deserialization or the code conversion throws, because every exception is logged and
        /// swallowed.
        /// </summary>
        public Response requestPostSync<Response>(BELBELIORequest request, Dictionary<string, string> additionalHeaders = null) where Response : BELBELIOResponse
        {
            WebClientEx client = new WebClientEx();
            client.Headers = getHeaders(additionalHeaders);

            string postblock = request.toJson();
            byte[] data = System.Text.Encoding.UTF8.GetBytes(postblock);
            var uri = new Uri(baseUri, request.subPath());

            try
            {
                // UploadData without a method argument sends POST; an HTTP error status throws
                // WebException, so error bodies are never parsed here.
                byte[] byteResponse = client.UploadData(uri, data);
                string stringResponse = System.Text.Encoding.UTF8.GetString(byteResponse);

                Logging.logMessage(String.Format("Post url : {0}", uri.ToString()), LogLevel.DEBUG);
                Logging.logMessage(String.Format("Post data : {0}", stringResponse), LogLevel.DEBUG);

                Response response = JsonConvert.DeserializeObject<Response>(stringResponse);

                // A failing response whose code is a SessionFailed value notifies subscribers
                // before it is returned, for example "11010" gives expireEnd. Convert.ToInt32
                // throws on a non-numeric code, which lands in the catch and yields null.
                if (!response.isSuccess())
                {
                    // 세션 처리
                    int errCode = Convert.ToInt32(response.code);
                    if (Enum.IsDefined(typeof(SessionFailed), errCode))
                    {
                        sessionHandler?.Invoke(this, new SessionEventArgs { failed = (SessionFailed)errCode });
                    }
                }

                return response;
            }
            catch (WebException ex)
            {
                Logging.logMessage(ex.ToString(), LogLevel.DEBUG);
            }
            catch (Exception ex)
            {
                Logging.logMessage(ex.ToString(), LogLevel.DEBUG);
            }

            return null;
        }

        /// <summary>
        /// Async POST that returns nothing. The completion handler passes the parsed body to
        /// successHandler, or a fixed retry message to failedHandler.
        /// </summary>
        public void requestPost<Response>(BELBELIORequest request, Action<Response> successHandler = null, Action<string> failedHandler = null, Dictionary<string, string> additionalHeaders = null) where Response : BELBELIOResponse
        {
            string postblock = request.toJson();
            byte[] data = System.Text.Encoding.UTF8.GetBytes(postblock);
            var uri = new Uri(baseUri, request.subPath());

            var client = new AsncWebClientEx();
            client.Headers = getHeaders(additionalHeaders);

            Logging.logMessage(String.Format("Post url : {0}", uri.ToString()), LogLevel.DEBUG);
            // Login request bodies stay out of the debug log, since they carry the id and
            // password.
            if (!(request is UserAuthRequest))
                Logging.logMessage(String.Format("Request param : {0}", postblock), LogLevel.DEBUG);

            // Subscribed before the upload starts, so the completion cannot be missed.
            client.UploadDataCompleted += (object sender, UploadDataCompletedEventArgs e) =>
            {
                try
                {
                    if (e.Error == null)
                    {
                        string stringResponse = System.Text.Encoding.UTF8.GetString(e.Result);
                        Logging.logMessage(stringResponse, LogLevel.DEBUG);

                        var response = JsonConvert.DeserializeObject<Response>(stringResponse);

                        // The success handler receives every parsed response, including those
                        // whose isSuccess is false; the session-code check below runs only after
                        // it returns.
                        successHandler?.Invoke(response);

                        if (!response.isSuccess())
                        {
                            // 세션 처리
                            int errCode = Convert.ToInt32(response.code);
                            if (Enum.IsDefined(typeof(SessionFailed), errCode))
                            {
                                sessionHandler?.Invoke(this, new SessionEventArgs { failed = (SessionFailed)errCode });
                            }
                        }
                    }
                    else
                    {
                        // For an HTTP error status, WebClient reports a WebException whose
                        // Response still holds the server's body. That body is parsed as JSON and
                        // passed to successHandler like a normal response, without the
                        // session-code check.
                        WebException exception = e.Error as WebException;
                        if (exception != null)
                        {
                            string stringResponse = null;
                            using (StreamReader reader = new StreamReader(exception.Response?.GetResponseStream()))
                            {
                                stringResponse = reader.ReadToEnd();
                                if (stringResponse != null)
                                {
                                    Logging.logMessage(stringResponse, LogLevel.DEBUG);

                                    var response = JsonConvert.DeserializeObject<Response>(stringResponse);

                                    successHandler?.Invoke(response);
                                }
                                else
                                {
                                    throw e.Error;
                                }
                            }
                        }
                        else
                        {
                            // Any other error is rethrown into the catch blocks below, which log
                            // it and call failedHandler.
                            throw e.Error;
                        }
                    }

                }
                catch (WebException ex)
                {
                    Logging.logMessage(ex.ToString(), LogLevel.DEBUG);
                    // Both branches send the same text, so failedHandler gets one fixed message
                    // whatever the cause; the details exist only in the debug log.
                    if (ex.InnerException != null)
                    {
                        failedHandler?.Invoke("일시적으로 서버와 통신이 불안정합니다.\n잠시 후 이용하세요.");
                    }
                    else
                    {
                        failedHandler?.Invoke("일시적으로 서버와 통신이 불안정합니다.\n잠시 후 이용하세요.");
                    }
                }
                catch (Exception ex)
                {
                    Logging.logMessage(ex.ToString(), LogLevel.DEBUG);
                    if (ex.InnerException != null)
                    {
                        failedHandler?.Invoke("일시적으로 서버와 통신이 불안정합니다.\n잠시 후 이용하세요.");
                    }
                    else
                    {
                        failedHandler?.Invoke("일시적으로 서버와 통신이 불안정합니다.\n잠시 후 이용하세요.");
                    }
                }
                finally
                {
                    (sender as AsncWebClientEx).completed();
                    // Stopping the timer just before and removing the client from _clients both
                    // happen whatever the outcome, so a finished request can no longer be
                    // cancelled by its timer or by cancelAllRequest.
                    completeClient(sender as AsncWebClientEx);
                }
            };

            // Registered before sending so cancelAllRequest can reach it while in flight; the
            // timer started in the constructor is already counting.
            startClient(client);

            try
            {
                // Only exceptions thrown synchronously by UploadDataAsync reach these catches;
                // transfer errors arrive in the completion handler instead.
                client.UploadDataAsync(uri, data);
            }
            catch (WebException ex)
            {
                if (ex.InnerException != null)
                {
                    failedHandler?.Invoke("일시적으로 서버와 통신이 불안정합니다.\n잠시 후 이용하세요.");
                }
                else
                {
                    failedHandler?.Invoke("일시적으로 서버와 통신이 불안정합니다.\n잠시 후 이용하세요.");
                }
            }
            catch (Exception ex)
            {
                if (ex.InnerException != null)
                {
                    failedHandler?.Invoke("일시적으로 서버와 통신이 불안정합니다.\n잠시 후 이용하세요.");
                }
                else
                {
                    failedHandler?.Invoke("일시적으로 서버와 통신이 불안정합니다.\n잠시 후 이용하세요.");
                }
            }
        }

        /// <summary>
        /// Blocking DELETE with a JSON body; it uses the same null-on-exception and session-code
        /// handling as requestPostSync.
        /// </summary>
        public Response requestDeleteSync<Response>(BELBELIORequest request, Dictionary<string, string> additionalHeaders = null) where Response : BELBELIOResponse
        {
            WebClientEx client = new WebClientEx();
            client.Headers = getHeaders(additionalHeaders);

            string postblock = request.toJson();
            byte[] data = System.Text.Encoding.UTF8.GetBytes(postblock);
            var uri = new Uri(baseUri, request.subPath());

            Logging.logMessage(String.Format("Delete url : {0}", uri.ToString()), LogLevel.DEBUG);
            Logging.logMessage(String.Format("Delete data : {0}", postblock), LogLevel.DEBUG);

            try
            {
                byte[] byteResponse = client.UploadData(uri, "DELETE", data);
                string stringResponse = System.Text.Encoding.UTF8.GetString(byteResponse);

                Response response = JsonConvert.DeserializeObject<Response>(stringResponse);

                Logging.logMessage(stringResponse, LogLevel.DEBUG);

                if (!response.isSuccess())
                {
                    int errCode = Convert.ToInt32(response.code);
                    if (Enum.IsDefined(typeof(SessionFailed), errCode))
                    {
                        sessionHandler?.Invoke(this, new SessionEventArgs { failed = (SessionFailed)errCode });
                    }
                }

                return response;
            }
            catch (WebException ex)
            {
                Logging.logMessage(ex.ToString(), LogLevel.DEBUG);
            }
            catch (Exception ex)
            {
                Logging.logMessage(ex.ToString(), LogLevel.DEBUG);
            }

            return null;
        }

        /// <summary>
        /// Async PUT, sent and handled as requestDelete is.
        /// </summary>
        public void requestPut<Response>(BELBELIORequest request, Action<Response> successHandler = null, Action<string> failedHandler = null, Dictionary<string, string> additionalHeaders = null) where Response : BELBELIOResponse
        {
            requestDelete(request, successHandler, failedHandler, additionalHeaders, "PUT");
        }

        /// <summary>
        /// Async DELETE by default, or whatever verb is passed as method. Unlike requestPost,
        /// failing responses are not checked against SessionFailed, so sessionHandler is never
        /// raised from here.
        /// </summary>
        public void requestDelete<Response>(BELBELIORequest request, Action<Response> successHandler = null, Action<string> failedHandler = null, Dictionary<string, string> additionalHeaders = null, string method = "DELETE") where Response : BELBELIOResponse
        {
            string postblock = request.toJson();
            byte[] data = System.Text.Encoding.UTF8.GetBytes(postblock);

            var client = new AsncWebClientEx();
            client.Headers = getHeaders(additionalHeaders);

            var uri = new Uri(baseUri, request.subPath());

            Logging.logMessage(String.Format("{0} url : {1}", method, uri.ToString()), LogLevel.DEBUG);
            // Logs only the header names, so the Authorization value stays out of the log; the
            // label reads Delete even when method is PUT.
            Logging.logMessage(String.Format("Delete Header : {0}", String.Join(", ", client.Headers.AllKeys)), LogLevel.DEBUG);

            client.UploadDataCompleted += (object sender, UploadDataCompletedEventArgs e) =>
            {
                try
                {
                    if (e.Error == null)
                    {
                        string stringResponse = System.Text.Encoding.UTF8.GetString(e.Result);
                        Logging.logMessage(stringResponse, LogLevel.DEBUG);

                        var response = JsonConvert.DeserializeObject<Response>(stringResponse);

                        successHandler?.Invoke(response);
                    }
                    else
                    {
                        WebException exception = e.Error as WebException;
                        if (exception != null)
                        {
                            string stringResponse = null;
                            // As in requestPost, the body of an error status is parsed and handed
                            // to successHandler.
                            using (StreamReader reader = new StreamReader(exception.Response?.GetResponseStream()))
                            {
                                stringResponse = reader.ReadToEnd();
                                if (stringResponse != null)
                                {
                                    Logging.logMessage(stringResponse, LogLevel.DEBUG);

                                    var response = JsonConvert.DeserializeObject<Response>(stringResponse);

                                    successHandler?.Invoke(response);
                                }
                                else
                                {
                                    throw e.Error;
                                }
                            }
                        }
                        else
                        {
                            throw e.Error;
                        }
                    }
                }
                catch (WebException ex)
                {
                    Logging.logMessage(ex.ToString(), LogLevel.DEBUG);
                    if (ex.InnerException != null)
                    {
                        failedHandler?.Invoke("일시적으로 서버와 통신이 불안정합니다.\n잠시 후 이용하세요.");
                    }
                    else
                    {
                        failedHandler?.Invoke("일시적으로 서버와 통신이 불안정합니다.\n잠시 후 이용하세요.");
                    }
                }
                catch (Exception ex)
                {
                    Logging.logMessage(ex.ToString(), LogLevel.DEBUG);
                    if (ex.InnerException != null)
                    {
                        failedHandler?.Invoke("일시적으로 서버와 통신이 불안정합니다.\n잠시 후 이용하세요.");
                    }
                    else
                    {
                        failedHandler?.Invoke("일시적으로 서버와 통신이 불안정합니다.\n잠시 후 이용하세요.");
                    }
                }
                finally
                {
                    (sender as AsncWebClientEx).completed();
                    completeClient(sender as AsncWebClientEx);
                }
            };

            // Registered before the send so cancelAllRequest can reach it.
            startClient(client);

            // WebClient sends the body with the DELETE (or PUT) method.
            client.UploadDataAsync(uri, method, data);
        }

        /// <summary>
        /// Blocking GET to request.subPath through DownloadString, which sends no body. It returns
        /// null on any exception and raises sessionHandler for a SessionFailed code, as
        /// requestPostSync does.
        /// </summary>
        public Response requestGetSync<Response>(BELBELIORequest request, Dictionary<string, string> additionalHeaders = null) where Response : BELBELIOResponse
        {
            WebClientEx client = new WebClientEx();
            client.Headers = getHeaders(additionalHeaders);

            string postblock = request.toJson();
            byte[] data = System.Text.Encoding.UTF8.GetBytes(postblock);
            var uri = new Uri(baseUri, request.subPath());

            Logging.logMessage(String.Format("Get url : {0}", uri.ToString()), LogLevel.DEBUG);
            Logging.logMessage(String.Format("Get Header : {0}", String.Join(", ", client.Headers.AllKeys)), LogLevel.DEBUG);

            try
            {
                string stringResponse = client.DownloadString(uri);
                Logging.logMessage(stringResponse, LogLevel.DEBUG);

                Response response = JsonConvert.DeserializeObject<Response>(stringResponse);
                if (!response.isSuccess())
                {
                    // 세션 처리
                    int errCode = Convert.ToInt32(response.code);
                    if (Enum.IsDefined(typeof(SessionFailed), errCode))
                    {
                        sessionHandler?.Invoke(this, new SessionEventArgs { failed = (SessionFailed)errCode });
                    }
                }

                return response;
            }
            catch (WebException ex)
            {    
                Logging.logMessage(ex.ToString(), LogLevel.DEBUG);
            }
            catch (Exception ex)
            {
                Logging.logMessage(ex.ToString(), LogLevel.DEBUG);
            }

            return null;
        }

        /// <summary>
        /// Async GET that takes the sub path directly instead of a request object. Like
        /// requestDelete, it passes parsed error bodies to successHandler and never raises
        /// sessionHandler.
        /// </summary>
        public void requestGet<Response>(string subPath, Action<Response> successHandler = null, Action<string> failedHandler = null, Dictionary<string, string> additionalHeaders = null) where Response : BELBELIOResponse
        {
            var client = new AsncWebClientEx();
            client.Headers = getHeaders(additionalHeaders);

            var uri = new Uri(baseUri, subPath);

            Logging.logMessage(String.Format("Get url : {0}", uri.ToString()), LogLevel.DEBUG);
            Logging.logMessage(String.Format("Get header : {0}", String.Join(", ", client.Headers.AllKeys)), LogLevel.DEBUG);

            client.DownloadStringCompleted += (object sender, DownloadStringCompletedEventArgs e) =>
            {
                try
                {
                    if (e.Error == null)
                    {
                        string stringResponse = e.Result;
                        Logging.logMessage(stringResponse, LogLevel.DEBUG);

                        var response = JsonConvert.DeserializeObject<Response>(stringResponse);
                        successHandler?.Invoke(response);
                    }
                    else
                    {
                        WebException exception = e.Error as WebException;
                        if (exception != null)
                        {
                            string stringResponse = null;
                            using (StreamReader reader = new StreamReader(exception.Response?.GetResponseStream()))
                            {
                                stringResponse = reader.ReadToEnd();
                                if (stringResponse != null)
                                {
                                    Logging.logMessage(stringResponse, LogLevel.DEBUG);

                                    var response = JsonConvert.DeserializeObject<Response>(stringResponse);
                                    successHandler?.Invoke(response);
                                }
                                else
                                {
                                    throw e.Error;
                                }
                            }
                        }
                        else
                        {
                            throw e.Error;
                        }
                    }
                }
                catch (WebException ex)
                {
                    Logging.logMessage("ex - " + ex, LogLevel.DEBUG);
                    if (ex.InnerException != null)
                    {
                        failedHandler?.Invoke("일시적으로 서버와 통신이 불안정합니다.\n잠시 후 이용하세요.");
                    }
                    else
                    {
                        failedHandler?.Invoke("일시적으로 서버와 통신이 불안정합니다.\n잠시 후 이용하세요.");
                    }
                }
                catch (Exception ex)
                {
                    Logging.logMessage("ex - " + ex, LogLevel.DEBUG);
                    if (ex.InnerException != null)
                    {
                        failedHandler?.Invoke("일시적으로 서버와 통신이 불안정합니다.\n잠시 후 이용하세요.");
                    }
                    else
                    {
                        failedHandler?.Invoke("일시적으로 서버와 통신이 불안정합니다.\n잠시 후 이용하세요.");
                    }
                }
                finally
                {
                    (sender as AsncWebClientEx).completed();
                    // The captured client is the same object as sender, so this removes the right
                    // entry.
                    completeClient(client);
                }
            };

            startClient(client);

            client.DownloadStringAsync(uri);
        }


        /// <summary>
        /// Fetches raw bytes from an absolute URL, not one under baseUri, and gets no headers from
        /// getHeaders, so neither Authorization nor Content-Type is sent. Any error, including an
        /// HTTP error status, gives failedHandler the fixed message without the body.
        /// </summary>
        public void download(string url, Action<byte[]> successHandler = null, Action<string> failedHandler = null)
        {
            var client = new AsncWebClientEx();

            var uri = new Uri(url);

            client.DownloadDataCompleted += (object sender, DownloadDataCompletedEventArgs e) =>
            {

                try
                {
                    if (e.Error == null)
                    {
                        successHandler?.Invoke(e.Result);
                    }
                    else
                    {
                        failedHandler?.Invoke("일시적으로 서버와 통신이 불안정합니다.\n잠시 후 이용하세요.");
                    }
                }
                catch (WebException ex)
                {
                    if (ex.InnerException != null)
                    {
                        failedHandler?.Invoke("일시적으로 서버와 통신이 불안정합니다.\n잠시 후 이용하세요.");
                    }
                    else
                    {
                        failedHandler?.Invoke("일시적으로 서버와 통신이 불안정합니다.\n잠시 후 이용하세요.");
                    }
                }
                catch (Exception ex)
                {
                    if (ex.InnerException != null)
                    {
                        failedHandler?.Invoke("일시적으로 서버와 통신이 불안정합니다.\n잠시 후 이용하세요.");
                    }
                    else
                    {
                        failedHandler?.Invoke("일시적으로 서버와 통신이 불안정합니다.\n잠시 후 이용하세요.");
                    }
                }
                finally
                {
                    (sender as AsncWebClientEx).completed();
                    completeClient(client);
                }
            };

            // Registered like the other async calls, so cancelAllRequest also stops downloads.
            startClient(client);

            client.DownloadDataAsync(uri);
        }


        /// <summary>
        /// Shared by all instances; adds, removes and cancelAllRequest can run on different
        /// threads, so each takes the list's lock.
        /// </summary>
        static List<WebClient> _clients = new List<WebClient>();

        /// <summary>
        /// Blocking client whose Timeout, 20000 ms by default, is applied to each request in
        /// GetWebRequest.
        /// </summary>
        class WebClientEx : WebClient
        {
            public int Timeout { get; set; }

            public WebClientEx()
                : this(20000) // Timeout mseconds (20초)
            {
                // Sets the process-wide protocol list again each time an instance is constructed.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            }

            public WebClientEx(int timeout)
            {
                Timeout = timeout;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            }

            /// <summary>
            /// Only logs when the garbage collector finalizes an instance.
            /// </summary>
            ~WebClientEx()
            {
                Logging.logMessage("call WebClientEx destroy", LogLevel.DEBUG);

                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Applies Timeout both to getting the response and to stream reads and writes. It
            /// turns off keep-alive so each request closes its connection, and turns off write
            /// buffering so the body is streamed. The casts assume HttpWebRequest, which holds for
            /// http and https addresses.
            /// </summary>
            protected override WebRequest GetWebRequest(Uri address)
            {
                WebRequest request = base.GetWebRequest(address);
                request.Timeout = Timeout;

                (request as HttpWebRequest).ReadWriteTimeout = Timeout;
                (request as HttpWebRequest).KeepAlive = false;
                (request as HttpWebRequest).AllowWriteStreamBuffering = false;

                return request;
            }
        }

        /// <summary>
        /// Async client with a one-shot watchdog: its timer calls CancelAsync once Timeout ms pass
        /// without the timer being stopped or restarted.
        /// </summary>
        class AsncWebClientEx : WebClient
        {
            public int Timeout { get; set; }


            /// <summary>
            /// Created and started in the constructor, so the countdown begins at construction, not
            /// when the request is sent.
            /// </summary>
            protected System.Timers.Timer timer;

            /// <summary>
            /// Chains to the timeout constructor, so the 20000 ms value reaches the timer as well
            /// as the requests.
            /// </summary>
            public AsncWebClientEx()
                : this(20000) // Timeout mseconds (20초)
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            }

            ~AsncWebClientEx()
            {
                Logging.logMessage("call AsncWebClientEx destroy", LogLevel.DEBUG);

                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Called from each completion handler's finally block, which stops the timer from
            /// cancelling a client that has already finished.
            /// </summary>
            public void completed()
            {
                timer.Enabled = false;
                timer.Stop();
            }

            /// <summary>
            /// With the default 20000, the timer fires once after 20 seconds because AutoReset is
            /// false. The handler removes itself before cancelling, so any later restart of the
            /// timer cancels nothing.
            /// </summary>
            public AsncWebClientEx(int timeout)
            {
                Timeout = timeout;
                timer = new System.Timers.Timer(Timeout);
                System.Timers.ElapsedEventHandler handler = null;
                handler = (object sender, System.Timers.ElapsedEventArgs args) =>
            {
                timer.Elapsed -= handler;
                CancelAsync();
            };
                timer.Elapsed += handler;
                timer.AutoReset = false;
                timer.Enabled = true;
            }


            protected override WebRequest GetWebRequest(Uri address)
            {
                WebRequest request = base.GetWebRequest(address);
                request.Timeout = Timeout;

                (request as HttpWebRequest).ReadWriteTimeout = Timeout;
                (request as HttpWebRequest).KeepAlive = false;
                (request as HttpWebRequest).AllowWriteStreamBuffering = false;

                return request;
            }

            /// <summary>
            /// Only forwards to the base; upload progress does not restart the timer, only download
            /// progress does.
            /// </summary>
            protected override void OnUploadDataCompleted(UploadDataCompletedEventArgs e)
            {
                base.OnUploadDataCompleted(e);
            }

            /// <summary>
            /// Each chunk received restarts the countdown, so a download is cancelled only after
            /// Timeout ms with no progress. For example, a 60-second download that keeps receiving
            /// data is not cut off at 20 seconds.
            /// </summary>
            protected override void OnDownloadProgressChanged(DownloadProgressChangedEventArgs e)
            {
                base.OnDownloadProgressChanged(e);

                timer.Stop();
                timer.Start();
            }
        }

        /// <summary>
        /// The Contains check keeps a client from being listed twice; the lock keeps completion
        /// handlers and cancelAllRequest from changing the list at the same time.
        /// </summary>
        private void startClient(WebClient client)
        {
            lock (_clients)
                if (!_clients.Contains(client))
                    _clients.Add(client);
        }

        /// <summary>
        /// Called from completion handlers; removing a client that is absent, as after
        /// cancelAllRequest has cleared the list, does nothing.
        /// </summary>
        private void completeClient(WebClient client)
        {
            lock (_clients)
                if (_clients.Contains(client))
                    _clients.Remove(client);
        }

        /// <summary>
        /// Cancels and disposes every in-flight client. It walks a copy of the list, since
        /// completion handlers remove from it, on this thread or others.
        /// </summary>
        public static void cancelAllRequest()
        {
            // Monitor locks are reentrant, so a completion handler that runs on this same thread
            // can still take the lock in completeClient. Handlers on other threads wait until the
            // list is cleared and then find nothing to remove.
            lock (_clients)
            {
                foreach (WebClient client in _clients.ToArray())
                {
                    client.CancelAsync();
                    client.Dispose();
                }

                _clients.Clear();
            }
        }

        /// <summary>
        /// Accepts a server certificate only when the platform reports no SSL policy errors; a name
        /// mismatch or any chain error makes it return false and the connection fails.
        /// </summary>
        public static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {

            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }
    }
}
