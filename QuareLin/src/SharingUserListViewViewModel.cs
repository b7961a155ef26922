/*
 * Backs the list of users a folder is shared with and turns edits to that list into share
 * requests. LoadSharedUsers uses the folder's stored permissions to decide whether it is already
 * shared, then fills sharedUsers with the owner first and the rest in sorted order and records
 * their IDs. Users are added through the user search window and removed by selection, and nothing
 * is sent until confirm. Confirm either creates a new share from each user's allow flags or, for
 * an existing share, deletes dropped users one by one and then sends every remaining user's role
 * codes. LoadSharedUsers reads folderManagementNumber, folderOwnerId and isOpenByOwner, so they
 * need their values before it runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using BELBELIO.Common;
using BELBELIO.Net;
using QuareLin.Model;

namespace QuareLin {

    class SharingUserListViewViewModel : ViewModelBase
    {
        private string _folderName;
        private bool _checkAll;

        public string shareUserId { get; set; }
        public long folderManagementNumber;
        public ObservableCollection<FolderUserPermission> sharedUsers { get; set; } = new ObservableCollection<FolderUserPermission>();
        public RelayCommand ConfirmCommand { get; set; }
        public RelayCommand DeleteCommand { get; set; }
        public RelayCommand AddUserCommand { get; set; }
        /// <summary>
        /// Set in LoadSharedUsers: false when the folder had no stored permissions. It picks which
        /// request confirm sends.
        /// </summary>
        bool isAlreadySharing;
        /// <summary>
        /// Called with true after a new share is created, so the caller can refresh.
        /// </summary>
        public Action<bool> reloadHandler;
        /// <summary>
        /// Default role codes for newly added users: the server's list for a shared folder, or the
        /// fixed five-code set when none exist.
        /// </summary>
        private List<String> basicFolderPermissions;
        // Login IDs shared when the list was loaded; the ones no longer listed are removed on confirm.
        private List<String> memberIds = new List<String>();
        public string folderName
        {
            get
            {
                return this._folderName;
            }
            set
            {
                this._folderName = value;
                this.NotifyPropertyChanged("folderName");
            }
        }
        /// <summary>
        /// Computed from sharedUsers, so each change to the list must raise its change notification
        /// by hand, as the loader and DoAddUser do.
        /// </summary>
        public bool hasSharedUser
        {
            get
            {
                if (this.sharedUsers.Count > 0) { return true; }
                else { return false; }
            }
        }
        public bool CheckAll
        {
            get
            {
                return this._checkAll;
            }
            set
            {
                this._checkAll = value;
                this.NotifyPropertyChanged("CheckAll");

                // Setting the header checkbox pushes its value to every non-owner row.
                this.updateCheckStatus();
            }
        }
        public string folderOwnerId;
        public bool isOpenByOwner;
        public SharingUserListViewViewModel()
        {
            this.ConfirmCommand = new RelayCommand(this.DoSharingApply);
            this.DeleteCommand = new RelayCommand(this.DoDelete);
            this.AddUserCommand = new RelayCommand(DoAddUser);
        }

        public void LoadSharedUsers(RemoteItem item)
        {
            // An empty permission list marks a folder that was never shared: it gets the default
            // codes and no member request is made.
            this.basicFolderPermissions = SharePermissionRequest.getFolderPermission(this.folderManagementNumber);
            if (this.basicFolderPermissions.Count == 0)
            {//최초 공개 시
                this.isAlreadySharing = false;
                this.basicFolderPermissions.Add(EnumUtils.toStringValue(FolderPermissionType.HEADER));
                this.basicFolderPermissions.Add(EnumUtils.toStringValue(FolderPermissionType.DOWNLOAD));
                this.basicFolderPermissions.Add(EnumUtils.toStringValue(FolderPermissionType.UPLOAD));
                this.basicFolderPermissions.Add(EnumUtils.toStringValue(FolderPermissionType.PREVIEW));
                this.basicFolderPermissions.Add(EnumUtils.toStringValue(FolderPermissionType.DELETE));
                return;
            }
            this.isAlreadySharing = true;

            ShareMembersRequest shareMembersRqt = new ShareMembersRequest();
            shareMembersRqt.folderManagementNumber = this.folderManagementNumber;
            // Response rows are grouped by login ID, each row adding its code to that user's
            // roles, so two rows for one ID with DOWNLOAD and UPLOAD give a single entry holding
            // both.
            shareMembersRqt.request(delegate (ShareMembersResponse response)
            {
                if (response.isSuccess())
                {
                    Dictionary<String, FolderUserPermission> users = new Dictionary<string, FolderUserPermission>();
                    String ownerId = null;
                    foreach (ShareMembersResponse.FolderCnrsUserRole role in response.folderCnrsUserRole)
                    {
                        FolderUserPermission user;
                        // TryGetValue leaves user null for an ID not yet seen, which starts a new
                        // entry.
                        users.TryGetValue(role.loginId,out user);
                        if(user == null)
                        {
                            user = new FolderUserPermission();
                            // The stored ID is lowercased while the dictionary key keeps the
                            // server's casing.
                            user.userLoginId = role.loginId.ToLower();
                            user.userEncId = role.encOwnerId;
                            user.fullName = role.nm;
                            user.folderOwnerId = this.folderOwnerId;
                            user.isOpenByOwner = this.isOpenByOwner;
                            users.Add(role.loginId, user);

                            if (user.isOwner)
                            {
                                ownerId = role.loginId;
                            }
                        }
                        user.roles.Add(role.cnrsAuthorCode);
                    }

                    // The owner row is added first so it leads the list; the rest follow in sorted
                    // key order.
                    this.sharedUsers.Add(users[ownerId]);
                    //소유자 정보 제외한 후 아이디 순으로 정렬
                    var otherUsers = users.Keys.ToList<String>();
                    otherUsers.Remove(ownerId);
                    otherUsers.Sort();
                    foreach(var key in otherUsers)
                    {
                        this.sharedUsers.Add(users[key]);
                    }
                    // Snapshot of the loaded members; updateSharing compares it with the list at
                    // confirm to find who was removed.
                    this.memberIds = this.sharedUsers.Select(u => u.loginId).ToList();


                    if(this.sharedUsers.Count > 0)
                        this.NotifyPropertyChanged("hasSharedUser");

                }
                else if(Convert.ToInt32(response.code) != (int)BELBELIOErrorCode.SHARING_NONE_PERMISSION)
                {
                    // A missing share permission is not reported; other error codes are shown.
                    this.showAlert(Convert.ToInt32(response.code), response.message);
                }

            }, 
            delegate (string failure)
            {
                // Transport failures are shown with an empty code.
                this.showAlert("", failure);
            });

        }
        /// <summary>
        /// Confirm routes on isAlreadySharing: a folder not yet shared is created in one request,
        /// while an existing share is updated.
        /// </summary>
        void DoSharingApply(object obj)
        {
            if (this.isAlreadySharing)
            {
                this.updateSharing(obj);
            } 
            else 
            {
                this.createNewSharing(obj);
            }
        }
        void updateCheckStatus()
        {
            // Owner rows keep their selection unchanged, so the owner is never picked for
            // deletion.
            foreach(FolderUserPermission user in sharedUsers.ToList())
            {
                if (!user.isOwner)
                {
                    user.isSelected = this.CheckAll;
                }
            }
        }
        /// <summary>
        /// Builds one role entry per non-owner user, starting every flag at N and setting Y from
        /// the allow flags; the owner is left out of the request.
        /// </summary>
        void createNewSharing(object obj)
        {
            ShareProcessRequest shareRqt = new ShareProcessRequest();
            List<ShareProcessRequest.UserRole> userRoles = new List<ShareProcessRequest.UserRole>();

            foreach (FolderUserPermission user in sharedUsers.ToList())
            {
                if (!user.isOwner)
                {
                    ShareProcessRequest.UserRole userRole = new ShareProcessRequest.UserRole();
                    userRole.userName = user.userLoginId;
                    userRole.userRoleDelete = "N";
                    userRole.userRoleComment = "N";
                    userRole.userRoleDownload = "N";
                    userRole.userRolePreview = "N";
                    userRole.userRoleUpload = "N";
                    userRole.userUseAuthentication = "N";

                    if (user.allowDelete)
                    {
                        userRole.userRoleDelete = "Y";
                    }
                    if (user.allowDownload)
                    {
                        userRole.userRoleDownload = "Y";
                    }
                    if (user.allowUpload)
                    {
                        userRole.userRoleUpload = "Y";
                    }
                    if (user.allowPreview)
                    {
                        // Preview permission also grants comment, which has no flag of its own
                        // here.
                        userRole.userRolePreview = "Y";
                        userRole.userRoleComment = "Y";
                    }

                    userRoles.Add(userRole);
                }
            }
            shareRqt.folderManageNo = this.folderManagementNumber;
            shareRqt.userRole = userRoles;
            shareRqt.request(delegate (BELBELIOResponse response)
            {
                if (response.isSuccess())
                {
                    // The window is closed only after the server accepts the share; on failure it
                    // stays open with the alert.
                    this.reloadHandler?.Invoke(true);
                    if(obj != null)
                    {
                        ((Window)obj).Close();
                    }
                }
                else
                {
                    this.showAlert(Convert.ToInt32(response.code), response.message);
                }
            },
            delegate (string failure)
            {
                this.showAlert(null, failure);
            });
        }
        /// <summary>
        /// Existing share: users removed from the list stop sharing first, one request at a time.
        /// Then each remaining non-owner user is sent with its stored role codes, one entry per code.
        /// </summary>
        void updateSharing(object obj)
        {
            // Takes one ID that was loaded but is no longer listed. For example, with memberIds
            // [a, b, c] and a list of [a, c], the first pass deletes b and drops it from
            // memberIds. The next pass finds nothing and sends the modify request. If a delete
            // fails, the chain stops with an alert and no permissions are sent.
            string removedId = this.memberIds.Except(this.sharedUsers.Select(u => u.loginId)).FirstOrDefault();
            if (removedId != null)
            {
                ShareMembersDeleteRequest deleteRqt = new ShareMembersDeleteRequest();
                deleteRqt.folderManageNo = this.folderManagementNumber;
                deleteRqt.id = removedId;
                deleteRqt.request(delegate (BELBELIOResponse response)
                {
                    if (response.isSuccess())
                    {
                        this.memberIds.Remove(removedId);
                        this.updateSharing(obj);
                    }
                    else
                    {
                        this.showAlert(Convert.ToInt32(response.code), response.message);
                    }
                },
                delegate (string failure)
                {
                    this.showAlert(failure);
                });
                return;
            }

            ShareMembersModifyRequest modifyRqt = new ShareMembersModifyRequest();
            var permissions = new List<ShareMembersModifyRequest.FolderShareUserPermission>();

            foreach (FolderUserPermission user in sharedUsers.ToList())
            {
                if (!user.isOwner)
                {
                    ShareMembersModifyRequest.FolderShareUserPermission permission = new ShareMembersModifyRequest.FolderShareUserPermission();
                    permission.userLoginId = user.userLoginId;

                    foreach (string role in user.roles)
                    {
                        ShareMembersModifyRequest.FolderCnrsRole cnrsRole = new ShareMembersModifyRequest.FolderCnrsRole();
                        cnrsRole.cnrsAuthorCode = role;
                        permission.folderCnrsRoles.Add(cnrsRole);
                    }

                    permissions.Add(permission);
                }
            }
            modifyRqt.folderManageNo = this.folderManagementNumber;
            modifyRqt.permissions = permissions;
            modifyRqt.request(delegate (BELBELIOResponse response)
            {
                if (response.isSuccess())
                {
                    // On success the window closes without calling reloadHandler, unlike a new
                    // share.
                    if (obj != null)
                    {
                        ((Window)obj).Close();
                    }
                }
                else
                {
                    this.showAlert(Convert.ToInt32(response.code), response.message);
                }
            },
            delegate (string failure)
            {
                this.showAlert(failure);
            });
        }

        void DoDelete(object obj)
        {
            // Iterates over a copy because removing from the ObservableCollection while
            // enumerating it would throw.
            foreach(FolderUserPermission user in sharedUsers.ToList())
            {
                if(!user.isOwner && user.isSelected)
                {
                    sharedUsers.Remove(user);
                }
            }
            // Resetting CheckAll also clears the selection on the remaining rows through its
            // setter.
            this.CheckAll = false;
        }
        void DoAddUser(object obj)
        {
            // Opens the user search window with the current count, the default permissions and the
            // folder; its callback merges the chosen users into this list.
            SharingUserView.OpenSharingUserView(this.sharedUsers.Count,this.basicFolderPermissions,this.folderManagementNumber,folderOwnerId, delegate(List<FolderUserPermission> users)
            {
                if(users.Count > 0)
                {
                    //최초 목록 추가시 공유 소유자를 항상 추가한다
                    if(this.sharedUsers.Count == 0)
                    {
                        // The first addition also creates the owner row for the current user, with
                        // the five default codes plus OWNER, since an empty list has no owner yet.
                        Session session = SharedObject.instance.CurrentSession;
                        FolderUserPermission owner = new FolderUserPermission();
                        owner.userLoginId = SharedObject.instance.CurrentUser.UserName;
                        owner.fullName = session.nm;
                        owner.folderOwnerId = this.folderOwnerId;
                        owner.userEncId = session.userId;
                        owner.roles.Add(EnumUtils.toStringValue(FolderPermissionType.HEADER));
                        owner.roles.Add(EnumUtils.toStringValue(FolderPermissionType.DOWNLOAD));
                        owner.roles.Add(EnumUtils.toStringValue(FolderPermissionType.UPLOAD));
                        owner.roles.Add(EnumUtils.toStringValue(FolderPermissionType.PREVIEW));
                        owner.roles.Add(EnumUtils.toStringValue(FolderPermissionType.DELETE));
                        owner.roles.Add(EnumUtils.toStringValue(FolderPermissionType.OWNER));
                        this.sharedUsers.Add(owner);
                    }

                    //중복 항목 제외
                    List<String> loginIds = new List<String>();
                    // IDs are gathered from the list as it stands, owner row included, so an
                    // incoming user whose ID matches the owner's is dropped.
                    foreach(var user in this.sharedUsers)
                    {
                        loginIds.Add(user.loginId);
                    }

                    foreach (FolderUserPermission user in users)
                    {
                        if(!loginIds.Contains(user.loginId))
                            this.sharedUsers.Add(user);
                    }

                    // Raised after any merge so the empty-list state refreshes.
                    this.NotifyPropertyChanged("hasSharedUser");
                }
            });
        }
    }
}
