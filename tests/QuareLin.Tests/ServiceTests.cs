/*
 * Exercises the server's service endpoints one flow per test: export links, notices and events,
 * fax lookup and receipt checks, and the web viewer and streaming. Each test first logs in through
 * the shared Api helper, builds a request object and hands its request member to Api.Ok, or to
 * Api.Fails with the answer code it expects. The "server" collection makes xUnit run these tests
 * one after another with the other server test classes, since they share one server and one
 * session.
 */
using System.Collections.Generic;
using System.Linq;
using BELBELIO.Common;
using BELBELIO.Net;
using Xunit;

namespace QuareLin.Tests
{
    [Collection("server")]
    public class ServiceTests
    {
        [Fact]
        public void ExportAnswersAUrlNamingTheFiles()
        {
            Api.LogIn();
            long folder = Api.NewFolder("Export");
            long a = Api.Store(folder, "a.txt", new byte[] { 1 });
            long b = Api.Store(folder, "b.txt", new byte[] { 2 });

            // The URL ends with the ids in the order they were listed, joined by commas; the limit
            // of 3 does not show in the asserted tail.
            string url = Api.Ok<URLResponse>(new ExportURLRequest { startDate = "2024-05-01", expireDate = "2024-05-08", limit = 3, fileIds = new List<long> { a, b } }.request).url;
            Assert.StartsWith(Constants.requestBaseUrl + "/export/", url);
            Assert.EndsWith("fileIds=" + a + "," + b, url);
            // An email export of a single file must answer a different URL from the link export of
            // two files.
            Assert.NotEqual(url, Api.Ok<URLResponse>(new ExportEmailRequest { to = new List<string> { "lee@mail.example" }, startDate = "2024-05-01", expireDate = "2024-05-08", fileIds = new List<long> { a } }.request).url);
            Api.Ok<URLResponse>(new ExportIDRequest { to = new List<string> { "lee" }, startDate = "2024-05-01", expireDate = "2024-05-08", fileIds = new List<long> { a } }.request);
            // An ID export succeeds for a known recipient; the same request to an unknown login id
            // must fail with this code.
            Api.Fails<URLResponse>("38004", new ExportIDRequest { to = new List<string> { "ghost" }, startDate = "2024-05-01", expireDate = "2024-05-08", fileIds = new List<long> { a } }.request);
            // The start date lies after the expiry date, which must be refused with this code.
            Api.Fails<URLResponse>("90400", new ExportURLRequest { startDate = "2024-05-08", expireDate = "2024-05-01", fileIds = new List<long> { a } }.request);
        }

        [Fact]
        public void NoticesAndEventsComeFromTheDataFile()
        {
            Api.LogIn();
            // The expected titles and ids come from the server's data file, so they change when
            // that file does.
            Assert.Equal(new[] { "Service check" }, Api.Ok<NoticeResponse>(new NoticeRequest().request).items.Select(n => n.sj));
            Assert.Equal(7, Api.Ok<GuestNoticeResponse>(new GuestNoticeRequest().request).guestNotice.noticeId);
            Assert.Equal(new[] { "Storage upgrade" }, Api.Ok<EventResponse>(new EventRequest().request).events.Select(e => e.subject));

            // The request's fileManagementNumber of 55 is echoed back as the notice's id.
            var anonymous = Api.Ok<AnnonymousNoticeResponse>(new AnnonymousNoticeRequest { annymtyCnrsManageNo = "AN100", fileManagementNumber = 55 }.request).annonymousNotice;
            Assert.Equal(31, anonymous.noticeId);
            Assert.Equal(55, anonymous.id);
            // An unknown management number fails even when the request is marked as a folder.
            Api.Fails<AnnonymousNoticeResponse>("36001", new AnnonymousNoticeRequest { annymtyCnrsManageNo = "AN999", isFolder = true }.request);
        }

        [Fact]
        public void FaxReceiverAndCheckUseTheReceipts()
        {
            Api.LogIn();
            // The same fax number resolves to different account ids depending on the sender and
            // count sent with it.
            Assert.Equal("lee", Api.Ok<IDResponse>(new FaxReceiverRequest { faxNumber = "0212345678", sender = "0511112222" }.request).id);
            Assert.Equal("kim", Api.Ok<IDResponse>(new FaxReceiverRequest { faxNumber = "0212345678", count = "3" }.request).id);
            Assert.Equal("lee", Api.Ok<IDResponse>(new FaxReceiverRequest { faxNumber = "0212345678", sender = "R&D 본부", count = "2" }.request).id);
            // A fax number with no receipt on file must fail with this code.
            Api.Fails<IDResponse>("36002", new FaxReceiverRequest { faxNumber = "0299999999" }.request);

            Api.Ok<BELBELIOResponse>(new FaxCheckRequest { faxReceiptNumber = "FX-2024-0001" }.request);
            // Only the first receipt number is known to the server, so the second must fail.
            Api.Fails<BELBELIOResponse>("33107", new FaxCheckRequest { faxReceiptNumber = "FX-2024-0002" }.request);
        }

        [Fact]
        public void WebCadEncodingAndStreaming()
        {
            Api.LogIn();
            long file = Api.Store(Api.NewFolder("Media"), "clip.mp4", new byte[] { 0, 0, 1 });
            var session = Api.Ok<WebCadSessionResponse>(new WebCadSessionRequest { id = file.ToString() }.request).session;
            Assert.False(string.IsNullOrEmpty(session.sessionId));
            // Ordinal string comparison, so the check relies on both stamps sharing one sortable
            // text format.
            Assert.True(string.CompareOrdinal(session.sessionEndDt, session.sessionCreatDt) > 0);
            Assert.Equal("2.4.1", Api.Ok<WebCadVersionResponse>(new WebCadVersionRequest().request).webcadVer);

            // One request object is reused so that the encode callback is the only change between
            // the failing and the succeeding call.
            var streaming = new StreamingServerRequest { fileManagementNumber = file, quality = StreamingQuality.HD };
            Api.Fails<StreamingServerResponse>("34001", streaming.request);
            // The callback reports all 2 transcoding jobs complete, after which the same streaming
            // request must succeed.
            Api.Ok<BELBELIOResponse>(new EncodeCallbackRequest { fileid = file.ToString(), jobid = "job-1", trcnt = "2", completecnt = "2" }.request);
            StreamingInfo info = Api.Ok<StreamingServerResponse>(streaming.request).streaming;
            Assert.Equal("720", info.resolution);
            Assert.Contains("/" + file + "/720", info.streamingUrl);
        }
    }
}
