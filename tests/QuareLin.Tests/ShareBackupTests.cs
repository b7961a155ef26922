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
        public void SharedFolderHasMembersAndShowsInTheOtherUsersList()
        {
            string leeId = Api.LogIn("lee").userId;
            string kimId = Api.LogIn("kim").userId;
            long folder = Api.NewFolder("Team");
            Assert.Empty(SharePermissionRequest.getFolderPermission(folder));

            var role = new ShareProcessRequest.UserRole { userName = "lee", userUseAuthentication = "N", userRoleUpload = "Y", userRoleDownload = "Y", userRoleDelete = "N", userRolePreview = "N", userRoleComment = "N" };
            Api.Ok<BELBELIOResponse>(new ShareProcessRequest { folderManageNo = folder, userRole = new List<ShareProcessRequest.UserRole> { role } }.request);
            Assert.Contains("owner", SharePermissionRequest.getFolderPermission(folder));

            var rows = Api.Ok<ShareMembersResponse>(new ShareMembersRequest { folderManagementNumber = folder }.request).folderCnrsUserRole;
            Assert.Contains(rows, r => r.loginId == "kim" && r.cnrsAuthorCode == "owner" && r.encOwnerId == kimId);
            Assert.Equal(new[] { "header", "upload", "download" }, rows.Where(r => r.loginId == "lee").Select(r => r.cnrsAuthorCode));
            Assert.True(ShareMembersRequest.hasUsersFolderPermission(folder, leeId, FolderPermissionType.UPLOAD));

            var download = new ShareMembersModifyRequest.FolderShareUserPermission { userLoginId = "lee" };
            download.folderCnrsRoles.Add(new ShareMembersModifyRequest.FolderCnrsRole { cnrsAuthorCode = "download" });
            Api.Ok<BELBELIOResponse>(new ShareMembersModifyRequest { folderManageNo = folder, permissions = new List<ShareMembersModifyRequest.FolderShareUserPermission> { download } }.request);

            Api.LogIn("lee");
            FolderItem shared = Api.List(FolderType.ShareAll).Single(i => i.id == folder);
            Assert.Equal("2", shared.folderType);
            Assert.Equal("1", shared.roleDownload);
            Assert.Equal("0", shared.roleUpload);
            Assert.Equal(kimId, shared.encOwnerId);

            Api.LogIn("kim");
            Api.Ok<BELBELIOResponse>(new ShareMembersDeleteRequest { folderManageNo = folder, id = "lee" }.request);
            Api.LogIn("lee");
            Assert.DoesNotContain(Api.List(FolderType.ShareAll), i => i.id == folder);
        }

        [Fact]
        public void BackupStoreCopiesOrMovesIntoTheBackupTreeAndCountsItsBytes()
        {
            Api.LogIn("lee");
            long used = Api.Ok<UsageResponse>(new BackupUsageRequest().request).capacity.used;
            long folder = Api.NewFolder("ToBackup");
            long kept = Api.Store(folder, "kept.bin", new byte[300]);
            long moved = Api.Store(folder, "moved.bin", new byte[200]);

            Api.Ok<BELBELIOResponse>(new BackupStoreRequest { folderId = 0, checkedCopy = true, callType = "C", items = new List<BackupItem> { new BackupItem { type = "F", id = kept } } }.request);
            Api.Ok<BELBELIOResponse>(new BackupStoreRequest { folderId = 0, checkedCopy = false, callType = "C", items = new List<BackupItem> { new BackupItem { type = "F", id = moved } } }.request);

            Capacity capacity = Api.Ok<UsageResponse>(new BackupUsageRequest().request).capacity;
            Assert.Equal(used + 500, capacity.used);
            Assert.Equal(capacity.total - capacity.used, capacity.usable);
            var backup = Api.List(FolderType.Directory, 0, new BackupItemsRequest { folderOrder = FolderOrder.Managed }).Select(i => i.name).ToList();
            Assert.Contains("kept.bin", backup);
            Assert.Contains("moved.bin", backup);
            Assert.Equal(new[] { "kept.bin" }, Api.List(FolderType.MyFolderAll, folder).Select(i => i.name));
        }
    }
}
