/*
 * Runs the backup, web-office and search endpoints against the shared in-process server through
 * the Api helpers. Each test logs in first, so the process-wide session belongs to the intended
 * user before any request is built. The backup tests build a tree with NewFolder and Store, then
 * run the backup rename, copy, move, change-type and delete requests and check the resulting names
 * by listing. The callback test checks that a failed copy callback removes the backup copy. The
 * web-office test covers renames, metadata, locks and path lookup, and the search test checks that
 * keyword and tag search see only the logged-in user's items.
 */
using System.Collections.Generic;
using System.Linq;
using BELBELIO.Net;
using Xunit;

namespace QuareLin.Tests
{
    /// <summary>
    /// The "server" collection shares ServerFixture, so these tests run one after another against
    /// one server and one session.
    /// </summary>
    [Collection("server")]
    public class AreaTests
    {
        /// <summary>
        /// Keeps only the names, in the order the server returns them, because the assertions below
        /// compare the whole sequence.
        /// </summary>
        static List<string> Backup(long folder)
        {
            return Api.List(FolderType.Directory, folder, new BackupItemsRequest()).Select(i => i.name).ToList();
        }

        [Fact]
        public void BackupTreeHasItsOwnFolderAndFileJobs()
        {
            Api.LogIn();
            // Passing a BackupFolderNewRequest makes NewFolder create the folder in the backup
            // area, with a random suffix on the name.
            long root = Api.NewFolder("Archive", 0, new BackupFolderNewRequest());
            long inner = Api.NewFolder("Inner", root, new BackupFolderNewRequest());
            long file = Api.Store(root, "ledger.xls", new byte[] { 4, 5 });
            // The backup metadata request finds the stored file, while the ordinary metadata
            // request for the same id is expected to answer 33102.
            Assert.Equal("ledger.xls", Api.Ok<FileMetaResponse>(new BackupFileMetaRequest { fileId = file.ToString() }.request).file.fileName);
            Api.Fails<FileMetaResponse>("33102", new FileMetaRequest { fileId = file.ToString() }.request);

            Api.Ok<BELBELIOResponse>(new BackupFileRenameRequest { fileManagementNumber = file, fileName = "ledger-2024.xls" }.request);
            Api.Ok<BELBELIOResponse>(new BackupFileCopyRequest { fileManagementNumber = file, folderManagementNumber = inner }.request);
            // At this point inner holds only the one copied file, so Single() returns the copy.
            long copy = Api.List(FolderType.Directory, inner, new BackupItemsRequest()).Single().id;
            Api.Ok<BELBELIOResponse>(new BackupFolderRenameRequest { folderManagementNumber = inner, folderName = "Old" }.request);
            // Copying Old into root, where Old itself still sits, is what gives the copy the name
            // Old (1) asserted below.
            Api.Ok<BELBELIOResponse>(new BackupFolderCopyRequest { srcFolderManagementNumber = inner, folderManagementNumber = root }.request);
            // Trace of the next two steps: copy already sits in inner as ledger-2024.xls, so file
            // arriving there becomes ledger-2024.xls (1). Copy then moves to root, which no longer
            // holds a file by that name, so it keeps ledger-2024.xls.
            Api.Ok<BELBELIOResponse>(new BackupChangeType { folderId = inner, items = new List<BackupItem> { new BackupItem { type = "F", id = file } } }.request);
            Api.Ok<BELBELIOResponse>(new BackupFileMoveRequest { fileManagementNumber = copy, folderManagementNumber = root }.request);
            Assert.Equal(new[] { "Old", "Old (1)", "ledger-2024.xls" }, Backup(root));
            Assert.Equal(new[] { "ledger-2024.xls (1)" }, Backup(inner));

            // complete=true is set for the file; after it and inner (named Old) are deleted,
            // root's listing loses Old.
            Api.Ok<BELBELIOResponse>(new BackupFileDeleteRequest { fileManagementNumber = file, complete = true }.request);
            Api.Ok<BELBELIOResponse>(new BackupFolderDeleteRequest { folderManagementNumber = inner }.request);
            long outer = Api.NewFolder("Outer", 0, new BackupFolderNewRequest());
            // Moving root under a new top-level folder must leave its contents unchanged, as the
            // next assertion checks.
            Api.Ok<BELBELIOResponse>(new BackupFolderMoveRequest { srcFolderManagementNumber = root, folderManagementNumber = outer }.request);
            Assert.Equal(new[] { "Old (1)", "ledger-2024.xls" }, Backup(root));
            // The alert succeeds for the logged-in user's own id and answers 33107 for another
            // user's id.
            Api.Ok<BELBELIOResponse>(new BackupAlertRequest { userId = BELBELIO.Common.SharedObject.instance.CurrentSession.userId }.request);
            Api.Fails<BELBELIOResponse>("33107", new BackupAlertRequest { userId = "lee" }.request);
        }

