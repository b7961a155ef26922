/*
 * Checks ordinary folder and file operations against the shared server: copy, move and delete with
 * trash, a copy into a missing folder, folder passwords, preview order, locks, comments, recent
 * file, usage and login-id checks. Each test logs in through Api.LogIn, builds its own folders
 * through Api.NewFolder and uploads through Api.Store. The random name suffixes keep tests on the
 * one server from clashing. Results are checked by listing or by the codes the server answers.
 */
using System.Linq;
using BELBELIO.Net;
using Xunit;

namespace QuareLin.Tests
{
    [Collection("server")]
    public class FolderFileTests
    {
        [Fact]
        public void CopiedFileGoesToTrashAndTrashIsCleared()
        {
            Api.LogIn();
            long source = Api.NewFolder("Source");
            long target = Api.NewFolder("Target");
            long file = Api.Store(source, "plan.doc", new byte[] { 1, 2, 3 });
            // A folder named like an existing file in the same folder, with checkFolderDup=Y, is
            // expected to answer 33101, so the duplicate check covers file names too.
            Api.Fails<FolderNewResponse>("33101", new FolderNewRequest { folderName = "plan.doc", upperFolderManagementNumber = source, checkFolderDup = "Y" }.request);

            Api.Ok<BELBELIOResponse>(new FileCopyRequest { fileManagementNumber = file, folderManagementNumber = target }.request);
            // target is new and empty before the copy, so its single item is the copy.
            long copy = Api.List(FolderType.MyFolderAll, target).Single().id;
            // Copying target into source happens before the move. The original then arrives in
            // target, where plan.doc already exists, and becomes plan.doc (1).
            Api.Ok<BELBELIOResponse>(new FolderCopyRequest { srcFolderManagementNumber = target, folderManagementNumber = source }.request);
            Api.Ok<BELBELIOResponse>(new FileMoveRequest { fileManagementNumber = file, folderManagementNumber = target }.request);
            Assert.Equal(new[] { "plan.doc", "plan.doc (1)" }, Api.List(FolderType.MyFolderAll, target).Select(i => i.name));

            // Without complete, the delete sends the copy to trash, as the next line checks.
            Api.Ok<BELBELIOResponse>(new FileDeleteRequest { fileManagementNumber = copy }.request);
            Assert.Contains(Api.List(FolderType.Trash), i => i.id == copy);
            // With complete=true, source is removed outright; the last check shows it is gone from
            // the Folder listing.
            Api.Ok<BELBELIOResponse>(new FolderDeleteRequest { folderManagementNumber = source, complete = true }.request);
            Api.Ok<BELBELIOResponse>(new FolderMoveRequest { srcFolderManagementNumber = target, folderManagementNumber = Api.NewFolder("Parent") }.request);
            // Clearing trash empties it entirely, including the copy deleted above.
            Api.Ok<BELBELIOResponse>(new TrashClearRequest().request);
            Assert.Empty(Api.List(FolderType.Trash));
            Assert.DoesNotContain(Api.List(FolderType.Folder), i => i.id == source);
        }

        [Fact]
        public void CopyIntoAMissingFolderFails()
        {
            Api.LogIn();
            long file = Api.Store(Api.NewFolder("Orphan"), "x.txt", new byte[] { 9 });
            // The copy targets folder id 987654, which this test never creates, and expects 33103.
            Api.Fails<BELBELIOResponse>("33103", new FileCopyRequest { fileManagementNumber = file, folderManagementNumber = 987654 }.request);
        }

