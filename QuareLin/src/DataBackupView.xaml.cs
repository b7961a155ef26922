/*
 * Lets the user pick a remote folder as the target of a backup and sends the backup request.
 * OpenDataBackupView builds the window, starts an asynchronous usage check for the chosen items,
 * stores the reload callback, and shows the window modally. The view model's constructor adds a
 * root folder and loads its subfolders. Expanding a node reloads that node's children, and
 * selecting a node sets the target folder. DoBackup relies on the state left by both the usage
 * check (backupItemList) and the selection (targetFolder). On success it opens the completion
 * window, calls the reload callback with true and closes. Cancel calls the callback with false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BELBELIO.Common;

namespace QuareLin {
    /// <summary>
    /// DataBackupView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class DataBackupView : BaseWindow {
        public DataBackupView() {

            InitializeComponent();
            this.DataContext = new DataBackupViewViewModel();
           
        }

        public static void OpenDataBackupView(List<Model.BELBELIOItem> items, Action<bool> reloadAction) {


            DataBackupView view = new DataBackupView();

            var viewModel = (DataBackupViewViewModel)view.DataContext;

            // The usage response arrives asynchronously. Until it sets backupItemList, DoBackup
            // treats the items as not fitting and shows the space alert.
            viewModel.checkBackupUsage(items);
            viewModel.doReloadWindow = reloadAction;

            // ShowDialog blocks until a command closes the window, so this method returns only
            // after backup or cancel.
            view.ShowDialog();
        }

        // The tree's events go to the view model's commands.
        void BackupTree_Expanded(object sender, RoutedEventArgs e) {
            // Only a folder whose children are not loaded yet: the tree also raises Expanded when
            // a load opens the node itself.
            if ((e.OriginalSource as TreeViewItem)?.DataContext is Model.RemoteItem folder && folder.HasDummyChild)
                ((DataBackupViewViewModel)DataContext).ExpandingCommand.Execute(folder);
        }

        // NewValue is null when the selected folder leaves the tree (its parent is reloaded).
        void BackupTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            if (e.NewValue != null)
                ((DataBackupViewViewModel)DataContext).SelectedFolderChangedCommand.Execute(e.NewValue);
        }
    }

    internal class BackupCompleteViewViewModel : ViewModelBase {

        public RelayCommand ShowBackupCommand { get; set; }

        public BackupCompleteViewViewModel() {

            ShowBackupCommand = new RelayCommand(DoShowBackup);



        }

        /// <summary>
        /// Posts the session id to the backups page in a browser, then closes the window that is
        /// passed as the command parameter.
        /// </summary>
        private void DoShowBackup(object obj) {

            String URL = String.Format("{0}/backups", "https://portal.example");
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("ssoSessionId", BELBELIO.Net.HttpClient.sessionId());


            Utils.OpenWebBrowser(URL, null, parameters, HTTP_Method.POST);

            (obj as Window).Close();

        }

    }

    public class DataBackupViewViewModel : ViewModelBase {

        public RelayCommand ExpandingCommand { get; set; }
        public RelayCommand SelectedFolderChangedCommand { get; set; }
        public RelayCommand BackupCommand { get; set; }
        public RelayCommand CancelCommand { get; set; }

        /// <summary>
        /// Bound as the tree's root collection. It holds the single root folder, and deeper levels
        /// hang off each item's children.
        /// </summary>
        public ObservableCollection<Model.RemoteItem> backupTreeViewItems { get; set; } = new ObservableCollection<Model.RemoteItem>();

        private bool _remainBackupSource = false;
        
        public bool remainBackupSource {
            get {
                return _remainBackupSource;
            }
            set {
                _remainBackupSource = value;
                this.NotifyPropertyChanged("remainBackupSource");
            }
        }

        private string _selectedDataBackupPath = null;

        public string selectedDataBackupPath {
            get {
                return _selectedDataBackupPath;
            }
            set {
                _selectedDataBackupPath = value;
                this.NotifyPropertyChanged("selectedDataBackupPath");
            }
        }

        private bool _backupProcessing = false;

        public bool backupProcessing {
            get {
               
                // The getter returns the inverse of the stored flag. A binding reads true while
                // idle and false after DoBackup sets the flag before sending its request.
                return (_backupProcessing == false);
            }
            set {
                _backupProcessing = value;
                this.NotifyPropertyChanged("backupProcessing");
            }
        }

        public DataBackupViewViewModel() {

            BackupCommand = new RelayCommand(DoBackup);
            CancelCommand = new RelayCommand(DoCancel);
            ExpandingCommand = new RelayCommand(ExecuteExpandingCommand, CanExecuteExpandingCommand);
            SelectedFolderChangedCommand = new RelayCommand(ExcecuteSelectedFolderChangedCommand);

            // The root is a directory with id 0 and path "/", and ResetChildren(true) prepares it
            // the same way loadBackupFolders prepares every directory it adds.
            BELBELIO.Net.FolderItem rootFolder = new BELBELIO.Net.FolderItem {
                name = "Home",
                type = "D",
                id = 0,
                path = "/"
            };
            Model.RemoteItem remoteItem = new Model.RemoteItem(null, rootFolder, true, BELBELIO.Common.DisplayType.List, false);
            remoteItem.ResetChildren(true);

            backupTreeViewItems.Add(remoteItem);


           Logging.logMessage( "-----" + remoteItem.IsExpanded.ToString(), LogLevel.WARN);
           
            loadBackupFolders(remoteItem);

            

        }

        private void DoBackup(object obj) {

            // A null list covers several cases: the usage check has not answered yet, it failed,
            // or usable space was not larger than the total size.
            if(backupItemList == null) {

                BELBELIOMessageBox.Show("Alert", "백업 공간이 부족합니다.");
                return;

            }

            // ExcecuteSelectedFolderChangedCommand leaves targetFolder null for an item whose
            // managedNumber is 0, so such a selection, or no selection at all, ends here.
            if(targetFolder == null || targetFolder.managedNumber() == 0) {

                BELBELIOMessageBox.Show("Alert", "선택하신 폴더에는 백업이 불가능합니다.\n다른 폴더를 선택해주세요.");

                return;
            }


            List<BELBELIO.Net.BackupItem> items = new List<BELBELIO.Net.BackupItem>();

            // foreach casts each BELBELIOItem to Model.RemoteItem. Every listed item must be a
            // RemoteItem, or the cast throws.
            foreach (Model.RemoteItem belbelioItem in backupItemList) {

                BELBELIO.Net.BackupItem item = new BELBELIO.Net.BackupItem();
                item.type = belbelioItem.isDirectory() ? "D" : "F";
                item.id = belbelioItem.managedNumber();

                items.Add(item);
            }

            // The flag is set before sending and is cleared again on both failure paths. The
            // success path closes the window instead.
            backupProcessing = true;

            var request = new BELBELIO.Net.BackupStoreRequest();

            
            // remainBackupSource is sent as checkedCopy, and the target folder and item ids are
            // sent as managed numbers.
            request.checkedCopy = this.remainBackupSource;
            request.callType = "C";
            request.folderId = targetFolder.managedNumber();
            request.items = items;

            request.request((BELBELIO.Net.BELBELIOResponse response) => {

                if (response.isSuccess()) {
                    BackupCompleteView.OpenBackupCompleteView();

                    if (doReloadWindow != null) {
                        doReloadWindow(true);
                    }
                    (obj as Window).Close();

                } else {
                    // response.code is converted to an int before it reaches showAlert, so a code
                    // that is not numeric throws here.
                    backupProcessing = false;
                    showAlert(Convert.ToInt32(response.code), response.message);
                }
            }, (String failure) => {
                backupProcessing = false;
                showAlert(failure);
            });




        }

        /// <summary>
        /// Passing false tells the opener that nothing was backed up. The backup success path
        /// passes true.
        /// </summary>
        private void DoCancel(object obj) {

            if (doReloadWindow != null) {
                doReloadWindow(false);
            }

            (obj as Window).Close();


        }

        /// <summary>
        /// Set by OpenDataBackupView. The commands check it for null before calling it.
        /// </summary>
        public Action<bool> doReloadWindow;

        private void ExecuteExpandingCommand(object obj) {
           
            var target = obj as Model.RemoteItem;
            // Clean runs before the reload, so a second expansion does not append the same
            // children twice.
            target.Clean();
            
			Console.WriteLine("Expanded");
            
            this.loadBackupFolders(target);
        }

        private Boolean CanExecuteExpandingCommand(object obj) {

            return true;
        }


        /// <summary>
        /// Holds the last selected folder whose managedNumber is not 0, or null. DoBackup reads it
        /// as the destination.
        /// </summary>
        Model.RemoteItem targetFolder;
        private void ExcecuteSelectedFolderChangedCommand(object obj) {

            Logging.logMessage("ExcecuteSelectedFolderChangedCommand", LogLevel.WARN);
            Model.RemoteItem item = obj as Model.RemoteItem;

            Logging.logMessage("Name : " + item.Name, LogLevel.WARN);

            


            // The path is shown even when the item cannot be a target, for example a selection
            // with managedNumber 0 still updates selectedDataBackupPath while targetFolder becomes
            // null.
            selectedDataBackupPath = item.Path;


            if(item.managedNumber() == 0) {
                targetFolder = null;
            } else {
                targetFolder = item;
            }
        }



        private void loadBackupFolders(Model.RemoteItem parent) {
            RemoteItemProvider provider = new RemoteItemProvider(true);

            provider.GetBackupItems(BELBELIO.Net.FolderType.Directory, parent, BELBELIO.Common.DisplayType.List, (ObservableCollection<Model.BELBELIOItem> items) => {
                
                // An empty result leaves parent untouched and not expanded.
                if(items.Count > 0) {

                    // ResetChildren(false) clears parent before the loaded items are added.
                    parent.ResetChildren(false);

                    foreach(Model.RemoteItem item in items) {
                        if (item.isDirectory()) {
                            // Each loaded directory is reset as not yet loaded, so the tree's
                            // Expanded handler will load its children on first expansion. Files
                            // get no such reset.
                            item.ResetChildren(true);
                        }

                        parent.Add(item);
                    }

                    // Opening the node raises the tree's Expanded event again. Parent no longer
                    // has a dummy child at that point, so the handler does not trigger another
                    // load.
                    parent.IsExpanded = true;
                }

            });
        }

        private List<Model.BELBELIOItem> backupItemList = null;

        public void checkBackupUsage(List<Model.BELBELIOItem> items) {
            backupItemList = null;

            // The sum covers every item's FileLength. An empty list gives 0, so any positive
            // usable capacity accepts it.
            long size = 0;
            foreach(var item in items) {

                size += item.FileLength;
            }

            var request = new BELBELIO.Net.BackupUsageRequest();

            request.request((BELBELIO.Net.UsageResponse response) => {

                if (response.isSuccess()) {

                    // Strictly greater: with usable 500 and size 500 the list stays null, and
                    // DoBackup reports that space is insufficient.
                    if(response.capacity.usable > size) {
                        // 백업가능

                        this.backupItemList = items;
                    } else {
                        this.backupItemList = null;
                    }

                } else {
                    this.backupItemList = null;
                }
            }, (String failure) => {
                // A transport failure is handled like a full quota: backupItemList is set to null,
                // which blocks DoBackup.
                this.backupItemList = null;
            });
        }
    }




}
