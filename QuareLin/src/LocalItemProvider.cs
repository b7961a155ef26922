/*
 * Supplies local folder contents to the browser as item trees of a chosen depth. GetItems loads a
 * folder's children at once, then loads deeper levels on thread-pool tasks and adds their results
 * on the UI context. Its callback receives the first level before those tasks finish. GetRoot
 * builds the root on a worker task, reads the Network folder's shell names, loads the children and
 * waits for the task before calling back; the Sync methods do the same recursion on the calling
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Microsoft.Win32;
using System.Collections.ObjectModel;
using System.Security.Policy;
using BELBELIO.Common;

namespace QuareLin
{
    public class LocalItemProvider : ItemProvider
    {
        ShellAPI.SHFILEINFO networkShInfo;
        private IntPtr networkPIDL = IntPtr.Zero;

        /// <summary>
        /// Captured in the constructor, so the provider must be created on a thread with a
        /// synchronization context, normally the UI thread.
        /// </summary>
        TaskScheduler syncContextScheduler;
        public LocalItemProvider(bool directoryOnly) : base(directoryOnly)
        {
            syncContextScheduler = TaskScheduler.FromCurrentSynchronizationContext();            
        }

        /// <summary>
        /// Depth counts levels from parent: 0 gives an empty collection, 1 only the children, and 2
        /// the children plus their children.
        /// </summary>
        public override void GetItems(QuareLin.Model.BELBELIOItem parent, DisplayType displayType, Action<ObservableCollection<QuareLin.Model.BELBELIOItem>, long> callback, int depth = 1)
        {
            if (depth == 0 && callback != null)
            {
                callback(new ObservableCollection<QuareLin.Model.BELBELIOItem>(), 0);
                return;
            }
            var subItems = ((Model.LocalDirectoryItem)parent).loadSubFolder(directoryOnly, displayType);

            if (depth - 1 > 0)
            {
                List<Task> tasks = new List<Task>();


                for (int i = 0; i < subItems.Count; i++)
                {

                    var item = subItems[i];
                    ObservableCollection<QuareLin.Model.BELBELIOItem> childItems = null;
                    Task t = null;

                    // Each child's recursion runs on the thread pool; the nested callback runs
                    // inside the task, so childItems is set before the continuation reads it.
                    t = Task.Factory.StartNew(() =>
                    {
                        if (item is Model.LocalDirectoryItem)
                        {
                            GetItems(item, displayType, (result, parentNo) =>
                            {
                                childItems = result;
                            }, depth - 1);
                        }
                        
                    });         
                    // Children are added on the captured context, after the task ends.
                    t.ContinueWith((tsk) =>
                    {
                        // Files have no children to load, so childItems stays null for them.
                        if (childItems == null) return;
                        foreach (var childItem in childItems)
                        {
                            ((Model.LocalDirectoryItem)item).Items.Add(childItem);
                        }

                    }, syncContextScheduler);

                    tasks.Add(t);
                }
            }            
			
            // Runs without waiting for the child tasks, so deeper levels fill in afterwards.
            if (callback != null)
            {
                callback(subItems, 0);
            }
        }

        /// <summary>
        /// The default depth 3 loads the root's children and grandchildren.
        /// </summary>
        public override void GetRoot(QuareLin.Model.BELBELIOItem parent, DisplayType displayType, Action<ObservableCollection<QuareLin.Model.BELBELIOItem>, long> callback, int depth = 3)
        {
            var items = new ObservableCollection<QuareLin.Model.BELBELIOItem>();

            Task t = Task.Factory.StartNew(() =>
            {
                var root = new QuareLin.Model.LocalDirectoryItem(IntPtr.Zero, browseLocation(), directoryOnly, displayType, false, null);
                
                // Gets the ID list of the Network folder; SHGetFileInfo then fills networkShInfo
                // with its display and type names.
                ShellAPI.SHGetSpecialFolderLocation(
                    IntPtr.Zero,
                    ShellAPI.CSIDL.CSIDL_NETWORK,
                    ref networkPIDL);

                ShellAPI.SHGFI flags =
                     ShellAPI.SHGFI.SHGFI_PIDL |
                     ShellAPI.SHGFI.SHGFI_DISPLAYNAME |
                     ShellAPI.SHGFI.SHGFI_TYPENAME;

                uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
                ShellAPI.SHGetFileInfo(networkPIDL, FILE_ATTRIBUTE_DIRECTORY, ref networkShInfo, (uint)System.Runtime.InteropServices.Marshal.SizeOf(networkShInfo), flags);
                // Only the names read into networkShInfo are kept; the ID list is freed.
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(networkPIDL);
                networkPIDL = IntPtr.Zero;
                this.GetItems(root, displayType, (result, parentNo) =>
                {
                    root.Items = result;
                    items.Add(root);
                }, depth - 1);
                
            });

            t.ContinueWith((tsk) =>
            {

            }, syncContextScheduler);


            // Blocks until the root and its first level have been loaded, so the callback always
            // gets the one-item collection.
            t.Wait();

            if (callback != null)
            {                
                callback(items, 0);
            }
        }

        /// <summary>
        /// Same depth rules as GetItems, but every level is loaded one after another before
        /// returning.
        /// </summary>
        public override ObservableCollection<QuareLin.Model.BELBELIOItem> GetItemsSync(QuareLin.Model.BELBELIOItem parent, DisplayType displayType, int depth = 1)
        {
            if (depth == 0)
            {
                return new ObservableCollection<QuareLin.Model.BELBELIOItem>();
            }
            var subItems = ((Model.LocalDirectoryItem)parent).loadSubFolder(directoryOnly, displayType);

            if (depth - 1 > 0)
            {
                List<Task> tasks = new List<Task>();


                for (int i = 0; i < subItems.Count; i++)
                {

                    var item = subItems[i];
                    

                    if (item is Model.LocalDirectoryItem)
                    {
                        foreach (var childItem in GetItemsSync(item, displayType, depth - 1))
                        {
                            ((Model.LocalDirectoryItem)item).Items.Add(childItem);
                        }
                    }
                }
            }

            return subItems;
        }

        /// <summary>
        /// The desktop with its children loaded to depth - 1, as GetRoot gives it.
        /// </summary>
        public override ObservableCollection<QuareLin.Model.BELBELIOItem> GetRootSync(DisplayType displayType, int depth = 3)
        {
            var root = new QuareLin.Model.LocalDirectoryItem(IntPtr.Zero, browseLocation(), directoryOnly, displayType, false, null);
            root.Items = GetItemsSync(root, displayType, depth - 1);
            return new ObservableCollection<QuareLin.Model.BELBELIOItem> { root };
        }

        private void GetRootAsync(DisplayType displayType, Action<ObservableCollection<QuareLin.Model.BELBELIOItem>> callback, int depth)
        { 
            
        }

        public override void changeSort(SortType sortType, bool isAsc)
        {
            // The sort setting is static on LocalItem, so it affects every local item.
            QuareLin.Model.LocalItem.changeSort(sortType, isAsc);
        }

        public override BrowseLocation browseLocation()
        {
            return BrowseLocation.Local;
        }
    }
}
