/*
 * Collects the backup-area request types. Most are thin subclasses of the ordinary file, folder
 * and item requests: they inherit every field and request method and override only subPath,
 * putting "/backup" in front of the parent's path. The restore pair reuses the store and
 * store-callback payloads under restore paths. BackupItem is the element of the item lists that
 * the store and change-type requests send.
 */
using Newtonsoft.Json;
using BELBELIO.Net;
using System;
using BELBELIO.Common;
using Newtonsoft.Json.Converters;

namespace BELBELIO.Net
{
    public class BackupItem
    {
        // 아이템 유형 F:파일, D:폴더
        public string type;
        // 파일 및 폴더 관리번호
        public long id;
    }
    
    /// <summary>
    /// Has the same fields and the same inherited POST as the store callback, but is aimed at the
    /// restore callback path.
    /// </summary>
    public class BackupRestoreCallbackRequest : BackupStoreCallbackRequest
    {
        public override String subPath()
        {
            return "/backup/restore/callback";
        }
    }
    

    /// <summary>
    /// Has no access modifier, so it is internal to the assembly; it inherits the store request's
    /// fields and POST request and changes only the path.
    /// </summary>
    class BackupRestoreRequest : BackupStoreRequest
    {
        public override String subPath()
        {
            return "/backup/restore";
        }
    }
    
    /// <summary>
    /// None of these fields is JsonIgnored, so all of them are serialized; subclasses reuse them by
    /// overriding subPath alone.
    /// </summary>
    public class BackupStoreCallbackRequest : BELBELIORequest
    {
        // 파일 복제 이벤트 결과 참고 값: true:성공,false:실패
        public bool isSuccess;
        // 임시폴더 관리번호
        public long temporaryFolderManagementNumber;
        // 원본파일 관리번호
        public long originFileManagementNumber;
        // 백업파일관리번호
        public long backupFileManagementNumber;
        // 파일서버세트ID
        public long fileServerSetId;
        // 백업저장경로
        public string fileStorePath;
        // 백업저장경로 코스
        public string fileStoreCourse;
        // 타겟 파일명
        public string targetFileName;
        // 섬네일 경로
        public string thumbnailPath;
        public override String subPath()
        {
            return "/backup/callback";
        }

        public void request(Action<BELBELIOResponse> successHandler, Action<string> failedHandler) {
            base.request<BELBELIOResponse>(Method.post, successHandler, failedHandler);
        }
    }
    
    public class BackupFileCopyRequest : FileCopyRequest
    {
        /// <summary>
        /// For example, with fileManagementNumber 12 the parent gives /files/12/copy, so this
        /// yields /backup/files/12/copy; the classes below follow the same pattern.
        /// </summary>
        public override String subPath()
        {
            return String.Format("/backup{0}", base.subPath());
        }
    }
    
    public class BackupFileDeleteRequest : FileDeleteRequest
    {
        /// <summary>
        /// The prefix goes before the whole parent path, so a complete delete of file 7 becomes
        /// /backup/files/7;complete=true.
        /// </summary>
        public override String subPath()
        {
            return String.Format("/backup{0}", base.subPath());
        }
    }
    
    public class BackupFileMetaRequest : FileMetaRequest
    {
        public override String subPath()
        {
            return String.Format("/backup{0}", base.subPath());
        }
    }
    
    public class BackupFileMoveRequest : FileMoveRequest
    {
        public override String subPath()
        {
            return String.Format("/backup{0}", base.subPath());
        }
    }
    
    public class BackupFileRenameRequest : FileRenameRequest
    {
        public override String subPath()
        {
            return String.Format("/backup{0}", base.subPath());
        }
    }
    
    public class BackupFolderCopyRequest : FolderCopyRequest
    {
        public override String subPath()
        {
            return String.Format("/backup{0}", base.subPath());
        }
    }
    
    public class BackupFolderDeleteRequest : FolderDeleteRequest
    {
        public override String subPath()
        {
            return String.Format("/backup{0}", base.subPath());
        }
    }
    
    public class BackupFolderMoveRequest : FolderMoveRequest
    {
        public override String subPath()
        {
            return String.Format("/backup{0}", base.subPath());
        }
    }
    
    public class BackupFolderNewRequest : FolderNewRequest
    {
        public override String subPath()
        {
            return String.Format("/backup{0}", base.subPath());
        }
    }
    
    public class BackupFolderRenameRequest : FolderRenameRequest
    {
        public override String subPath()
        {
            return String.Format("/backup{0}", base.subPath());
        }
    }
    
    public class BackupItemsRequest : ItemsRequest {
        /// <summary>
        /// The parent path already ends in its ?limit=&amp;offset=&amp;order= query, so the prefix
        /// lands before the folder-type path and ahead of that query.
        /// </summary>
        public override String subPath()
        {
            return String.Format("/backup{0}", base.subPath());
        }
    }
}
