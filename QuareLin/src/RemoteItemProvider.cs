/*
 * Lists the contents of remote folders for a browsing view, either asynchronously through GetItems
 * and GetRoot or synchronously through GetItemsSync and GetRootSync, each built on an
 * ItemsRequest. The folder entries in a response become RemoteItem objects. They are cut down to
 * directories when the provider is directory-only, then sorted by the sort type and direction last
 * passed to changeSort. The share, trash and favorite roots are listed through GetRoot with their
 * own folder types rather than as children of a folder. The asynchronous listings show a loading
 * indicator before the request and hide it in both the success and failure callbacks, and a
 * failure always yields an empty collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BELBELIO.Net;
using BELBELIO.Common;
using QuareLin.Model;
using System.Diagnostics;

namespace QuareLin 
{
    
    public class RemoteItemProvider : ItemProvider
    {
        /// <summary>
        /// Holds the sort key and direction from the last changeSort call; they are used only when
        /// the provider lists files as well as folders.
        /// </summary>
        private SortType sortType;
        private bool isSortAsc = true;

        public RemoteItemProvider(bool directoryOnly) : base(directoryOnly)
        { }

        public override void changeSort(SortType sortType, bool isAsc)
        {
            this.sortType = sortType;
            this.isSortAsc = isAsc;
        }

        /// <summary>
        /// A directory-only provider always orders by name ascending, whatever changeSort set;
        /// otherwise items are compared by the stored sort type and direction. Returns the
        /// collection it was given.
        /// </summary>
        public ObservableCollection<BELBELIOItem> SortItems(ObservableCollection<BELBELIOItem> items)
        {
            bool isList = !directoryOnly;
            items.Sort((a, b) => {
                return isList ? a.CompareTo(b, sortType, isSortAsc) : a.CompareTo(b, SortType.NAME, true);
            });
 
            return items;
        }

        public override void GetItems(BELBELIOItem parent, DisplayType displayType, Action<ObservableCollection<BELBELIOItem>, long> callback, int depth = 1)
        {
            GetItems(directoryOnly ? FolderType.Folder : FolderType.MyFolderAll, parent, displayType, callback, depth);
        }

        public void GetItems(FolderType folderType, BELBELIOItem parent, DisplayType displayType, Action<ObservableCollection<BELBELIOItem>, long> callback, int depth = 1)
        {
            System.GC.Collect();
            // The depth argument is overwritten with 0, so the depth > 0 branch below does not run
            // and only the one requested level is loaded.
            depth = 0;
            var parentFolder = parent as RemoteItem;

            // Virtual roots are not listed by folder id: they are passed to GetRoot with the
            // folder type that matches the root.
            if (parentFolder.getFolderType() == RemoteItem.RemoteFolderType.shareRoot) 
            {
                GetRoot(parent, FolderType.ShareAll, displayType, callback);
                return;
            }
            else if (parentFolder.getFolderType() == RemoteItem.RemoteFolderType.trashRoot)
            {
                GetRoot(parent, FolderType.Trash, displayType, callback);
                return;
            }
            else if (parentFolder.getFolderType() == RemoteItem.RemoteFolderType.favorireRoot)
            {
                GetRoot(parent, FolderType.FavoriteList, displayType, callback);
                return;
            }

            MainExplorerWindow.showLoadingProgress(false);
            var request = new ItemsRequest();
            request.folderType = folderType;
            // The parent's managed number identifies which remote folder to list.
            request.folderId = parentFolder.managedNumber();

            request.request(response =>
            {
                ObservableCollection<BELBELIOItem> items = new ObservableCollection<BELBELIOItem>();
                if (response.isSuccess())
                {
                    List<RemoteItem> folderList = response.folderItems.Select(folder => new RemoteItem(parent as RemoteItem, folder, directoryOnly, displayType, false)).ToList();
                    List<RemoteItem> filterTypeFolders = filterType(folderList);
                    // Holds the directories among the kept items; it is used only by the
                    // nested-level loading below.
                    List<RemoteItem> children = filterDirectoryOnly(filterTypeFolders);

                    foreach (var folder in filterTypeFolders)
                    {
                        // Under the my-folder root only my folders, shared folders and
                        // non-directory items are shown; any other kind of directory returned
                        // there is skipped.
                        if(parentFolder.getFolderType() == RemoteItem.RemoteFolderType.myFolderRoot)
                        {
                            if(folder.getFolderType() == RemoteItem.RemoteFolderType.myFolder || folder.getFolderType() == RemoteItem.RemoteFolderType.share || !folder.isDirectory())
                                items.Add(folder);
                        }
                        else
                        {
                            items.Add(folder);
                        }
                    }
                    items = SortItems(items);

                    if (depth > 0)
                    {
                        foreach (var folder in children)
                        {
                            GetItems(folder, displayType, (folders, parentNo) => 
                            {
                                foreach(var childFolder in folders)
                                {
                                    // Nested results are appended directly to each child folder's
                                    // Items, not to the collection returned to the caller.
                                    folder.Items.Add(childFolder);
                                }
                            }, depth-1);
                        }
                    }
                }

                // An unsuccessful response still reaches the callback, with an empty collection
                // and the response id; only the failure callback reports -1.
                if (callback != null) callback(items, response.id);

                MainExplorerWindow.hideLoadingProgress();
            }, message => 
            {
                MainExplorerWindow.hideLoadingProgress();

                Trace.WriteLine(message);

                if (callback != null) callback(new ObservableCollection<BELBELIOItem>(), -1);
            });
        }

        public override void GetRoot(BELBELIOItem parent, DisplayType displayType, Action<ObservableCollection<BELBELIOItem>, long> callback, int depth = 1)
        {
            GetRoot(parent, directoryOnly ? FolderType.Folder : FolderType.MyFolderAll, displayType, callback, depth);
        }

        public void GetRoot(BELBELIOItem parent, FolderType folderType, DisplayType displayType, Action<ObservableCollection<BELBELIOItem>, long> callback, int depth = 1) 
        {
            // As in GetItems, depth is reset here and not used afterwards.
            depth = 0;
            MainExplorerWindow.showLoadingProgress(false);
            var request = new ItemsRequest();
            request.folderType = folderType;
            // Root listings send folder id 0 instead of a parent's managed number.
            request.folderId = 0;

            request.request(response => 
            {
                ObservableCollection<BELBELIOItem> items = new ObservableCollection<BELBELIOItem>();
                if (response.isSuccess())//Item return
                {
                    List<RemoteItem> folderList = response.folderItems.Select(folder => new RemoteItem(null, folder, directoryOnly, displayType, false)).ToList();
                    List<RemoteItem> filterTypeFolders = filterType(folderList);
                    List<RemoteItem> children = filterDirectoryOnly(filterTypeFolders);

                    foreach (var folder in filterTypeFolders)
                    {
                        // Items are built without a parent and then attached to the parent passed
                        // in, which for the virtual roots is the root item that asked for them.
                        folder.SetParent(parent);

                        items.Add(folder);
                    }

                    items = SortItems(items);

                    if (callback != null) callback(items, response.id);
                }
                else
                {
                    if (callback != null) callback(items, response.id);
                }
                

                MainExplorerWindow.hideLoadingProgress();

            }, message => 
            {
                MainExplorerWindow.hideLoadingProgress();

                Trace.WriteLine(message);

                if (callback != null) callback(new ObservableCollection<BELBELIOItem>(), -1);
            });
        }

        /// <summary>
        /// Lists a folder through a BackupItemsRequest ordered by FolderOrder.Managed; unlike
        /// GetItems, it shows no loading indicator, does not sort, and its callback receives no
        /// response id.
        /// </summary>
        public void GetBackupItems(FolderType folderType, BELBELIOItem parent, DisplayType displayType, Action<ObservableCollection<BELBELIOItem>> callback)
        {
            System.GC.Collect();

            var parentFolder = parent as RemoteItem;

            ItemsRequest request = new BackupItemsRequest();
            request.folderType = folderType;
            request.folderId = parentFolder.managedNumber();
            request.folderOrder = FolderOrder.Managed;

            request.request(response =>
            {
                ObservableCollection<BELBELIOItem> items = new ObservableCollection<BELBELIOItem>();
                if (response.isSuccess())
                {
                    List<RemoteItem> folderList = response.folderItems.Select(folder => new RemoteItem(parent as RemoteItem, folder, directoryOnly, displayType, false)).ToList();
                    List<RemoteItem> filterTypeFolders = filterType(folderList);
                    List<RemoteItem> children = filterDirectoryOnly(filterTypeFolders);

                    foreach (var folder in filterTypeFolders)
                    {
                        items.Add(folder);
                    }
                }

                if (callback != null) callback(items);

            }, message =>
            {
                Trace.WriteLine(message);

                if (callback != null) callback(new ObservableCollection<BELBELIOItem>());
            });
        }

        /// <summary>
        /// Always asks for FolderType.MyFolderAll whatever directoryOnly is, and ignores depth,
        /// listing only the direct children. Returns null when the request gets no response, which
        /// GetRootSync uses to skip a folder, and an empty collection for an unsuccessful response.
        /// </summary>
        public override ObservableCollection<BELBELIOItem> GetItemsSync(BELBELIOItem parent, DisplayType displayType, int depth = 1)
        {
            System.GC.Collect();
            ObservableCollection<BELBELIOItem> items = new ObservableCollection<BELBELIOItem>();
            var parentFolder = parent as RemoteItem;

            var request = new ItemsRequest();
            request.folderType = FolderType.MyFolderAll;
            request.folderId = parentFolder.managedNumber();

            var response = request.requestSync();
            if(response == null)
            {
                return null;
            }
            if (response.isSuccess())
            {
                List<RemoteItem> folderList = response.folderItems.Select(folder => new RemoteItem(parent as RemoteItem, folder, directoryOnly, displayType, false)).ToList();
                List<RemoteItem> filterTypeFolders = filterType(folderList);
                List<RemoteItem> children = filterDirectoryOnly(filterTypeFolders);

                foreach (var folder in filterTypeFolders)
                {
                    items.Add(folder);
                }
                items = SortItems(items);
            }

            return items;
        }

        /// <summary>
        /// Loads the root listing and then one level below each root directory. Depth is only
        /// checked for being above 0, and GetItemsSync does not recurse, so the default of 3 gives
        /// the same result as 1; with depth 0 only the root is returned.
        /// </summary>
        public override ObservableCollection<BELBELIOItem> GetRootSync(DisplayType displayType, int depth = 3)
        {
            ObservableCollection<BELBELIOItem> items = new ObservableCollection<BELBELIOItem>();

            var request = new ItemsRequest();
            request.folderType = FolderType.MyFolderAll;
            request.folderId = 0;

            var response = request.requestSync();
            if (response == null)
            {
                // Unlike GetItemsSync, a missing response yields an empty collection here rather
                // than null.
                return items;
            }
            if (response.isSuccess())
            {
                List<RemoteItem> folderList = response.folderItems.Select(folder => new RemoteItem(null, folder, directoryOnly, displayType, false)).ToList();
                List<RemoteItem> filterTypeFolders = filterType(folderList);
                List<RemoteItem> children = filterDirectoryOnly(filterTypeFolders);

                foreach (var folder in filterTypeFolders)
                {
                    items.Add(folder);
                }
                items = SortItems(items);

                if (depth > 0)
                {
                    if (children.Count == 0) return items;

                    foreach (var folder in children)
                    {
                        var subitems = GetItemsSync(folder, displayType, depth - 1);
                        // A folder whose listing got no response is left without children.
                        if (subitems == null) continue;
                        foreach (var item in subitems)
                        {
                            // Children are added in the order in which GetItemsSync sorted them.
                            folder.Items.Add(item);
                        }
                    }
                }
            }

            return items;
        }


        public override BrowseLocation browseLocation()
        {
            return BrowseLocation.Remote;
        }

        /// <summary>
        /// Applies the directory-only rule: for such providers non-directories are dropped;
        /// otherwise the list is returned unchanged.
        /// </summary>
        private List<RemoteItem> filterType(List<RemoteItem> src)
        {
            if(directoryOnly)
            {
                return filterDirectoryOnly(src);
            }

            return src;
        }

        /// <summary>
        /// Keeps only the items whose isDirectory() is true and preserves their order.
        /// </summary>
        private List<RemoteItem> filterDirectoryOnly(List<RemoteItem> src)
        {
            return src.Where(folder => folder.isDirectory()).ToList();
        }

    }
}
