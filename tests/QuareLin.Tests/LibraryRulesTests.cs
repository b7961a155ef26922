/*
 * Checks library behaviour that needs no server: the paths and JSON that request classes build,
 * the strings enum values map to, and how SharedObject stores plain and protected values. These
 * tests are outside the server collection and do not touch the server or the session. The
 * SharedObject test uses a fresh random key, so its values do not share a key with other entries.
 */
using System;
using BELBELIO.Common;
using BELBELIO.Net;
using Newtonsoft.Json;
using Xunit;

namespace QuareLin.Tests
{
    public class LibraryRulesTests
    {
        [Fact]
        public void ItemsRequestFormatsFolderTypeTemplateAndOrder()
        {
            var request = new ItemsRequest { folderType = FolderType.MyFolderAll, folderId = 42, folderOrder = FolderOrder.Managed, limit = 20 };
            // folderId 42, limit 20 and Managed give this path; offset is not set and appears as
            // 0.
            Assert.Equal("/folders/42/items?limit=20&offset=0&order=managed", request.subPath());

            var backup = new BackupItemsRequest { folderType = FolderType.Directory, folderId = 7 };
            // For BackupItemsRequest, Directory maps to /backup/directory/{id}; with no limit or
            // order set, the path carries limit=0 and order=name.
            Assert.Equal("/backup/directory/7?limit=0&offset=0&order=name", backup.subPath());
        }

        [Fact]
        public void UserAuthRequestSendsCredentialsOnlyWithId()
        {
            // With no id set, toJson gives an empty string rather than an empty JSON object.
            Assert.Equal("", new UserAuthRequest().toJson());

            var body = JsonConvert.DeserializeObject<UserAuthRequest>(new UserAuthRequest { id = "kim", password = "pw" }.toJson());
            Assert.Equal("kim", body.id);
            Assert.Equal("pw", body.password);
        }

        [Fact]
        public void EnumStringValueIsTheRoleCode()
        {
            Assert.Equal("download", EnumUtils.toStringValue(FolderPermissionType.DOWNLOAD));
            // A SessionFailed value maps to its Korean message text, and FolderPermissionType.None
            // maps to null.
            Assert.Equal("유효한 세션이 아닙니다", HttpClient.SessionFailed.notExist.toStringValue());
            Assert.Null(FolderPermissionType.None.toStringValue());
        }

        [Fact]
        public void SharedObjectKeepsValuesAcrossInstancesAndProtectsStrings()
        {
            var store = SharedObject.instance;
            string key = "TEST_" + Guid.NewGuid().ToString("N");

            store.SetBool(key, true);
            Assert.True(store.GetBool(key, false));

            store.SetProtectedString(key, "{\"UserName\":\"kim\"}");
            // The protected form is stored as something other than the plain text, yet
            // GetProtectedString returns the original JSON.
            Assert.NotEqual("{\"UserName\":\"kim\"}", store.GetString(key, null));
            Assert.Equal("kim", JsonConvert.DeserializeObject<LoginInfo>(store.GetProtectedString(key, "")).UserName);

            store.DeleteValue(key);
            // After DeleteValue, both getters fall back to the default they are given.
            Assert.Equal("none", store.GetProtectedString(key, "none"));
            Assert.False(store.GetBool(key, false));
        }
    }
}
