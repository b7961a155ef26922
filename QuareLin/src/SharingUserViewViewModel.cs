/*
 * Drives the window for finding users to share a folder with. The find command rejects the current
 * user and IDs already in the list. It then looks the ID up on the server and, on success, adds a
 * user carrying a copy of basicFolderPermissions and clears the input. Confirm refuses an empty
 * list; otherwise it hands the collected users to the addSharedUsers callback and closes the
 * window.
 */
using BELBELIO.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using BELBELIO.Net;
using System.Collections.ObjectModel;
using System.Windows;

namespace QuareLin {
    class SharingUserViewViewModel : ViewModelBase
    {
        public RelayCommand ConfirmCommand { get; set; }
        public RelayCommand CancelCommand { get; set; }
        public RelayCommand findCommand { get; set; }
        public ObservableCollection<FolderUserPermission> sharedUsers { get; set; } = new ObservableCollection<FolderUserPermission>();
        private string _sharedUserId = "";
        /// <summary>
        /// Receives a copy of the collected users on confirm.
        /// </summary>
        public Action<List<FolderUserPermission>> addSharedUsers;
        public List<string> basicFolderPermissions;
        public long folderManagementNo;
        public string folderOwnerId;
        public string shareUserId
        {
            get
            {
                return this._sharedUserId;
            }
            set
            {
                this._sharedUserId = value;
                this.NotifyPropertyChanged("shareUserId");
            }
        }
        public SharingUserViewViewModel()
        {
            this.ConfirmCommand = new RelayCommand(this.DoSharingSettingView);
            this.CancelCommand = new RelayCommand(this.DoCancel);
            this.findCommand = new RelayCommand(this.DoFindAccount);
        }

        private void DoSharingSettingView(object obj)
        {
            if(this.sharedUsers.Count == 0)
            {
                this.showAlert("추가된 공유자가 없습니다.");
                return;
            }

            // ToList passes a separate list, so the caller does not hold this window's collection
            // after it closes.
            this.addSharedUsers(this.sharedUsers.ToList());
            ((Window)obj).Close();
        }

        private void DoCancel(object obj)
        {
            if(obj != null)
            {
                ((Window)obj).Close();
            }
        }

        private void DoFindAccount(object obj)
        {
            // The comparison ignores case, so any casing of the current user's own ID is refused.
            if(String.Equals(this.shareUserId.ToLower(),SharedObject.instance.CurrentUser.UserName, StringComparison.OrdinalIgnoreCase))
            {
                this.showAlert("소유자를 추가할 수 없습니다.");
                return;
            }

            bool isExist = false;
            foreach(FolderUserPermission user in this.sharedUsers)
            {
                // Duplicates are checked locally before any server request, ignoring case.
                if (String.Equals(user.loginId,this.shareUserId.ToLower(),StringComparison.OrdinalIgnoreCase))
                {
                    isExist = true;
                    break;
                }
            }

            if (isExist)
            {
                this.showAlert("이미 공유자로 추가하였습니다.");
                return;
            }
            
            ShareSearchUserInfoRequest request = new ShareSearchUserInfoRequest();
            // The ID is lowercased before the lookup, and the returned login ID is lowercased too,
            // matching how the list compares IDs.
            request.id = this.shareUserId.ToLower();
            request.request(delegate (ShareSearchUserInfoResponse response)
            {
                if (response.isSuccess())
                {
                    FolderUserPermission user = new FolderUserPermission();
                    user.userLoginId = response.loginId.ToLower();
                    user.fullName = response.nm;
                    user.userEncId = response.encOwnerId;
                    user.folderOwnerId = this.folderOwnerId;
                    // Each found user starts with its own copy of the folder's default role codes.
                    foreach(string permission in this.basicFolderPermissions)
                    {
                        user.roles.Add(permission);
                    }
                    this.sharedUsers.Add(user);
                    // Clearing the input after a hit readies the box for the next ID; on error the
                    // text is kept.
                    this.shareUserId = "";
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
        public void addOwner()
        {

        }
    }
}
