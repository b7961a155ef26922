/*
 * Typed reply for the folder member lookup: folderManageNo plus one FolderCnrsUserRole row per
 * member role, each with the member's ids, name, role code cnrsAuthorCode and audit fields.
 */
using System.Collections.Generic;
using BELBELIO.Common;
using Newtonsoft.Json;

namespace BELBELIO.Net
{
    /**
     * 폴더에 공유된 사용자 목록 조회
     */ 
    public class ShareMembersResponse : BELBELIOResponse
    {
        public long folderManageNo;
        public List<FolderCnrsUserRole> folderCnrsUserRole;
        public class FolderCnrsUserRole
        {
            public string folderCnrsManageNo;
            public string usid;
            public string nm;
            public string loginId;
            public string cnrsAuthorCode;
            public string register;
            public string updusr;
            public string registDt;
            public string updtDt;
            /// <summary>
            /// encOwnerId is the key ShareMembersRequest groups role codes by and compares with the
            /// caller's user id.
            /// </summary>
            public string encOwnerId;
        }
    }
}
