/*
 * Nested reply for the folder share lookup. folder holds the owner, a shared flag and a folderCnrs
 * block, and that block's folderCnrsRoles list carries one cnrsAuthorCode per role.
 * SharePermissionRequest walks folder.folderCnrs.folderCnrsRoles with a null check at each step.
 */
using System.Collections.Generic;

namespace BELBELIO.Net
{
    public class SharePermissionResponse : BELBELIOResponse
    {
        /// <summary>
        /// usid, register and updusr are numeric here but strings in the member reply's role class,
        /// so the two role classes cannot be swapped.
        /// </summary>
        public class FolderCnrsRoles
        {
            public string folderCnrsManageNo;
            public long usid;
            public string cnrsAuthorCode;
            public long register;
            public long updusr;
            public string registDt;
            public string updtDt;
        }

        public class FolderCnrs
        {
            public List<FolderCnrsRoles> folderCnrsRoles;
            public long folderManagementNumber;
            public string folderCommonOwnershipManagementNumber;
        }

        public class FolderPermission
        {
            public long usId;
            public FolderCnrs folderCnrs;
            public bool shared;
            public string encOwnerId;
            public string folderManagementNumber;
            public string folderCommonOwnershipManagementNumber;
        }

        public FolderPermission folder;
    }
}