        [Fact]
        public void FolderPasswordIsSetOnlyWithThePreviousOne()
        {
            Api.LogIn();
            long folder = Api.NewFolder("Vault");
            // The first password needs no prePassword. A change with the wrong prePassword answers
            // 33105, and with the right one it succeeds. Confirm and unset then use the new
            // password, and after unset the meta reports folderPasswordYn as N.
            Api.Ok<BELBELIOResponse>(new FolderPassSetRequest { folderid = folder, password = "one" }.request);
            Api.Fails<BELBELIOResponse>("33105", new FolderPassSetRequest { folderid = folder, password = "two", prePassword = "wrong" }.request);
            Api.Ok<BELBELIOResponse>(new FolderPassSetRequest { folderid = folder, password = "two", prePassword = "one" }.request);
            Api.Ok<BELBELIOResponse>(new FolderPassConfirmRequest { folderid = folder, password = "two" }.request);
            Api.Ok<BELBELIOResponse>(new FolderPassUnsetRequest { folderid = folder, prePassword = "two" }.request);
            Assert.Equal("N", Api.Ok<FolderMetaResponse>(new FolderMetaRequest { folderManagementNumber = folder.ToString() }.request).folder.folderPasswordYn);
        }

        [Fact]
        public void FilePreviewLockAndComments()
        {
            Api.LogIn();
            long folder = Api.NewFolder("Album");
            long b = Api.Store(folder, "b.png", new byte[] { 2 });
            long a = Api.Store(folder, "a.png", new byte[] { 1 });
            // The preview of b lists both files in the folder (total 2), with a's id first
            // although b was stored first, so the order is not upload order.
            var preview = Api.Ok<FilePreviewResponse>(new FilePreviewRequest { fileId = b }.request);
            Assert.Equal(2, preview.total);
            Assert.Equal(new[] { a.ToString(), b.ToString() }, preview.ids);

            // With no requestType, the request only reads the state. change locks the file and
            // records the current session id, and off releases it.
            Assert.False(Api.Ok<FileLockResponse>(new FileLockRequest { fileManagementNumber = a }.request).file.isLock);
            var locked = Api.Ok<FileLockResponse>(new FileLockRequest { fileManagementNumber = a, requestType = FileLockRequest.RequestType.change }.request).file;
            Assert.True(locked.isLock);
            Assert.Equal(BELBELIO.Common.SharedObject.instance.CurrentSession.sessionId, locked.sessionId);
            Assert.False(Api.Ok<FileLockResponse>(new FileLockRequest { fileManagementNumber = a, requestType = FileLockRequest.RequestType.off }.request).file.isLock);

            // Comments come back in the order written; deleting comments[0] by its id leaves only
            // "crop it".
            Api.Ok<BELBELIOResponse>(new CommentsRequest { fileId = a, comment = "nice" }.requestWrite);
            Api.Ok<BELBELIOResponse>(new CommentsRequest { fileId = a, comment = "crop it" }.requestWrite);
            var comments = Api.Ok<FileCommentsResponse>(new CommentsRequest { fileId = a }.requestRead).comments;
            Assert.Equal(new[] { "nice", "crop it" }, comments.Select(x => x.comment));
            Api.Ok<BELBELIOResponse>(new CommentsRequest { fileId = a, commentId = comments[0].id }.requestDelete);
            Assert.Equal("crop it", Api.Ok<FileCommentsResponse>(new CommentsRequest { fileId = a }.requestRead).comments.Single().comment);
        }

        [Fact]
        public void RecentFileUsageAndSignUpCheck()
        {
            Api.LogIn("lee");
            long folder = Api.NewFolder("Recent");
            // new byte[700] makes a 700-byte file in an empty folder, so the folder's used
            // capacity is exactly 700 and usable can be at most total minus 700.
            long file = Api.Store(folder, "latest.txt", new byte[700]);
            // The recent-file request answers the file lee stored last, together with its folder.
            var recent = Api.Ok<AdapterRecentFileResponse>(new AdapterRecentFileRequest().request).file;
            Assert.Equal(file, recent.fileManagementNumber);
            Assert.Equal(folder, recent.folderManagementNumber);

            Capacity capacity = Api.Ok<UsageResponse>(new UsageRequest { folderManagementNumber = folder }.request).capacity;
            Assert.Equal(700, capacity.used);
            Assert.True(capacity.usable <= capacity.total - 700);

            // A fresh id passes the login-id check, while the existing id kim answers 32021.
            Api.Ok<BELBELIOResponse>(new LoginIdCheckRequest { id = "newcomer" }.request);
            Api.Fails<BELBELIOResponse>("32021", new LoginIdCheckRequest { id = "kim" }.request);
        }
    }
}
