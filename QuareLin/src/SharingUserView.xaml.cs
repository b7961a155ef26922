/*
 * Opens a non-modal window for adding users to a folder share. After the window is shown, the
 * caller's folder permissions, management number, owner id and result callback are stored in its
 * view model.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;

namespace QuareLin
{
    /// <summary>
    /// SharingUserView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SharingUserView : BaseWindow
    {
        public SharingUserView()
        {
            InitializeComponent();
            DataContext = new SharingUserViewViewModel();
        }

        /// <summary>
        /// Non-modal; added permissions are handed back through the addSharedUsers callback.
        /// </summary>
        public static  void OpenSharingUserView(int sharedCount, List<string> folderPermissions, long folderMgmtNo, string folderOwnerId,  Action<List<FolderUserPermission>> addSharedUsers)
        {
            SharingUserView sv = new SharingUserView();
            sv.Show();

            var vm = (SharingUserViewViewModel)sv.DataContext;
            vm.addSharedUsers = addSharedUsers;
            vm.basicFolderPermissions = folderPermissions;
            vm.folderManagementNo = folderMgmtNo;
            vm.folderOwnerId = folderOwnerId;
            // When the folder has no shared users yet, the owner is added first through the view
            // model.
            if (sharedCount == 0) vm.addOwner();
        }
    }

}
