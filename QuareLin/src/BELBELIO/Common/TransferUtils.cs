/*
 * Formats byte counts and durations for display, maps file names to content types, and decides
 * whether a move or copy, a folder permission or a parent-folder permission is allowed for remote
 * items. The permission checks form a chain: the single-item and single-permission overloads of
 * checkParentFolderPermission wrap their arguments in lists and end in the list-and-list version.
 * That version either inspects each item's own permission under the share roots or calls
 * checkFolderPermission on the first item's parent. Refusals from commandAvailable, and from
 * checkParentFolderPermission when showAlert is true, are shown through BELBELIOMessageBox before
 * false is returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuareLin;
using QuareLin.Model;
using BELBELIO.Common;
using BELBELIO.Net;

namespace BELBELIO.Common
{
    public class TransferUtils
    {
        /// <summary>
        /// Index i is the unit for 1024^i bytes; getDisplaySize computes that index, so the order
        /// must stay ascending.
        /// </summary>
        private static string[] byteSizeUnits = { "B", "KB", "MB", "GB", "TB", "PB" };

        private static string getFileSizeUnit(int idx)
        {
            // Indexes the table directly, so idx must lie between 0 and 5.
            return byteSizeUnits[idx];
        }

        public static string getDisplaySize(double size)
        {
            if (size > 0)
            {
                // The exponent is the floor of log base 1024 of size: for 1536 bytes,
                // ln(1536)/ln(1024) is about 1.06, giving index 1.
                int byteSizeIdx = (int)Math.Floor(Math.Log(size) / Math.Log(1024));
                // Divides by 1024^index and rounds to a whole number with no space before the
                // unit: 1536 becomes 1.5, formatted as 2, so the result is 2KB; 500 gives 500B.
                return string.Format("{0:0}", size / Math.Pow(1024, byteSizeIdx)) + getFileSizeUnit(byteSizeIdx);
            }
            else
            {
                // Zero and negative sizes give an empty string rather than 0B.
                return "";
            }
        }

        public static string getDisplayTime(double seconds)
        {

            TimeSpan t = TimeSpan.FromSeconds(seconds);
            // Each part is padded to two digits; TimeSpan.Hours runs only from 0 to 23 because
            // whole days go to TimeSpan.Days, which is not shown. For example, 3725 seconds gives
            // 01:02:05.
            return string.Format("{0}:{1}:{2}", t.Hours.ToString("00"), t.Minutes.ToString("00"), t.Seconds.ToString("00"));
        }

        public static string getContentType(string fileName)
        {

            // Only the extension, with the leading dot that Path.GetExtension keeps, is looked up.
            return MimeTypeMap.GetMimeType(Path.GetExtension(fileName));
        }

        /// <summary>
        /// Checks run in order and the first refusal wins. Files are always allowed, and a share
        /// folder whose parent is the share root or my-folder root cannot go to another share.
        /// After that the source's root type decides: a guest root is always refused, while
        /// my-folder, share and share-member roots are allowed only into a target under the
        /// my-folder root.
        /// </summary>
        public static bool commandAvailable(RemoteItem source, RemoteItem target)
        {
            //공유폴더, 내폴더간 복사/이동불가 
            if (!source.isDirectory())
                return true;

            //공유에서 공유는 m이동 불가
            if (source.getFolderType() == RemoteItem.RemoteFolderType.share && target.getFolderType() == RemoteItem.RemoteFolderType.share && source.Parent != null)
            {
                // The cast assumes the parent is a RemoteItem; any other type gives null here and
                // the call throws.
                if ((source.Parent as RemoteItem).getFolderType() == RemoteItem.RemoteFolderType.shareRoot ||
                    (source.Parent as RemoteItem).getFolderType() == RemoteItem.RemoteFolderType.myFolderRoot)
                {
                    BELBELIOMessageBox.Show("공유폴더에서 다른 공유폴더로 이동/복사가 불가합니다.");
                    return false;
                }
            }

            var sourceRootType = source.GetRootFolderType();
            var targetRootType = target.GetRootFolderType();


            // Example: a folder under the my-folder root dropped into a share has a target root
            // other than myFolderRoot and is refused, while the same folder dropped elsewhere
            // under the my-folder root passes all four root checks.
            if (sourceRootType == RemoteItem.RemoteFolderType.myFolderRoot &&
                targetRootType != RemoteItem.RemoteFolderType.myFolderRoot)
            {
                //내 폴더는 내폴더 외 이동 불가
                BELBELIOMessageBox.Show("해당 위치로 이동/복사할 수 없습니다.");
                return false;
            }

            if (sourceRootType == RemoteItem.RemoteFolderType.shareRoot &&
                targetRootType != RemoteItem.RemoteFolderType.myFolderRoot)
            {
                //공유폴더는 내폴더 외 이동 불가
                BELBELIOMessageBox.Show("해당 위치로 이동/복사할 수 없습니다.");
                return false;
            }

            // Guest-root folders are refused whatever the target is.
            if (sourceRootType == RemoteItem.RemoteFolderType.guestRoot)
            {
                //게스트폴더 는 이동 불가
                BELBELIOMessageBox.Show("해당 위치로 이동/복사할 수 없습니다.");
                return false;
            }

            if (sourceRootType == RemoteItem.RemoteFolderType.shareMemberRoot &&
                targetRootType != RemoteItem.RemoteFolderType.myFolderRoot)
            {
                //공유멤버 폴더는 내폴더 외 이동 불가
                BELBELIOMessageBox.Show("해당 위치로 이동/복사할 수 없습니다.");
                return false;
            }

            // Reached only by folders whose root types match none of the refused combinations,
            // such as a folder moved within the my-folder root.
            return true;
        }

        // 폴더 권한 체크
        public static bool checkFolderPermission(RemoteItem sourceFolder, FolderPermissionType permission)
        {
            // permission 확인
            List<FolderPermissionType> permissions = new List<FolderPermissionType>();
            // The single permission is wrapped in a list so both overloads follow the same rules.
            permissions.Add(permission);

            return checkFolderPermission(sourceFolder, permissions);
        }

        // 폴더 권한 체크
        public static bool checkFolderPermission(RemoteItem sourceFolder, List<FolderPermissionType> permissions)
        {
            // 내폴더는 항상 true.
            if (sourceFolder.getFolderType() == RemoteItem.RemoteFolderType.myFolder) { return true; }

            // 공유폴더가 선택된경우(폴더가 아니라, 공유리스트 몽땅 자리)
            if (sourceFolder.getFolderType() == RemoteItem.RemoteFolderType.shareRoot ||
                sourceFolder.getFolderType() == RemoteItem.RemoteFolderType.shareMemberRoot)
            {
                // No permission is granted on these root entries, not even for an empty request
                // list.
                return false;
            }

            // The session is read only after the root checks; the owner comparison and the guest
            // test below both use it.
            var sessionInfo = SharedObject.instance.CurrentSession;

            // 나의 폴더는 권한에 상관없이 무조건 허용
            if (sourceFolder.EncryptedOwnerId() == sessionInfo.userId && sessionInfo.isGuest() == false)
            {
                // An owner who is not a guest passes every request without asking
                // ShareMembersRequest.
                return true;
            }

            RemoteItem.RemoteFolderType folderType;
            // Guests are judged from the folder's own permission alone, with no request to
            // ShareMembersRequest.
            if (sessionInfo.isGuest())
            {
                //게스트는 파일 루트
                List<FolderPermissionType> folderPermissions = new List<FolderPermissionType>();
                // The allowed set is built from this value: UploadAndDownload grants None and
                // DOWNLOAD, UPLOAD grants nothing, and any other value grants only itself.
                FolderPermissionType compFolderPermission = sourceFolder.getFolderPermission();
                
                if (compFolderPermission == FolderPermissionType.UploadAndDownload)
                {
                    folderPermissions.Add(FolderPermissionType.None);
                    folderPermissions.Add(FolderPermissionType.DOWNLOAD);
                }
                else if (compFolderPermission != FolderPermissionType.UPLOAD)
                {
                    folderPermissions.Add(compFolderPermission);
                }

                // Every requested permission must be in the allowed set. For example, a folder
                // with UploadAndDownload passes a request for DOWNLOAD but fails one for UPLOAD,
                // and an empty request list passes.
                foreach(FolderPermissionType p in permissions)
                {
                    // 권한이 한개라도 없으면 permission denied
                    if (!folderPermissions.Contains(p))
                    {
                        return false;
                    }
                }
                
                return true;
            }

            sourceFolder.GetRootFolderType();
            folderType = sourceFolder.getFolderType();

            // shareRoot and shareMemberRoot already returned false above, so of these three only
            // guestRoot can still match here.
            if (folderType == RemoteItem.RemoteFolderType.guestRoot ||
                folderType == RemoteItem.RemoteFolderType.shareRoot ||
                folderType == RemoteItem.RemoteFolderType.shareMemberRoot)
            {
                // 에러
                return false;
            }

            // A non-guest user who does not own the folder is decided by
            // ShareMembersRequest.hasUsersFolderPermission, which is given the folder's managed
            // number, the user id and the whole requested list.
            bool result = true;

            // 권한에 따라서 플래그를 변경.
            if (ShareMembersRequest.hasUsersFolderPermission(sourceFolder.managedNumber(), sessionInfo.userId, permissions) == false)
            {
                result = false;
            }

            return result;
        }


        // 부모폴더 권한 체크 ( 대상은 폴더가 아니라, 파일 선택한 상태임으로 부모의 권한을 체크해야함)
        public static bool checkParentFolderPermission(BELBELIOItem item, FolderPermissionType permission, bool showAlert = true)
        {
            // Single-item overloads wrap the item in a list, because the rules live only in the
            // list-and-list overload.
            List<BELBELIOItem> items = new List<BELBELIOItem>();
            items.Add(item);

            return checkParentFolderPermission(items, permission, showAlert);
        }

        public static bool checkParentFolderPermission(List<BELBELIOItem> items, FolderPermissionType permission, bool showAlert = true)
        {
            // permission 확인
            List<FolderPermissionType> permissions = new List<FolderPermissionType>();
            permissions.Add(permission);

            return checkParentFolderPermission(items, permissions, showAlert);
        }

        public static bool checkParentFolderPermission(BELBELIOItem item, List<FolderPermissionType> permissions, bool showAlert = true)
        {
            List<BELBELIOItem> items = new List<BELBELIOItem>();
            items.Add(item);
            
            return checkParentFolderPermission(items, permissions, showAlert);
        }

        /// <summary>
        /// items must not be empty, since First throws on an empty list, and the first item's
        /// Parent must be a RemoteItem. Only that parent's type is read, so the whole batch is
        /// judged under the first item's parent.
        /// </summary>
        public static bool checkParentFolderPermission(List<BELBELIOItem> items, List<FolderPermissionType> permissions, bool showAlert = true)
        {
            // Use first item for checking parent perms;
            if (((items.First().Parent) as RemoteItem).getFolderType() == RemoteItem.RemoteFolderType.shareRoot)
            {   //가장최상 루트는 Item(나의폴더, share) 이다. 
                //공유폴더상태에서 다운로드 하면 다운로드 폴더리스트에 넣어뒀다가 다운로드 시작되면
                //다시 한번 공유폴더 권한을 체크하여 다운로드 한다..
                //권한이 여전히 존재하면 다운로드하고, 아니면 아닌대로 처리가 된다.

                bool isMineCheck = true;
                // Any folder the user does not own refuses the whole batch before any file is
                // looked at.
                foreach(BELBELIOItem item in items)
                {
                    if(item.isDirectory() && (item as RemoteItem).isMine() == false)
                    {
                        isMineCheck = false;
                        break;
                    }
                }

                if (isMineCheck == false)
                {
                    if (showAlert)
                    {
                        BELBELIOMessageBox.Show("권한이 없습니다.");
                    }
                    return false;
                }

                // Under a share root, each item the user does not own is checked against its own
                // permission rather than the requested list. DOWNLOAD and UploadAndDownload pass;
                // anything else refuses, and the alert names the item.
                foreach(BELBELIOItem item in items)
                {
                    if ((item as RemoteItem).isMine() == false)
                    {
                        FolderPermissionType permission = (item as RemoteItem).getFolderPermission();

                        switch (permission)
                        {
                            case FolderPermissionType.DOWNLOAD:     // 파일 다운로드 제한 - READ
                                break;
                            case FolderPermissionType.UploadAndDownload:    // 전체권한, 다운로드만 가능 - WRITE
                                break;
                            default:
                                if (showAlert)
                                {
                                    BELBELIOMessageBox.Show(string.Format("{0}을(를) 다운로드 할 권한이 없습니다.", item.getDisplayName()));
                                }
                                return false;
                        }
                    }
                }
                
            }
            else if (((items.First().Parent) as RemoteItem).getFolderType() == RemoteItem.RemoteFolderType.shareMemberRoot)
            {   // 공유멤버 폴더의 경우는 1뎁스의 권한을 확인한다.
                // This branch makes the same two passes as the share-root branch: an unowned
                // folder refuses the batch, then each unowned item needs DOWNLOAD or
                // UploadAndDownload.
                bool isMineCheck = true;
                foreach (BELBELIOItem item in items)
                {
                    if (item.isDirectory() && (item as RemoteItem).isMine() == false)
                    {
                        isMineCheck = false;
                        break;
                    }
                }

                if (isMineCheck == false)
                {
                    if (showAlert)
                    {
                        BELBELIOMessageBox.Show("권한이 없습니다.");
                    }
                    return false;
                }

                foreach (BELBELIOItem item in items)
                {
                    if ((item as RemoteItem).isMine() == false)
                    {
                        FolderPermissionType permission = (item as RemoteItem).getFolderPermission();
                        switch (permission)
                        {
                            
                            case FolderPermissionType.DOWNLOAD:     // 파일 다운로드 제한 - READ
                                break;
                            case FolderPermissionType.UploadAndDownload:    // 전체권한, 다운로드만 가능 - WRITE
                                break;
                            default:
                                if (showAlert)
                                {
                                    BELBELIOMessageBox.Show(string.Format("{0}을(를) 다운로드 할 권한이 없습니다.", item.getDisplayName()));
                                }
                                return false;
                        }
                    }
                }
            }
            else
            {
                // Outside the share roots, the requested permissions are checked on the first
                // item's parent through checkFolderPermission, which also succeeds for the user's
                // own folder.
                if (checkFolderPermission((items.First().Parent as RemoteItem), permissions) == false)
                {
                    if (showAlert)
                    {
                        BELBELIOMessageBox.Show("권한이 없습니다.");
                    }
                    return false;
                }
            }
            // Reached when every check in the chosen branch passed; under the share roots, items
            // the user owns skip the per-item check.
            return true;
        }
    }
}
