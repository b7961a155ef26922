/*
 * Checks what item listings, renames, memos and tags return from the shared server. Each test logs
 * in, creates fresh folders through Api.NewFolder and files through Api.Store, then reads them
 * back through ItemsRequest listings or meta and tag requests. The tests compare fields such as
 * type, extension, size and flags. The sharing test logs in as lee, then as kim, so it depends on
 * the session switch that LogIn performs.
 */
using System.Linq;
using System.Text;
using BELBELIO.Net;
using Xunit;

namespace QuareLin.Tests
{
    [Collection("server")]
    public class ItemTests
    {
        [Fact]
        public void ListingShowsTheStoredItems()
        {
            Api.LogIn();
            long folder = Api.NewFolder("Listing");
            // "quarterly numbers" is 17 bytes in UTF-8 (9 + 1 + 7), which is the size asserted
            // below.
            long file = Api.Store(folder, "report.txt", Encoding.UTF8.GetBytes("quarterly numbers"));

            var response = Api.Ok<ItemsResponse>(new ItemsRequest { folderType = FolderType.MyFolderAll, folderId = folder }.request);
            Assert.Equal(folder, response.id);
            // Assert.Single both checks that the folder holds one item and returns it.
            FolderItem item = Assert.Single(response.folderItems);
            Assert.Equal(file, item.id);
            Assert.Equal("F", item.type);
            Assert.Equal("txt", item.extension);
            Assert.Equal(17, item.size);
            // updateDate is checked only by its length of 21 characters.
            Assert.Equal(21, item.updateDate.Length);
            Assert.Equal("1", item.roleDownload);

            // In the Folder listing, the folder is type D and sized 17, the total of its one file.
            // A Folder listing inside it is empty, so files are left out of that listing.
            Assert.Contains(Api.List(FolderType.Folder), i => i.id == folder && i.type == "D" && i.size == 17);
            Assert.Empty(Api.List(FolderType.Folder, folder));
        }

        [Fact]
        public void FavouritesSendBoxAndPersonalListings()
        {
            Api.LogIn("lee");
            long leeFolder = Api.NewFolder("ForKim");
            // lee shares this folder with kim with download rights, so kim's personal listing
            // below shows it with folderType 3.
            var role = new ShareProcessRequest.UserRole { userName = "kim", userRoleDownload = "Y" };
            Api.Ok<BELBELIOResponse>(new ShareProcessRequest { folderManageNo = leeFolder, userRole = new System.Collections.Generic.List<ShareProcessRequest.UserRole> { role } }.request);

            Api.LogIn();
            long folder = Api.NewFolder("Outbox");
            long file = Api.Store(folder, "send.txt", new byte[] { 1 });
            // The favourites listing holds exactly one item, Starred, which this test does not
            // create.
            Assert.Equal(new[] { "Starred" }, Api.List(FolderType.FavoriteList).Select(i => i.name));
            // The SENDBOX and Normal listings of the same folder both return its one file.
            Assert.Equal(file, Api.List(FolderType.SENDBOX, folder).Single().id);
            Assert.Equal(file, Api.List(FolderType.Normal, folder).Single().id);

            var personal = Api.List(FolderType.personal);
            Assert.Contains(personal, i => i.id == folder && i.folderType == "1");
            Assert.Contains(personal, i => i.id == leeFolder && i.folderType == "3");
            Assert.All(personal, i => Assert.Equal("D", i.type));
        }

        [Fact]
        public void RenameOntoAnExistingNameAnswers33101()
        {
            Api.LogIn();
            long parent = Api.NewFolder("Rename");
            // These folders get fixed names and no checkFolderDup, unlike NewFolder, so the rename
            // below can collide with Docs.
            Api.Ok<FolderNewResponse>(new FolderNewRequest { folderName = "Docs", upperFolderManagementNumber = parent }.request);
            long second = Api.Ok<FolderNewResponse>(new FolderNewRequest { folderName = "Notes", upperFolderManagementNumber = parent }.request).folder.folderManagementNumber;

            // Renaming onto the taken name Docs answers 33101, while the free name Docs (1) is
            // accepted.
            Api.Fails<BELBELIOResponse>("33101", new FolderRenameRequest { folderManagementNumber = second, folderName = "Docs" }.request);
            Api.Ok<BELBELIOResponse>(new FolderRenameRequest { folderManagementNumber = second, folderName = "Docs (1)" }.request);
            long file = Api.Store(parent, "a.txt", new byte[] { 1 });
            Api.Ok<BELBELIOResponse>(new FileRenameRequest { fileManagementNumber = file, fileName = "b.txt" }.request);

            // The expected order puts both folders before the file.
            var names = Api.List(FolderType.MyFolderAll, parent).Select(i => i.name).ToList();
            Assert.Equal(new[] { "Docs", "Docs (1)", "b.txt" }, names);
        }

        [Fact]
        public void MemoIsSetShownAndDeleted()
        {
            Api.LogIn();
            long folder = Api.NewFolder("Memo");
            long file = Api.Store(folder, "memo.txt", new byte[] { 1, 2 });

            // isFolder=true attaches the memo to the folder; without it, the same number is
            // treated as a file.
            Api.Ok<BELBELIOResponse>(new MemoRequest { managementNumber = folder, isFolder = true, memo = "folder note" }.requestRegist);
            Api.Ok<BELBELIOResponse>(new MemoRequest { managementNumber = file, memo = "file note" }.requestRegist);
            Assert.Equal("folder note", Api.Ok<FolderMetaResponse>(new FolderMetaRequest { folderManagementNumber = folder.ToString() }.request).folder.memo);
            Assert.Equal("file note", Api.Ok<FileMetaResponse>(new FileMetaRequest { fileId = file.ToString() }.request).file.memo);
            // The listing flags the file that has a memo with memoYn Y.
            Assert.Equal("Y", Api.List(FolderType.MyFolderAll, folder).Single().memoYn);

            // After the delete, the file's memo reads null, not an empty string.
            Api.Ok<BELBELIOResponse>(new MemoRequest { managementNumber = file }.requestDelete);
            Assert.Null(Api.Ok<FileMetaResponse>(new FileMetaRequest { fileId = file.ToString() }.request).file.memo);
        }

        [Fact]
        public void TagsAreAddedListedAndRemoved()
        {
            Api.LogIn();
            long folder = Api.NewFolder("Tags");
            // Tags come back in the order they were registered, each marked with flfldrSe d for a
            // folder.
            Api.Ok<BELBELIOResponse>(new TagRegistRequest { managementNumber = folder, isFolder = true, tag = "budget" }.request);
            Api.Ok<BELBELIOResponse>(new TagRegistRequest { managementNumber = folder, isFolder = true, tag = "2024" }.request);

            var tags = Api.Ok<TagResponse>(new TagRequest { managementNumber = folder, isFolder = true }.request).tag;
            Assert.Equal(new[] { "budget", "2024" }, tags.Select(t => t.name));
            Assert.All(tags, t => Assert.Equal("d", t.flfldrSe));

            // No tag name is given, and afterwards the folder has no tags left, so both tags are
            // removed.
            Api.Ok<BELBELIOResponse>(new TagRemoveRequest { managementNumber = folder, isFolder = true }.request);
            Assert.Empty(Api.Ok<TagResponse>(new TagRequest { managementNumber = folder, isFolder = true }.request).tag);
        }
    }
}
