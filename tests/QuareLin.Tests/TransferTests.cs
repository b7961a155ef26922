/*
 * Runs resumable transfers against the server. The upload test stops a first upload after 20000
 * bytes and checks that the server reports that many held before a second upload finishes the
 * file. The download test asks /download/server for a file server and nonce, then posts to that
 * server by hand with a Range header starting at byte 1000.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using BELBELIO.Common;
using BELBELIO.Net;
using Newtonsoft.Json;
using Xunit;

namespace QuareLin.Tests
{
    [Collection("server")]
    public class TransferTests
    {
        /// <summary>
        /// Each byte is i * 7 wrapped to 0 to 255, so the data varies and a wrong resume offset
        /// shows up as a mismatch.
        /// </summary>
        static byte[] Bytes(int count)
        {
            return Enumerable.Range(0, count).Select(i => (byte)(i * 7)).ToArray();
        }

        [Fact]
        public void UploadResumesFromTheBytesTheServerHolds()
        {
            Api.LogIn();
            long folder = Api.NewFolder("Upload");
            byte[] data = Bytes(50000);

            Assert.Equal(20000, (long)Api.Upload(folder, "big.bin", data, 20000)["uploadSize"]);
            // A partly uploaded file does not yet appear in the folder listing.
            Assert.Empty(Api.List(FolderType.MyFolderAll, folder));

            // The upload info for the same name and size reports the 20000 bytes already held,
            // which is where the next upload resumes.
            var opert = Api.Ok<UploadServerInfoResponse>(new UploadServerInfoRequest { folderManagementNumber = folder, fileName = "big.bin", fileSize = data.Length, callType = "C" }.request).fileUploadOpert;
            Assert.Equal(20000, opert.uploadSize);

            long file = (long)Api.Upload(folder, "big.bin", data)["file"]["fileManagementNumber"];
            // The finished file has all 50000 bytes, not just the part sent after resuming.
            Assert.Equal(data.Length, Api.List(FolderType.MyFolderAll, folder).Single(i => i.id == file).size);
        }

        /// <summary>
        /// Asks /download/server, then posts as Downloader.PostDownloadData does, resuming at 1000.
        /// </summary>
        [Fact]
        public void DownloadAnswersTheFileFromTheRangeStart()
        {
            Session session = Api.LogIn();
            byte[] data = Bytes(4000);
            long file = Api.Store(Api.NewFolder("Download"), "photo.jpg", data);

            var server = Api.Ok<DownloadServerInfoResponse>(new DownloadServerInfoRequest
            {
                userId = session.userId, fileManagementNumber = file, fileOwnerId = WebUtility.UrlEncode(session.userId), callType = "C"
            }.request);
            // The server info answers the same file id it was asked for.
            Assert.Equal(file, server.file.fileManagementNumber);

            var request = (HttpWebRequest)WebRequest.Create(server.fileServer.fileServerUrl);
            request.Method = "POST";
            request.ContentType = "application/json; charset=UTF-8";
            request.KeepAlive = true;
            request.Headers.Add("Authorization", "BeforeBearer " + session.sessionId);
            request.Headers.Add("Nonce", server.nonce.nonceId);
            // Asks for bytes from offset 1000; the response below must hold the remaining 3000
            // bytes of the 4000.
            request.AddRange(1000L, data.Length);
            var body = new Dictionary<string, object>
            {
                { "certificationId", Constants.certificationId }, { "certificationKey", Constants.certificationKey }, { "userId", session.userId },
                { "fileManagementNumber", server.file.fileManagementNumber.ToString() }, { "fileOwnerId", session.userId },
                { "callType", "C" }, { "devInfo", "PC" }, { "osInfo", "Windows_10.0" }, { "svcCallerType", "C" }
            };
            using (var writer = new StreamWriter(request.GetRequestStream()))
                writer.Write(JsonConvert.SerializeObject(body));

            using (var response = request.GetResponse())
            using (var memory = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(memory);
                // The response must equal the stored data from byte 1000 to its end.
                Assert.Equal(data.Skip(1000), memory.ToArray());
            }
        }
    }
}