        [Fact]
        public void FailedBackupCopyIsRemovedByTheCallback()
        {
            Api.LogIn();
            long origin = Api.Store(Api.NewFolder("Origin"), "o.txt", new byte[] { 1 });
            // checkedCopy=true asks for a backup copy of origin. The copy is taken as the last
            // item of the backup root when it is listed in Managed order.
            Api.Ok<BELBELIOResponse>(new BackupStoreRequest { checkedCopy = true, items = new List<BackupItem> { new BackupItem { type = "F", id = origin } } }.request);
            long copy = Api.List(FolderType.Directory, 0, new BackupItemsRequest { folderOrder = FolderOrder.Managed }).Last().id;

            // A callback with isSuccess=false names the copy, and afterwards the copy must be gone
            // from the backup root.
            Api.Ok<BELBELIOResponse>(new BackupStoreCallbackRequest { isSuccess = false, originFileManagementNumber = origin, backupFileManagementNumber = copy }.request);
            Assert.DoesNotContain(Api.List(FolderType.Directory, 0, new BackupItemsRequest()), i => i.id == copy);
            // A restore callback that swaps the two ids is expected to answer 33102.
            Api.Fails<BELBELIOResponse>("33102", new BackupRestoreCallbackRequest { isSuccess = true, originFileManagementNumber = copy, backupFileManagementNumber = origin }.request);
        }

        [Fact]
        public void WebOfficeAreaServesFoldersFilesAndLocks()
        {
            Api.LogIn();
            long folder = Api.NewFolder("Sheets", 0, new WebOfficeFolderNewRequest());
            Api.Ok<BELBELIOResponse>(new WebOfficeFolderRenameRequest { folderManagementNumber = folder, folderName = "Sheets-2024" }.request);
            long file = Api.Store(folder, "sum.xlsx", new byte[] { 3, 3, 3 });
            Api.Ok<BELBELIOResponse>(new WebOfficeFileRenameRequest { fileManagementNumber = file, fileName = "total.xlsx" }.request);
            Assert.Equal(3, Api.Ok<FileMetaResponse>(new WebOfficeFileMetaRequest { fileId = file.ToString() }.request).file.fileSize);

            // RequestType.on locks the file. The next request sets no requestType, which only
            // reads the state in the FolderFileTests lock test, and it must still report the lock.
            Assert.True(Api.Ok<FileLockResponse>(new WebOfficeFileLockRequest { fileManagementNumber = file, requestType = FileLockRequest.RequestType.on }.request).file.isLock);
            Assert.True(Api.Ok<FileLockResponse>(new WebOfficeFileLockRequest { fileManagementNumber = file }.request).file.isLock);

            Assert.Equal(new[] { "total.xlsx" }, Api.List(FolderType.MyFolderAll, folder, new WebOfficeItemsRequest()).Select(i => i.name));
            // The path uses the renamed name with no random suffix, because the rename replaced
            // the whole folder name.
            var info = Api.Ok<ItemsResponse>(new WebOfficeInfoRequest { path = "/Sheets-2024" }.request);
            Assert.Equal(folder, info.id);
            Assert.Equal(file, info.folderItems.Single().id);
        }

        [Fact]
        public void SearchFindsByNameOverTheUsersItems()
        {
            // The keyword differs from Invoice-March.pdf in case and covers only its start, yet
            // exactly this file is expected back.
            Api.LogIn("lee");
            long file = Api.Store(Api.NewFolder("Search"), "Invoice-March.pdf", new byte[] { 1 });
            var found = Api.Ok<ItemsResponse>(new SearchRequest { keywork = "invoice-m" }.request).folderItems;
            Assert.Equal(file, found.Single().id);
            Api.Ok<BELBELIOResponse>(new TagRegistRequest { managementNumber = file, tag = "march" }.request);
            var tagged = Api.Ok<ItemsResponse>(new SearchRequest { searchType = SearchType.Tag, tag = "march" }.request).folderItems;
            Assert.Equal(file, tagged.Single().id);

            // After logging in as kim, the same keyword finds nothing, because lee's file is
            // outside kim's items.
            Api.LogIn("kim");
            Assert.Empty(Api.Ok<ItemsResponse>(new SearchRequest { keywork = "invoice-m" }.request).folderItems);
        }
    }
}
