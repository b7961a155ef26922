/*
 * Defines the contract for supplying a tree of items for browsing. Subclasses deliver a collection
 * either through a callback, which also receives a long, or synchronously, starting from the root
 * (default depth 3) or from a parent item (default depth 1). They also apply a sort order and
 * report where browsing happens.
 */
using System;
using System.Collections.ObjectModel;
using QuareLin.Model;

namespace QuareLin
{
    public abstract class ItemProvider
    {
        public ItemProvider(bool directoryOnly)
        {
            this.directoryOnly = directoryOnly;
        }

        public abstract void GetRoot(BELBELIOItem parent, BELBELIO.Common.DisplayType displayType, Action<ObservableCollection<BELBELIOItem>, long> callback, int depth = 3);

        public abstract void GetItems(BELBELIOItem parent, BELBELIO.Common.DisplayType displayType, Action<ObservableCollection<BELBELIOItem>, long> callback, int depth = 1);

        public abstract ObservableCollection<BELBELIOItem> GetRootSync(BELBELIO.Common.DisplayType displayType, int depth = 3);


        public abstract ObservableCollection<BELBELIOItem> GetItemsSync(BELBELIOItem parent, BELBELIO.Common.DisplayType displayType, int depth = 1);


        public abstract void changeSort(BELBELIO.Common.SortType sortType, bool isAsc);

        public abstract BELBELIO.Common.BrowseLocation browseLocation();


        /// <summary>
        /// Set once by the constructor and left for subclasses to read when they decide whether to
        /// offer only directories.
        /// </summary>
        protected bool directoryOnly = true;
    }
}
