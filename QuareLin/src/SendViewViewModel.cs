/*
 * Backs a dialog that picks a remote destination folder for a set of local items and passes them
 * to an upload view. LoadRootitems must run first: it copies the items into sendItems, adds a "내
 * 폴더" root node and fills it asynchronously with personal folders. It also adds the first guest
 * folder it finds as a second top-level node. Expanding a node reloads its children through
 * loadFolders, selecting a node records it in uploadTargetFolder, and DoSend checks upload
 * permission on that folder before opening the upload view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BELBELIO.Common;
using BELBELIO.Net;
using QuareLin.Model;

namespace QuareLin
{
    public class SendViewViewModel : ViewModelBase
    {
        private String _fileCount;
        /// <summary>
        /// Destination for the upload. LoadRootitems sets it to the root node, selecting a node
        /// with managed number 0 sets it to null, and DoSend refuses to continue while it is null.
        /// </summary>
        private RemoteItem uploadTargetFolder;

        public RelayCommand ExpandingCommand { get; set; }
        public RelayCommand SelectedFolderChangedCommand { get; set; }
        public RelayCommand ConfirmCommand { get; set; }
        public RelayCommand CancelCommand { get; set; }
        public String fileCount
        {
            get
            {
                return _fileCount;
            }
            set
            {
                _fileCount = value;
                NotifyPropertyChanged("fileCount");
            }
        }
        public ObservableCollection<RemoteItem> treeViewItems { get; set; } = new ObservableCollection<RemoteItem>();
        public ObservableCollection<LocalItem> sendItems { get; set; } = new ObservableCollection<LocalItem>();

        public SendViewViewModel()
        {
            ConfirmCommand = new RelayCommand(DoSend);
            CancelCommand = new RelayCommand(DoCancel);
            ExpandingCommand = new RelayCommand(ExecuteExpandingCommand, CanExecuteExpandingCommand);
            SelectedFolderChangedCommand = new RelayCommand(ExcecuteSelectedFolderChangedCommand);
        }

        /// <summary>
        /// Each element of localItems is cast to LocalItem, so any other BELBELIOItem subtype throws
        /// InvalidCastException here.
        /// </summary>
        public void LoadRootitems(RemoteItem root, List<BELBELIOItem> localItems)
        {
            foreach (LocalItem sendItem in localItems)
            {
                sendItems.Add(sendItem);
            }
            // sendItems is never cleared, so the label counts everything added so far: calling
            // this twice with 3 items each shows 6.
            fileCount = string.Format("선택 파일 수 : {0}", sendItems.Count);
            FolderItem home = new FolderItem { name = "내 폴더", type = "D", id = root.managedNumber(), path = root.getPath() };
            RemoteItem myFolders = new RemoteItem(null, home, true);
            // Folder nodes get ResetChildren(true) before their contents are loaded and
            // ResetChildren(false) just before real children are added; the callback below and
            // loadFolders follow the same pattern.
            myFolders.ResetChildren(true);
            // Making the root the default target lets Confirm work before the user selects any
            // node.
            uploadTargetFolder = myFolders;
            treeViewItems.Add(myFolders);
            RemoteItem sharedFolders = null;
            RemoteItemProvider provider = new RemoteItemProvider(true);
            // The callback stores the returned parentNo as the root's managed number. An empty
            // result leaves the root unexpanded. Only the first guest item becomes a top-level
            // node, and items that are neither guest nor myFolder are not shown.
            provider.GetItems(FolderType.personal, myFolders, DisplayType.List, (ObservableCollection<BELBELIOItem> items, long parentNo) =>
            {
                myFolders.setManagedNumber(parentNo);
                if (items.Count > 0)
                {
                    myFolders.ResetChildren(false);
                    // Each returned item is cast to RemoteItem, so any other BELBELIOItem subtype
                    // throws InvalidCastException here.
                    foreach (RemoteItem item in items)
                    {
                        if (item.isDirectory())
                        {
                            item.ResetChildren(true);
                        }
                        RemoteItem.RemoteFolderType remoteItemType = item.getFolderType();
                        if (remoteItemType == RemoteItem.RemoteFolderType.guest)
                        {
                            if (sharedFolders == null)
                            {
                                sharedFolders = item;
                                treeViewItems.Add(sharedFolders);
                            }
                        }
                        else if (remoteItemType == RemoteItem.RemoteFolderType.myFolder)
                        {
                            myFolders.Add(item);
                        }
                    }
                    myFolders.IsExpanded = true;
                }
            }, 0);
        }

        /// <summary>
        /// The owner of the folder always passes. Guest, share and together folders pass only if
        /// ShareMembersRequest reports UPLOAD permission for the current user. Every other folder
        /// type passes.
        /// </summary>
        private Boolean checkPermission(RemoteItem folder)
        {
            Session session = SharedObject.instance.CurrentSession;
            if (folder.EncryptedOwnerId() == session.userId)
            {
                return true;
            }
            RemoteItem.RemoteFolderType remoteItemType = folder.getFolderType();
            if (remoteItemType == RemoteItem.RemoteFolderType.guest || remoteItemType == RemoteItem.RemoteFolderType.share || remoteItemType == RemoteItem.RemoteFolderType.together)
            {
                if (ShareMembersRequest.hasUsersFolderPermission(folder.managedNumber(), session.userId, FolderPermissionType.UPLOAD))
                {
                    return true;
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// The command parameter is expected to be the dialog's Window, which is closed only after
        /// the upload view has been opened.
        /// </summary>
        private void DoSend(Object obj)
        {
            if (uploadTargetFolder == null)
            {
                BELBELIOMessageBox.Show("Alert", "업로드할 폴더를 선택하세요.");
                return;
            }
            if (!checkPermission(uploadTargetFolder))
            {
                BELBELIOMessageBox.Show("권한이 없습니다.");
                return;
            }
            // The new list holds the current items, so later changes to the sendItems collection
            // do not change what is passed to the upload view.
            UploadView.OpenSendUploadView(uploadTargetFolder, new List<BELBELIOItem>(sendItems));
            (obj as System.Windows.Window).Close();
        }

        private void DoCancel(Object obj)
        {
            (obj as System.Windows.Window).Close();
        }

        private Boolean CanExecuteExpandingCommand(Object obj)
        {
            return true;
        }

        private void ExecuteExpandingCommand(Object obj)
        {
            RemoteItem parent = obj as RemoteItem;
            // Children are cleared and fetched again on every expand, so the tree shows the
            // server's current contents rather than a cached list.
            parent.Clean();
            loadFolders(parent);
            Console.WriteLine("Expanded");
        }

        private void ExcecuteSelectedFolderChangedCommand(Object obj)
        {
            Logging.logMessage("ExcecuteSelectedFolderChangedCommand", LogType.verbose);
            RemoteItem item = obj as RemoteItem;
            Logging.logMessage("Name : "+item.Name, LogType.verbose);
            // A node with managed number 0 cannot be an upload target, and choosing one makes
            // Confirm show the select-a-folder alert.
            if (item.managedNumber() == 0)
            {
                uploadTargetFolder = null;
            }
            else
            {
                uploadTargetFolder = item;
            }
        }

        private void loadFolders(RemoteItem parent)
        {
            RemoteItemProvider provider = new RemoteItemProvider(true);
            // Unlike the root load, every returned item is added whatever its folder type. An
            // empty result leaves the node as Clean left it and does not expand it.
            provider.GetItems(FolderType.personal, parent, DisplayType.List, (ObservableCollection<BELBELIOItem> items, long parentNo) =>
            {
                if (items.Count > 0)
                {
                    parent.ResetChildren(false);
                    foreach (RemoteItem subItem in items)
                    {
                        if (subItem.isDirectory())
                        {
                            subItem.ResetChildren(true);
                        }
                        parent.Add(subItem);
                    }
                    parent.IsExpanded = true;
                }
            }, 1);
        }
    }
}
