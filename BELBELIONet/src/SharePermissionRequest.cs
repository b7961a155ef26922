/*
 * Reads the share settings of one folder with a blocking get on /share/{n} and flattens the
 * returned role codes into a string list. hasFolderPermission then checks that list for one
 * FolderPermissionType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BELBELIO.Common;

namespace BELBELIO.Net
{
    public class SharePermissionRequest : BELBELIORequest
    {
        [Newtonsoft.Json.JsonIgnore]
        public long folderManagementNumber;

        public override string subPath()
        {
            return string.Format("/share/{0}", folderManagementNumber);
        }

        public SharePermissionResponse requestSync()
        {
            return this.requestGetSync<SharePermissionResponse>();
        }

        /// <summary>
        /// Every shown path returns the same freshly made list: a failed reply, no reply or missing
        /// role data all leave it empty rather than null.
        /// </summary>
        public static List<string> getFolderPermission(long folderManagementId)
        {
            List<string> permissionlist = new List<string>();
            SharePermissionRequest request = new SharePermissionRequest();
            request.folderManagementNumber = folderManagementId;
            SharePermissionResponse response = request.requestSync();
            // A folder that is not shared may come without its folderCnrs block or role list.
            if (response != null && response.isSuccess() && response.folder?.folderCnrs?.folderCnrsRoles != null)
            {
                foreach (SharePermissionResponse.FolderCnrsRoles role in response.folder.folderCnrs.folderCnrsRoles) {
                    permissionlist.Add(role.cnrsAuthorCode);
                }
            }

            return permissionlist;
        }

        /// <summary>
        /// Converts permission with toStringValue and checks whether the list contains it; a folder
        /// with no roles gives false.
        /// </summary>
        public static bool hasFolderPermission(long folderManagementId, FolderPermissionType permission)
        {
            List<string> permissionlist = getFolderPermission(folderManagementId);
            if (permissionlist == null || permissionlist.Count == 0)
            {
                return false;
            }

            return permissionlist.Contains( permission.toStringValue());

        }
    }
}
