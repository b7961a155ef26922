/*
 * Shows a folder tree and a list of one folder's contents for one side, the local disk or the
 * remote server, filling the ExplorerData bound as DataContext through the callbacks of two
 * ItemProviders. init must run first: it picks the providers and builds the tree roots. Tree
 * selection or a double click then calls openFolder, which checks a remote folder's lock, sets
 * currentFolder and fetches the list; on the local side it also starts a FileSystemWatcher that
 * keeps tree and list in step. Copy, cut, paste and delete act on the list selection through a
 * clipboard shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BELBELIO.Common;
using BELBELIO.Net;
using QuareLin.Model;
using Microsoft.VisualBasic.FileIO;

namespace QuareLin
{
    /// <summary>
    /// A folder tree and the list of the folder chosen in it, local or remote, over the
    /// ItemProvider of its side. Its ExplorerData is the DataContext.
    /// </summary>
    public partial class BELBELIOExplorerView : UserControl
    {
        // Items copied or cut in any view, until they are pasted.
        static List<BELBELIOItem> clipboardItems = new List<BELBELIOItem>();
        /// <summary>
        /// Read by Paste to choose move over copy; a paste while this is set empties
        /// clipboardItems, so cut items are pasted once while copied ones can be pasted again.
        /// </summary>
        static bool clipboardCut;

        /// <summary>
        /// Holds the tree roots, the list items, the list selection and the display type name that
        /// this code fills and reads.
        /// </summary>
        readonly ExplorerData data = new ExplorerData();
        BrowseLocation location;
        /// <summary>
        /// Each side has two providers: treeProvider fills tree nodes and listProvider fills the
        /// list, and only listProvider carries the sort order from changeSort.
        /// </summary>
        ItemProvider treeProvider;
        ItemProvider listProvider;
        Window ownerWindow;

        /// <summary>
        /// Null until a folder is opened; loadList returns early while it is null, and a paste
        /// without a target falls back to it.
        /// </summary>
        public BELBELIOItem currentFolder { get; private set; }
        public ObservableCollection<BELBELIOItem> selectedItems => data.selectedListItems;

        public BELBELIOExplorerView()
        {
            InitializeComponent();
            DataContext = data;
            // PreviewMouseDown tunnels, so this view is recorded as the focused one before the
            // clicked control's own handlers run.
            PreviewMouseDown += (sender, e) => SharedMemData.instance.focusedExplorerView = this;
            GotKeyboardFocus += (sender, e) => SharedMemData.instance.focusedExplorerView = this;
        }

        /// <summary>
        /// Must run before any other member, since location, both providers and the tree roots stay
        /// unset until then. The display type is read back from the value
        /// DisplayBox_SelectionChanged saves per side, with List as the default.
        /// </summary>
        public void init(BrowseLocation location, string path)
        {
            this.location = location;
            data.browseLocation = location.ToString();
            data.listDisplayType = SharedObject.instance.GetString(ExplorerData.listDisplayTypeKey(location), DisplayType.List.ToString());
            BELBELIOItem.explorerViewDictionary[location] = this;

            if (location == BrowseLocation.Local)
            {
                treeProvider = new LocalItemProvider(true);
                listProvider = new LocalItemProvider(false);
                // The roots arrive through the callback; parentNo is not needed here.
                treeProvider.GetRoot(null, DisplayType.List, (items, parentNo) =>
                {
                    foreach (var item in items)
                        data.treeItems.Add(item);
                });
                // An empty path opens nothing, so the list stays empty until a folder is picked in
                // the tree.
                if (!string.IsNullOrEmpty(path))
                    openFolder(LocalItem.createFromPath(path));
            }
            else
            {
                treeProvider = new RemoteItemProvider(true);
                listProvider = new RemoteItemProvider(false);
                // The four remote roots are built here rather than fetched; each is reset with
                // ResetChildren(true), as loadTreeChildren does with every fetched child, and its
                // children are loaded on expand.
                addRemoteRoot("내 폴더", RemoteItem.RemoteFolderType.myFolderRoot);
                addRemoteRoot("공유 폴더", RemoteItem.RemoteFolderType.shareRoot);
                addRemoteRoot("즐겨찾기", RemoteItem.RemoteFolderType.favorireRoot);
                addRemoteRoot("휴지통", RemoteItem.RemoteFolderType.trashRoot);
            }
        }

        void addRemoteRoot(string name, RemoteItem.RemoteFolderType type)
        {
            var root = new RemoteItem(null, name, "", type, true);
            root.ResetChildren(true);
            data.treeItems.Add(root);
        }

        /// <summary>
        /// The window that hosts this view, owner of the windows its commands open.
        /// </summary>
        public void setOwnerWindow(Window window)
        {
            ownerWindow = window;
        }

        public RemoteItem findMyRoot()
        {
            // Null on the local side or before init, since only init adds the remote roots.
            return data.treeItems.OfType<RemoteItem>().FirstOrDefault(item => item.getFolderType() == RemoteItem.RemoteFolderType.myFolderRoot);
        }

        /// <summary>
        /// Enum.Parse throws when the stored name is not a DisplayType member.
        /// </summary>
        DisplayType listDisplay => (DisplayType)Enum.Parse(typeof(DisplayType), data.listDisplayType);

        void TreeView_Expanded(object sender, RoutedEventArgs e)
        {
            // Expanded bubbles up from nested nodes, so the node is taken from the original
            // source, not the sender.
            var item = (e.OriginalSource as TreeViewItem)?.DataContext as BELBELIOItem;
            if (item is RemoteItem remote)
            {
                // When the folder is locked and not yet unlocked, unlocked returns false and the
                // password callback loads the children later; the direct call runs only on true,
                // so the children are fetched once either way.
                if (remote.HasDummyChild && unlocked(remote, () => loadTreeChildren(remote)))
                    loadTreeChildren(remote);
            }
            else if (item != null)
            {
                // Local children are listed one level ahead, so that each shows whether it can expand.
                foreach (var child in item.Items.OfType<LocalDirectoryItem>().Where(child => child.Items.Count == 0))
                {
                    // Each subfolder of the expanded local folder that has no children yet gets
                    // them fetched; a subfolder that really is empty is fetched again on every
                    // expand.
                    treeProvider.GetItems(child, DisplayType.List, (items, parentNo) =>
                    {
                        foreach (var sub in items)
                            child.Items.Add(sub);
                    });
                }
            }
        }

        /// <summary>
        /// The callback first resets the folder's children, so this also refreshes a node that is
        /// already loaded; each fetched item is cast to RemoteItem and reset in turn.
        /// </summary>
        void loadTreeChildren(RemoteItem folder)
        {
            treeProvider.GetItems(folder, DisplayType.List, (items, parentNo) =>
            {
                folder.ResetChildren(false);
                foreach (RemoteItem item in items)
                {
                    item.ResetChildren(true);
                    folder.Add(item);
                }
            });
        }

        void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue is BELBELIOItem folder)
                openFolder(folder);
        }

        void ListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click on a file does nothing; only directories open.
            var item = (e.OriginalSource as FrameworkElement)?.DataContext as BELBELIOItem;
            if (item != null && item.isDirectory())
                openFolder(item);
        }

        void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A new collection replaces the old one on each change, so a reference taken from
            // selectedItems earlier does not see later selections.
            data.selectedListItems = new ObservableCollection<BELBELIOItem>(listView.SelectedItems.Cast<BELBELIOItem>());
        }

        /// <summary>
        /// True when the folder is not a locked remote one still to unlock; else asks for its
        /// password, once per login, and goes on with then when it is right.
        /// </summary>
        bool unlocked(RemoteItem remote, Action then)
        {
            // Local items reach here as null, so they pass at once, as do folders that are
            // unlocked or not locked.
            if (remote == null || !remote.IsLock || remote.isUnlock())
                return true;
            // The check is asynchronous: the caller gets false now, and then runs later only on
            // success; a wrong or cancelled password leaves everything as it was.
            PasswordView.CheckFolderPassword((window, success) =>
            {
                window?.Close();
                if (success)
                {
                    remote.unlock();
                    then();
                }
            }, remote.managedNumber());
            return false;
        }

        /// <summary>
        /// Lists the folder. A locked remote folder asks for its password first.
        /// </summary>
        public void openFolder(BELBELIOItem folder)
        {
            // The retry passed as then calls openFolder again, and that second call finds the
            // folder unlocked and goes on.
            if (!unlocked(folder as RemoteItem, () => openFolder(folder)))
                return;

            currentFolder = folder;
            loadList();
            if (location == BrowseLocation.Local)
                watch(folder.Path);
        }

        FileSystemWatcher watcher;

        /// <summary>
        /// Follows changes in the local folder that is open: the tree's receivers keep its
        /// children, the list is read again, and a created file may be the placeholder of a
        /// remote item dragged out (FileDataManager).
        /// </summary>
        void watch(string path)
        {
            // Only one folder is watched at a time: the old watcher is disposed first, and none is
            // kept when the path does not exist on disk.
            watcher?.Dispose();
            watcher = null;
            if (!Directory.Exists(path))
                return;

            watcher = new FileSystemWatcher(path);
            // FileDataManager sees each new file before the tree node gets it.
            watcher.Created += (sender, e) => onChange(e.FullPath, folder =>
            {
                FileDataManager.instance.CreatedFileDataCheck(e.FullPath);
                folder?.createSubItem(e.FullPath);
            });
            watcher.Deleted += (sender, e) => onChange(e.FullPath, folder => folder?.deleteSubItem(e.FullPath));
            watcher.Renamed += (sender, e) => onChange(e.FullPath, folder => folder?.renameSubItem(e.OldFullPath, e.FullPath));
            // A content change updates only the tree node; the list is not read again.
            watcher.Changed += (sender, e) => Dispatcher.InvokeIfRequired(() => treeFolder()?.changeSubItem(e.FullPath));
            watcher.EnableRaisingEvents = true;
        }

        void onChange(string path, Action<BELBELIOItem> receive)
        {
            // FileSystemWatcher raises its events on a worker thread, so the tree update and the
            // list reload run through the dispatcher, in that order.
            Dispatcher.InvokeIfRequired(() =>
            {
                receive(treeFolder());
                loadList();
            });
        }

        // The tree's item for the open folder, whose children the receivers keep.
        BELBELIOItem treeFolder()
        {
            // Searches under the first tree root only; when the open folder is not found there the
            // receivers get null, and their null checks skip the tree update.
            return data.treeItems.FirstOrDefault()?.findPathItem(currentFolder.Path)?.FirstOrDefault();
        }

        void loadList()
        {
            if (currentFolder == null)
                return;
            // The captured folder lets the callback drop a late answer for a folder that has since
            // been left, so a slow reply cannot overwrite the newer list.
            var folder = currentFolder;
            listProvider.GetItems(folder, listDisplay, (items, parentNo) =>
            {
                if (folder != currentFolder)
                    return;
                data.listItems.Clear();
                foreach (var item in items)
                    data.listItems.Add(item);
            });
        }

        void SortBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Skips selection events that arrive before init has set the providers.
            if (listProvider == null)
                return;
            // The sort type is parsed from the chosen item's Tag string; the order is ascending
            // unless the descending box is checked.
            var sortType = (SortType)Enum.Parse(typeof(SortType), (string)((ComboBoxItem)sortBox.SelectedItem).Tag);
            changeSort(sortType, sortDescBox.IsChecked != true);
        }

        public void changeSort(SortType sortType, bool isAsc)
        {
            // The order stays in listProvider, so it holds for every later load of this view's
            // list.
            listProvider.changeSort(sortType, isAsc);
            loadList();
        }

        void DisplayBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listProvider == null)
                return;
            // Saved under the key for this side, which init reads back.
            SharedObject.instance.SetString(ExplorerData.listDisplayTypeKey(location), data.listDisplayType);
            loadList();
        }

        /// <summary>
        /// Lists the open folder again, and the tree children of the changed item's folder.
        /// </summary>
        public void ReloadForce(RemoteItem item, bool reloadTree)
        {
            // The tree is refreshed only when the parent's children have already been loaded and
            // it is a directory-only node; otherwise just the list is read again.
            if (reloadTree && item?.Parent is RemoteItem parent && !parent.HasDummyChild && parent.directoryOnly)
                loadTreeChildren(parent);
            loadList();
        }

        /// <summary>
        /// Lists the open folder again, and its own loaded nodes in the tree.
        /// </summary>
        void reload()
        {
            // Only a remote open folder refreshes tree nodes; a local one only reloads the list.
            if (currentFolder is RemoteItem folder)
                reloadTreeNodes(data.treeItems, folder);
            loadList();
        }

        // The folder itself when it was picked in the tree, else the loaded nodes with its number.
        void reloadTreeNodes(IEnumerable<BELBELIOItem> nodes, RemoteItem folder)
        {
            // Only loaded nodes are walked, since a node still marked with a dummy fetches fresh
            // on expand. A folder opened from the list is not the tree's own object, so it matches
            // by managedNumber; a number of 0 matches by identity only.
            foreach (var node in nodes.OfType<RemoteItem>().Where(node => !node.HasDummyChild))
            {
                if (node == folder || folder.managedNumber() != 0 && node.managedNumber() == folder.managedNumber())
                    loadTreeChildren(node);
                else
                    reloadTreeNodes(node.Items, folder);
            }
        }

        public void Delete()
        {
            var items = selectedItems.ToList();
            // Local items go to the Recycle Bin through the shell's dialogs; cancelling a dialog
            // does nothing more, and the list is reloaded right after.
            if (location == BrowseLocation.Local)
            {
                foreach (var item in items)
                {
                    if (item.isDirectory())
                        FileSystem.DeleteDirectory(item.Path, UIOption.AllDialogs, RecycleOption.SendToRecycleBin, UICancelOption.DoNothing);
                    else
                        FileSystem.DeleteFile(item.Path, UIOption.AllDialogs, RecycleOption.SendToRecycleBin, UICancelOption.DoNothing);
                }
                loadList();
                return;
            }

            // In the trash, delete removes for good.
            bool complete = (currentFolder as RemoteItem)?.getFolderType() == RemoteItem.RemoteFolderType.trashRoot;
            // Only the RemoteItems in the selection are sent; with none, no request goes out and
            // nothing reloads.
            requestEach(items.OfType<RemoteItem>(), (item, done) =>
            {
                if (item.isDirectory())
                    new FolderDeleteRequest { folderManagementNumber = item.managedNumber(), complete = complete }.request(done, failed(done));
                else
                    new FileDeleteRequest { fileManagementNumber = item.managedNumber(), complete = complete }.request(done, failed(done));
            });
        }

        public void Copy()
        {
            setClipboard(false);
        }

        public void Cut()
        {
            setClipboard(true);
        }

        void setClipboard(bool cut)
        {
            // A copy of the selection is taken, so later selection changes leave the clipboard as
            // it is; the static list is replaced for every view.
            clipboardItems = selectedItems.ToList();
            clipboardCut = cut;
            if (location == BrowseLocation.Remote)
                FileDataManager.instance.SetVirtualClipbardData(clipboardItems.OfType<RemoteItem>().ToList(), cut ? DragDropEffects.Move : DragDropEffects.Copy, location);
        }

        /// <summary>
        /// Puts the copied or cut items into target, this view's open folder when null: remote
        /// items are copied or moved on the server, or downloaded into a local folder; local
        /// items are copied or moved on disk, or uploaded into a remote folder.
        /// </summary>
        public void Paste(ListView listView, BELBELIOItem target, List<BELBELIOItem> items)
        {
            // A null target or item list falls back to the open folder and the shared clipboard;
            // nothing happens when there is no folder or no item.
            target = target ?? currentFolder;
            items = items ?? clipboardItems;
            if (target == null || items.Count == 0)
                return;

            var remoteItems = items.OfType<RemoteItem>().ToList();
            var localItems = items.OfType<LocalItem>().ToList<BELBELIOItem>();
            // cut is read before the clipboard is emptied; clipboardCut stays set, so a later
            // clipboard paste finds no items and stops.
            bool cut = clipboardCut;
            if (cut)
                clipboardItems = new List<BELBELIOItem>();

            if (target is RemoteItem remoteTarget)
            {
                // Local items reach a remote folder through the upload window, which reloads this
                // view when it ends.
                if (localItems.Count > 0)
                    UploadView.OpenUploadView(ownerWindow, remoteTarget, localItems, (reloaded) => reload());

                // Only items that TransferUtils.commandAvailable accepts for this target are sent,
                // each as one of four requests: folder or file, moved on cut and copied otherwise.
                requestEach(remoteItems.Where(item => TransferUtils.commandAvailable(item, remoteTarget)), (item, done) =>
                {
                    long targetId = remoteTarget.managedNumber();
                    if (item.isDirectory() && cut)
                        new FolderMoveRequest { srcFolderManagementNumber = item.managedNumber(), folderManagementNumber = targetId }.request(done, failed(done));
                    else if (item.isDirectory())
                        new FolderCopyRequest { srcFolderManagementNumber = item.managedNumber(), folderManagementNumber = targetId }.request(done, failed(done));
                    else if (cut)
                        new FileMoveRequest { fileManagementNumber = item.managedNumber(), folderManagementNumber = targetId }.request(done, failed(done));
                    else
                        new FileCopyRequest { fileManagementNumber = item.managedNumber(), folderManagementNumber = targetId }.request(done, failed(done));
                });
                return;
            }

            var localTarget = target as LocalDirectoryItem;
            // Remote items reach a local folder the way their placeholder files do: by download.
            var downloads = remoteItems.Select(item => FileDataManager.instance.PasteFileDataCheck(item.temporaryFileName) ?? item).ToList<BELBELIOItem>();
            if (downloads.Count > 0)
                DownloadView.OpenDownloadView(ownerWindow, localTarget, downloads, (reloaded) => loadList());

            foreach (var item in localItems)
            {
                // The source keeps its name under the target: pasting C:\a\b.txt into C:\d writes
                // C:\d\b.txt.
                string destination = System.IO.Path.Combine(localTarget.Path, System.IO.Path.GetFileName(item.Path));
                if (item.isDirectory() && cut)
                    FileSystem.MoveDirectory(item.Path, destination, UIOption.AllDialogs, UICancelOption.DoNothing);
                else if (item.isDirectory())
                    FileSystem.CopyDirectory(item.Path, destination, UIOption.AllDialogs, UICancelOption.DoNothing);
                else if (cut)
                    FileSystem.MoveFile(item.Path, destination, UIOption.AllDialogs, UICancelOption.DoNothing);
                else
                    FileSystem.CopyFile(item.Path, destination, UIOption.AllDialogs, UICancelOption.DoNothing);
            }
            loadList();
        }

        static Action<string> failed(Action<BELBELIOResponse> done)
        {
            // Wraps a transport failure message in a response, so done runs on every outcome and
            // requestEach counts failures too.
            return (message) => done(new BELBELIOResponse { message = message });
        }

        /// <summary>
        /// Sends one request per item; failures are shown, and the view reloads after the last
        /// answer.
        /// </summary>
        void requestEach(IEnumerable<RemoteItem> items, Action<RemoteItem, Action<BELBELIOResponse>> send)
        {
            // Listed once, so the count and the loop see the same items.
            var list = items.ToList();
            // Counts the answers still due; with three items the view reloads once, after the
            // third answer, in whatever order they arrive.
            int left = list.Count;
            foreach (var item in list)
            {
                send(item, (response) =>
                {
                    // Each failure is shown on its own and does not stop the other requests.
                    if (!response.isSuccess())
                        ExplorerError.showErrorMessage(response.message);
                    if (--left == 0)
                        reload();
                });
            }
        }
    }
}
