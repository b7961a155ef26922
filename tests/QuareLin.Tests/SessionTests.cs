/*
 * Checks the login session's life cycle against the server: login fills
 * SharedObject.instance.CurrentSession, logout clears it, and an ended session sent again is
 * refused. One test shows that a synchronous call on such a session raises the static
 * HttpClient.sessionHandler event. Another shows that cancelAllRequest completes twenty requests
 * still in flight. The last two cover a wrong password and the password-change flag, which clears
 * after a delay request.
 */
using System.Collections.Generic;
using BELBELIO.Common;
using BELBELIO.Net;
using Xunit;

namespace QuareLin.Tests
{
    [Collection("server")]
    public class SessionTests
    {
        [Fact]
        public void LoginKeepsTheSessionAndLogoutEndsIt()
        {
            Session session = Api.LogIn();
            Assert.Equal("Kim Minsu", session.nm);
            Api.Ok<BELBELIOResponse>(new UserRequest().request);
            Assert.Equal("Kim Minsu", Api.Ok<UserIdsResponse>(new UserIdsRequest().request).user.name);

            // session.userId is the id the server writes as encOwnerId.
            Assert.Equal(session.userId, Api.List(FolderType.MyFolderAll).Find(i => i.name == "Locked").encOwnerId);

            Api.Ok<BELBELIOResponse>(UserAuthRequest.requestLogout);
            Assert.Null(SharedObject.instance.CurrentSession);
            // The ended session is put back, so the next call sends a session id the server no
            // longer holds.
            SharedObject.instance.CurrentSession = session;
            Api.Fails<BELBELIOResponse>("11004", new UserRequest().request);
        }

        [Fact]
        public void SyncCallAfterLogoutRaisesSessionHandler()
        {
            Session session = Api.LogIn();
            Api.Ok<BELBELIOResponse>(UserAuthRequest.requestLogout);
            SharedObject.instance.CurrentSession = session;

            // Collects what the handler receives so the test can check that exactly one failure
            // was raised.
            var raised = new List<HttpClient.SessionFailed>();
            System.EventHandler<HttpClient.SessionEventArgs> handler = (s, e) => raised.Add(e.failed);
            HttpClient.sessionHandler += handler;
            try
            {
                Assert.Equal("11004", new ItemsRequest { folderType = FolderType.MyFolderAll }.requestSync().code);
            }
            finally
            {
                // The event is static, so the handler is removed in finally; otherwise it would
                // stay attached for the tests that follow.
                HttpClient.sessionHandler -= handler;
            }
            Assert.Equal(HttpClient.SessionFailed.notExist, Assert.Single(raised));
        }

        [Fact]
        public void CancelAllRequestEndsEveryRequestInFlight()
        {
            Api.LogIn();
            var answers = new List<System.Threading.Tasks.Task<ItemsResponse>>();
            for (int i = 0; i < 20; i++)
            {
                var done = new System.Threading.Tasks.TaskCompletionSource<ItemsResponse>();
                // Success and failure both complete the task, a failure with null, so a cancelled
                // request still counts as ended; TrySetResult also tolerates a second completion.
                new ItemsRequest { folderType = FolderType.MyFolderAll }.request(r => done.TrySetResult(r), m => done.TrySetResult(null));
                answers.Add(done.Task);
            }
            HttpClient.cancelAllRequest();
            // WaitAll returns false if any of the 20 tasks is still open after 20 seconds.
            Assert.True(System.Threading.Tasks.Task.WaitAll(answers.ToArray(), 20000));
        }

        [Fact]
        public void WrongPasswordAnswersALoginCode()
        {
            // Starts with no session, so the assertion below shows the failed login did not create
            // one.
            SharedObject.instance.CurrentSession = null;
            Api.Fails<UserAuthResponse>("32020", (ok, fail) => UserAuthRequest.requestLogin("kim", "nope", ok, fail));
            Assert.Null(SharedObject.instance.CurrentSession);
        }

        [Fact]
        public void UsersAreFoundAndPasswordChangeIsDelayed()
        {
            // The first login reports the password-change flag as Y; after the delay request a
            // later login reports N.
            Assert.Equal("Y", Api.Answer<UserAuthResponse>((ok, fail) => { SharedObject.instance.CurrentSession = null; UserAuthRequest.requestLogin("lee", "lee-pass", ok, fail); }).passwordChangeYn);
            // The id is kept before switching accounts because the search below must return the
            // same owner id.
            string leeId = SharedObject.instance.CurrentSession.userId;
            Api.Ok<BELBELIOResponse>(new UserPasswordChangeDelayRequest().request);

            Api.LogIn("kim");
            Api.Ok<BELBELIOResponse>(new SearchUserRequest { id = "lee" }.request);
            Api.Fails<BELBELIOResponse>("38004", new SearchUserRequest { id = "nobody" }.request);
            var info = Api.Ok<ShareSearchUserInfoResponse>(new ShareSearchUserInfoRequest { id = "lee" }.request);
            Assert.Equal(leeId, info.encOwnerId);
            Assert.Equal("Lee Jiwon", info.nm);

            Assert.Equal("N", Api.Answer<UserAuthResponse>((ok, fail) => { SharedObject.instance.CurrentSession = null; UserAuthRequest.requestLogin("lee", "lee-pass", ok, fail); }).passwordChangeYn);
        }
    }
}
