/*
 * Opens a non-modal list of the users sharing a remote folder, fills its view model with the
 * folder's number, owner and name, and then loads the shared users.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using QuareLin.Model;

namespace QuareLin
{
    /// <summary>
    /// SharingUserListView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SharingUserListView : BaseWindow
    {
        public SharingUserListView()
        {
            InitializeComponent();
            DataContext = new SharingUserListViewViewModel();
        }

        public static void OpenSharingUserListView(RemoteItem item, Action<bool> reloadHandler = null)
        {
            SharingUserListView view = new SharingUserListView();
            view.Show();

            var vm = (SharingUserListViewViewModel)view.DataContext;
            vm.folderManagementNumber = item.managedNumber();
            vm.folderOwnerId = item.EncryptedOwnerId();
            vm.folderName = item.Name;
            vm.reloadHandler = reloadHandler;
            // The viewer counts as the owner only when the folder's owner id equals the current
            // session's user id.
            vm.isOpenByOwner = item.EncryptedOwnerId() == BELBELIO.Common.SharedObject.instance.CurrentSession.userId;
            vm.LoadSharedUsers(item);
        }
    }
}
