using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using BELBELIO.Common;
using QuareLin.Model;

namespace QuareLin
{
    /// <summary>
    /// The main screen after login: the local and the remote explorer, and the commands that
    /// start every job on their selection.
    /// </summary>
    public partial class MainExplorerWindow : BaseWindow
    {
        static ProgressWindow progressWindow;
        static int loadingCount;

        public RelayCommand UploadCommand { get; }
        public RelayCommand DownloadCommand { get; }
        public RelayCommand SendCommand { get; }
        public RelayCommand ShareCommand { get; }
        public RelayCommand MemoCommand { get; }
        public RelayCommand InfoCommand { get; }
        public RelayCommand BackupCommand { get; }
        public RelayCommand AboutCommand { get; }
        public RelayCommand SettingCommand { get; }
        public RelayCommand LogoutCommand { get; }
        public RelayCommand QuitCommand { get; }

        public MainExplorerWindow()
        {
            InitializeComponent();

            UploadCommand = new RelayCommand(obj => UploadView.OpenUploadView(this, remoteFolder, localExplorerView.selectedItems.ToList(), reloadRemote), obj => remoteFolder != null && localExplorerView.selectedItems.Count > 0);
            DownloadCommand = new RelayCommand(obj => DownloadView.OpenDownloadView(this, localExplorerView.currentFolder as LocalDirectoryItem, remoteExplorerView.selectedItems.ToList(), reloadLocal), obj => localExplorerView.currentFolder is LocalDirectoryItem && remoteExplorerView.selectedItems.Count > 0);
            SendCommand = new RelayCommand(obj => SendView.OpenSendView(this, localExplorerView.selectedItems.ToList()), obj => localExplorerView.selectedItems.Count > 0);
            ShareCommand = new RelayCommand(obj => SharingUserListView.OpenSharingUserListView(selectedRemote, reloadRemote), obj => selectedRemote != null && selectedRemote.isShareable());
            MemoCommand = new RelayCommand(obj => MemoView.OpenMemoViewView(selectedRemote, reloadRemote), obj => selectedRemote != null);
            InfoCommand = new RelayCommand(obj => FileInfoView.OpenFileInfoView(selectedRemote), obj => selectedRemote != null);
            BackupCommand = new RelayCommand(obj => DataBackupView.OpenDataBackupView(remoteExplorerView.selectedItems.ToList(), reloadRemote), obj => remoteExplorerView.selectedItems.Count > 0);
            AboutCommand = new RelayCommand(obj => ExplorerInfoView.OpenInfoView());
            SettingCommand = new RelayCommand(obj => SettingWindow.OpenSettingWindow());
            LogoutCommand = new RelayCommand(obj => SessionInitialized());
            QuitCommand = new RelayCommand(obj => quit());
            DataContext = this;

            // A placeholder dropped out of the remote list starts the download of its item there;
            // a file's download writes its partial file under the placeholder's name and so
            // replaces it, a folder's download removes it.
            FileDataManager.instance.fileCreatedHandler = (item, path) => Dispatcher.InvokeIfRequired(() =>
                DownloadView.OpenDownloadView(this, new LocalDirectoryItem(Path.GetDirectoryName(path), BrowseLocation.Local), item, reloadLocal));
            ExplorerError.errorHandler = (message) => Dispatcher.InvokeIfRequired(() => BELBELIOMessageBox.Show(message));

            // Placeholders are noticed wherever they are dropped on the fixed drives, but not in
            // the temp folder, where the library stand-in stages the files before the shell
            // copies them to the drop.
            var dropWatchers = DriveInfo.GetDrives().Where(drive => drive.DriveType == DriveType.Fixed && drive.IsReady).Select(drive =>
            {
                var watcher = new FileSystemWatcher(drive.RootDirectory.FullName, "*.dormeno") { IncludeSubdirectories = true };
                watcher.Created += (sender, e) =>
                {
                    if (!e.FullPath.StartsWith(Path.GetTempPath(), StringComparison.OrdinalIgnoreCase))
                        Dispatcher.InvokeIfRequired(() => FileDataManager.instance.CreatedFileDataCheck(e.FullPath));
                };
                watcher.EnableRaisingEvents = true;
                return watcher;
            }).ToList();
            // The hidden loading window would keep the program open after this one; the drop
            // watchers end with it.
            Closed += (sender, e) =>
            {
                progressWindow?.Close();
                dropWatchers.ForEach(watcher => watcher.Dispose());
            };

            localExplorerView.init(BrowseLocation.Local, "");
            remoteExplorerView.init(BrowseLocation.Remote, "");
            SourceInitialized += (sender, e) =>
            {
                localExplorerView.setOwnerWindow(this);
                remoteExplorerView.setOwnerWindow(this);
            };
            SharedMemData.instance.focusedExplorerView = remoteExplorerView;
        }

        RemoteItem remoteFolder => remoteExplorerView.currentFolder as RemoteItem;

        // The item chosen in the remote list, else the remote folder that is open.
        RemoteItem selectedRemote => remoteExplorerView.selectedItems.OfType<RemoteItem>().FirstOrDefault() ?? remoteFolder;

        void reloadRemote(bool reload)
        {
            if (reload)
                remoteExplorerView.ReloadForce(remoteFolder, true);
        }

        void reloadLocal(bool reload)
        {
            if (reload)
                localExplorerView.openFolder(localExplorerView.currentFolder);
        }

        void quit()
        {
            if (ConfiremExitMessageBox.Show(MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                Application.Current.Shutdown();
        }

        public static void showLoadingProgress(bool topmost)
        {
            if (loadingCount++ > 0)
                return;
            // One window is shown and hidden; a closed one (at logout) is made again.
            if (progressWindow == null || !WindowUtils.IsOpen(progressWindow))
                progressWindow = new ProgressWindow();
            progressWindow.Topmost = topmost;
            progressWindow.Show();
        }

        public static void hideLoadingProgress()
        {
            if (loadingCount == 0 || --loadingCount > 0)
                return;
            progressWindow?.Hide();
        }
    }
}
