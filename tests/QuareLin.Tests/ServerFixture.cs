/*
 * Starts one in-process StandIn server for the server collection and wraps the library's
 * callback-based requests in blocking helpers. ServerFixture picks a free loopback port, loads
 * data.json, sets Constants.requestBaseUrl and starts the server before any test in the collection
 * sends a request. Api.Answer turns each request's success and failure callbacks into one waited
 * result, and Ok and Fails assert on it. LogIn, NewFolder, List, Upload and Store build on those
 * helpers and all work through SharedObject's current session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using BELBELIO.Common;
using BELBELIO.Net;
using BELBELIOServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace QuareLin.Tests
{
    /// <summary>
    /// Constants.requestBaseUrl and SharedObject's session are process-wide, so every test that
    /// talks to the stand-in runs in this one collection.
    /// </summary>
    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }

    /// <summary>
    /// Starts the stand-in once, in-process on 127.0.0.1 and a free port, with the data file it
    /// ships with, and points the library at it.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        /// <summary>
        /// Owned by the fixture and disposed with it after the last test in the collection.
        /// </summary>
        readonly StandIn server;

        public ServerFixture()
        {
            // Port 0 makes the OS choose a free port; the probe is stopped at once so the server
            // can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            // data.json is read from the test assembly's base directory, so the build must copy it
            // there.
            server = new StandIn(Settings.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")));
            Constants.requestBaseUrl = "http://127.0.0.1:" + port;
            // The server gets the base URL with a trailing slash, while Constants.requestBaseUrl
            // keeps none.
            server.Start(Constants.requestBaseUrl + "/");
        }

        public void Dispose()
        {
            // The session is cleared before the server goes away, so no logged-in state outlives
            // the collection.
            SharedObject.instance.CurrentSession = null;
            server.Dispose();
        }
    }

    /// <summary>
    /// Calls the request classes as the program does: async with handlers, waited for here.
    /// </summary>
    static class Api
    {
        /// <summary>
        /// start receives a success and a failure callback; TrySet keeps only the first answer if
        /// both fire. A failure message becomes an exception that Task.Result rethrows, wrapped in
        /// AggregateException. No answer within 20 seconds fails the assertion.
        /// </summary>
        public static T Answer<T>(Action<Action<T>, Action<string>> start) where T : BELBELIOResponse
        {
            var done = new TaskCompletionSource<T>();
            start(r => done.TrySetResult(r), m => done.TrySetException(new Exception(m)));
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(20)), "no answer");
            return done.Task.Result;
        }

        /// <summary>
        /// The failure text carries the server's code and message, for example "33101 ...".
        /// </summary>
        public static T Ok<T>(Action<Action<T>, Action<string>> start) where T : BELBELIOResponse
        {
            T response = Answer(start);
            Assert.True(response.isSuccess(), response.code + " " + response.message);
            return response;
        }

        /// <summary>
        /// Only the code is compared; a failure callback throws from Answer instead of reaching the
        /// comparison.
        /// </summary>
        public static void Fails<T>(string code, Action<Action<T>, Action<string>> start) where T : BELBELIOResponse
        {
            Assert.Equal(code, Answer(start).code);
        }

        /// <summary>
        /// The session is cleared first, so the returned session is the one this login stored. The
        /// default password is the id plus "-pass", for example kim-pass.
        /// </summary>
        public static Session LogIn(string id = "kim", string password = null)
        {
            SharedObject.instance.CurrentSession = null;
            Ok<UserAuthResponse>((ok, fail) => UserAuthRequest.requestLogin(id, password ?? id + "-pass", ok, fail));
            return SharedObject.instance.CurrentSession;
        }

        /// <summary>
        /// Any FolderNewRequest subtype can be passed to create the folder in that area. The passed
        /// object is overwritten: the name gets "-" and six hex characters of a new GUID (Archive
        /// becomes, for example, Archive-1a2b3c), and checkFolderDup is always Y.
        /// </summary>
        public static long NewFolder(string name, long parent = 0, FolderNewRequest request = null)
        {
            request = request ?? new FolderNewRequest();
            request.folderName = name + "-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            request.upperFolderManagementNumber = parent;
            request.checkFolderDup = "Y";
            return Ok<FolderNewResponse>(request.request).folder.folderManagementNumber;
        }

        /// <summary>
        /// folderType and folderId overwrite the passed request's values, while its other settings,
        /// such as folderOrder, are kept.
        /// </summary>
        public static List<FolderItem> List(FolderType type, long folderId = 0, ItemsRequest request = null)
        {
            request = request ?? new ItemsRequest();
            request.folderType = type;
            request.folderId = folderId;
            return Ok<ItemsResponse>(request.request).folderItems;
        }

        /// <summary>
        /// Uploads as Uploader.startUpload does: asks /upload/server, then posts the multipart
        /// form from the bytes the server already holds (file offset and Range start), sending
        /// the file up to sendUpTo bytes. Answers the file server's JSON.
        /// </summary>
        public static JObject Upload(long folder, string name, byte[] data, int sendUpTo = -1)
        {
            // opert.uploadSize is how many bytes the server already holds. It is used both as the
            // Range start and as the form file's offset, so a resumed upload sends only the rest.
            Session session = SharedObject.instance.CurrentSession;
            var opert = Ok<UploadServerInfoResponse>(new UploadServerInfoRequest
            {
                userId = session.userId, folderManagementNumber = folder, fileName = name, fileSize = data.Length, callType = "C"
            }.request).fileUploadOpert;

            string path = Path.GetTempFileName();
            // With sendUpTo set, the temp file holds only that many leading bytes, while Range end
            // and fileSize still give the full length, so the upload stays partial.
            File.WriteAllBytes(path, sendUpTo < 0 ? data : data.Take(sendUpTo).ToArray());
            var headers = new Dictionary<string, object>
            {
                { "Authorization", "BeforeBearer " + session.sessionId },
                { "Range", new Dictionary<string, long> { { "start", opert.uploadSize }, { "end", data.Length } } }
            };
            // The ids are sent as strings, and the certification values come from Constants.
            var fields = new Dictionary<string, object>
            {
                { "uploadManagementNumber", opert.uploadManagementNumber.ToString() }, { "certificationId", Constants.certificationId },
                { "certificationKey", Constants.certificationKey }, { "userId", session.userId },
                { "folderManagementNumber", opert.folderManagementNumber.ToString() }, { "fileName", name },
                { "fileSize", opert.fileSize.ToString() }, { "callType", "C" }, { "encryptAlternative", "N" },
                { "fileData", new BELBELIO.Net.FormFile { Name = name, ContentType = "application/octet-stream", FilePath = path, offset = opert.uploadSize } }
            };
            // The finally block deletes the temp file whether the post succeeds or throws.
            try
            {
                return JObject.Parse(FileUploader.PostMultipart(opert.uploadUrl, headers, fields));
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Uploads all of data and reads file.fileManagementNumber from the file server's JSON
        /// answer.
        /// </summary>
        public static long Store(long folder, string name, byte[] data)
        {
            return (long)Upload(folder, name, data)["file"]["fileManagementNumber"];
        }
    }
}
