/*
 * Covers folder sharing and backup storage against the server, plus one local permission rule. The
 * share test logs two accounts in and out in turn. The owner shares a folder, then adds the member
 * again with the owner's own role codes, and checks how each account lists the folder until the
 * member is removed. The backup test measures backup usage before and after one copy and one move
 * into the Backup folder.
 */
using System.Collections.Generic;
using System.Linq;
using BELBELIO.Common;
using BELBELIO.Net;
using Xunit;

namespace QuareLin.Tests
{
    [Collection("server")]
    public class ShareBackupTests
    {
        [Fact]
        public void ShareFolderIsFirstSharedThenTakesAMemberWithTheOwnersRoles()
        {
            string leeId = Api.LogIn("lee").userId;
            string kimId = Api.LogIn("kim").userId;
            // A new folder, and the prepared Team folder before it is shared, both report no
            // permissions.
            Assert.Empty(SharePermissionRequest.getFolderPermission(Api.NewFolder("NotShared")));
            FolderItem team = Api.List(FolderType.MyFolderAll).Single(i => i.name == "Team");
            // The owner's own listing shows this folder type "2", while the member's shared
            // listing shows it as "3".
            Assert.Equal("2", team.folderType);
            long folder = team.id;
            Assert.Empty(SharePermissionRequest.getFolderPermission(folder));

            // Only upload and download are granted; the rows checked below turn these Y flags into
            // a header row plus upload and download.
            var role = new ShareProcessRequest.UserRole { userName = "lee", userUseAuthentication = "N", userRoleUpload = "Y", userRoleDownload = "Y", userRoleDelete = "N", userRolePreview = "N", userRoleComment = "N" };
            Api.Ok<BELBELIOResponse>(new ShareProcessRequest { folderManageNo = folder, userRole = new List<ShareProcessRequest.UserRole> { role } }.request);
            List<string> ownerRoles = SharePermissionRequest.getFolderPermission(folder);
            Assert.Contains("owner", ownerRoles);

            var rows = Api.Ok<ShareMembersResponse>(new ShareMembersRequest { folderManagementNumber = folder }.request).folderCnrsUserRole;
            Assert.Contains(rows, r => r.loginId == "kim" && r.cnrsAuthorCode == "owner" && r.encOwnerId == kimId);
            Assert.Equal(new[] { "header", "upload", "download" }, rows.Where(r => r.loginId == "lee").Select(r => r.cnrsAuthorCode));

            // A member added to an existing share gets the caller's own role codes.
            var added = new ShareMembersModifyRequest.FolderShareUserPermission { userLoginId = "lee" };
            // Copies the owner's role codes onto the member; the first share gave the member no
            // delete role, so the DELETE check below passing shows the copied codes took effect.
            ownerRoles.ForEach(code => added.folderCnrsRoles.Add(new ShareMembersModifyRequest.FolderCnrsRole { cnrsAuthorCode = code }));
            Api.Ok<BELBELIOResponse>(new ShareMembersModifyRequest { folderManageNo = folder, permissions = new List<ShareMembersModifyRequest.FolderShareUserPermission> { added } }.request);
            Assert.True(ShareMembersRequest.hasUsersFolderPermission(folder, leeId, FolderPermissionType.DELETE));

            Api.LogIn("lee");
            FolderItem shared = Api.List(FolderType.ShareAll).Single(i => i.id == folder);
            Assert.Equal("3", shared.folderType);
            Assert.Equal(kimId, shared.encOwnerId);

            Api.LogIn("kim");
            Assert.Equal("2", Api.List(FolderType.MyFolderAll).Single(i => i.id == folder).folderType);
            // After the owner removes the member, the folder must no longer appear in the member's
            // shared listing.
            Api.Ok<BELBELIOResponse>(new ShareMembersDeleteRequest { folderManageNo = folder, id = "lee" }.request);
            Api.LogIn("lee");
            Assert.DoesNotContain(Api.List(FolderType.ShareAll), i => i.id == folder);
        }

        [Fact]
        public void CommentTurnedOffAfterPreviewLeavesNoCommentRole()
        {
            // Turns comment off after preview was on, and checks that preview stays on while
            // comment is off.
            var user = new QuareLin.FolderUserPermission();
            user.allowComment = true;
            user.allowPreview = true;
            user.allowComment = false;
            Assert.False(user.allowComment);
            Assert.True(user.allowPreview);
        }

        [Fact]
        public void BackupStoreCopiesOrMovesIntoTheBackupTreeAndCountsItsBytes()
        {
            Api.LogIn("lee");
            long used = Api.Ok<UsageResponse>(new BackupUsageRequest().request).capacity.used;
            long folder = Api.NewFolder("ToBackup");
            long kept = Api.Store(folder, "kept.bin", new byte[300]);
            long moved = Api.Store(folder, "moved.bin", new byte[200]);

            // The Backup folder is found in the root listing of the backup tree by name and used
            // as the target of both stores.
            long target = Api.List(FolderType.Directory, 0, new BackupItemsRequest()).Single(i => i.name == "Backup").id;
            // Copy store with checkedCopy true: the source file must stay in its folder.
            Api.Ok<BELBELIOResponse>(new BackupStoreRequest { folderId = target, checkedCopy = true, callType = "C", items = new List<BackupItem> { new BackupItem { type = "F", id = kept } } }.request);
            // Move store with checkedCopy false: the source file must leave its folder.
            Api.Ok<BELBELIOResponse>(new BackupStoreRequest { folderId = target, checkedCopy = false, callType = "C", items = new List<BackupItem> { new BackupItem { type = "F", id = moved } } }.request);

            Capacity capacity = Api.Ok<UsageResponse>(new BackupUsageRequest().request).capacity;
            // Both files count toward backup usage: 300 + 200 = 500 bytes more than before,
            // whether copied or moved.
            Assert.Equal(used + 500, capacity.used);
            Assert.Equal(capacity.total - capacity.used, capacity.usable);
            var backup = Api.List(FolderType.Directory, target, new BackupItemsRequest { folderOrder = FolderOrder.Managed }).Select(i => i.name).ToList();
            Assert.Contains("kept.bin", backup);
            Assert.Contains("moved.bin", backup);
            // Only the copied file is left in the source folder.
            Assert.Equal(new[] { "kept.bin" }, Api.List(FolderType.MyFolderAll, folder).Select(i => i.name));
        }
    }
}
