/*
 * Provides the abstract base for browsable items shown in WPF views. Display data such as name,
 * path, size, dates and icons is read through properties that call abstract getters on every
 * access, so subclasses decide where each value comes from. Each item keeps a parent, a root found
 * once in SetParent, and a child Items collection. Expansion and selection raise PropertyChanged,
 * and expansion is pushed up to every ancestor. Path lookups go through the directory dictionary a
 * subclass returns, and the Compare methods give a folders-first order for sorting.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using BELBELIO.Common;
using System.Collections.Generic;

namespace QuareLin.Model
{
    public abstract class BELBELIOItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Leaves browseLocation at its default and _root null; SetParent then treats such a parent
        /// as the root itself.
        /// </summary>
        public BELBELIOItem()
        { }
        public abstract Boolean isDirectory();
        protected BELBELIOItem _parent;
        protected BELBELIOItem _root;
        public BELBELIOExplorerView getExplorerView()
        {
            // The indexer throws KeyNotFoundException if no view was registered for this item's
            // browseLocation.
            return explorerViewDictionary[browseLocation];
        }
        public ObservableCollection<BELBELIOItem> Items { get; set; } = new ObservableCollection<BELBELIOItem>();
        private bool _isExpanded;
        private bool _isSelected;

        public BELBELIOItem(BrowseLocation browseLocation, DisplayType displayType = DisplayType.List, BELBELIOItem parent = null)
        {
            this.displayType = displayType;
            this.browseLocation = browseLocation;
            this.Items = new ObservableCollection<BELBELIOItem>();
            this.SetParent(parent);
        }

        public BrowseLocation browseLocation;

        /// <summary>
        /// Root is copied from the parent instead of walking the chain: with A having no parent, B
        /// under A and C under B, A._root is A, B._root is A and C._root is B._root, which is A.
        /// Calling SetParent again does not update roots already copied into existing children.
        /// </summary>
        public void SetParent(BELBELIOItem parent)
        {
            if (parent != null)
            {
                this._parent = parent;
                this._root = parent._root == null ? parent : parent._root;
            }
            else
            {
                this._root = this;
            }
        }

        #region Definition Of Property

        /// <summary>
        /// Writing goes to setDisplayName, which in LocalItem renames the item on disk, so a
        /// binding that writes Name performs a rename.
        /// </summary>
        public string Name
        {
            get { return getDisplayName(); }
            set { setDisplayName(value); }
        }

        public string Path => getPath();

        public BELBELIOItem Parent => _parent;

        public string TypeName => getTypeName();

        public Boolean CanModify => canModify();

        public string FileSize => getFileSize();

        public long FileLength => getFileLength();

        public bool IsLock => isLock();

        public string ModifyDate => getModifyDate();

        public string CreatedDate => getCreatedDate();

        public DisplayType displayType { get; set; }
        public string listDisplayType { get { return displayType.ToString(); } }

        public bool hasMemo => getHasMemo();

        #endregion Definition Of Property

        #region Binding Method Of Property

        public ImageSource Icon => getIcon();


        /// <summary>
        /// LocalItem's getSelectedIcon always returns null, so its items show the normal icon when
        /// selected.
        /// </summary>
        public ImageSource SelectedIcon => getSelectedIcon() ?? getIcon();

        public float Opacity => getOpacity();


        #endregion Binding Method Of Property

        #region 변경사항 반영 구현
        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsExpanded
        {
            get { return this._isExpanded; }
            set
            {
                if (value != this._isExpanded)
                {
                    this._isExpanded = value;
                    this.OnPropertyChanged("IsExpanded");
                }

                // Runs even when the value did not change, so setting true on a deep item expands
                // every ancestor up to the root; setting false never collapses ancestors.
                if (this._isExpanded && this._parent != null)
                    this._parent.IsExpanded = true;
            }
        }

        public bool IsSelected
        {
            get { return this._isSelected; }
            set
            {
                if (value != this._isSelected)
                {
                    this._isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        protected void OnPropertyChanged(string name)
        {
            // Copying the handler to a local first means a subscriber removed between the null
            // check and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        #region 캐쉬 사용용 코드

        public static Dictionary<BrowseLocation, BELBELIOExplorerView> explorerViewDictionary = new Dictionary<BrowseLocation, BELBELIOExplorerView>();

        public abstract ImageSource getIcon();
        public abstract ImageSource getSelectedIcon();
        public abstract String getDisplayName();

        public abstract void setDisplayName(String newName);

        public abstract String getPath();

        protected abstract float getOpacity();

        protected abstract String getTypeName();

        protected abstract String getFileSize();

        protected abstract long getFileLength();

        public abstract bool canModify();

        protected abstract String getModifyDate();

        protected abstract String getCreatedDate();

        protected abstract bool getHasMemo();

        protected abstract bool isLock();

        public abstract Dictionary<string, List<BELBELIOItem>> getDirectoryDict();

        public abstract void createSubItem(string path);

        public abstract void deleteSubItem(string path);

        public abstract void changeSubItem(string path);

        public abstract void renameSubItem(string oldPath, string newPath);

        /// <summary>
        /// A null path gives a new empty list, an unknown path gives null, and a known path gives
        /// the list stored in the dictionary itself, so changes to it change the cache.
        /// </summary>
        public List<BELBELIOItem> findPathItem(string path)
        {
            if(path == null)
            {
                return new List<BELBELIOItem>();
            }
            if (getDirectoryDict().ContainsKey(path))
            {
                return getDirectoryDict()[path];
            }
            else
            {
                return null;
            }
        }

        public int CompareName(BELBELIOItem item, bool isAsc = true)
        {
            int sortValue = isAsc ? 1 : -1;
            return sortValue * this.Name.CompareTo(item.Name);
        }

        public int CompareDate(BELBELIOItem item, bool isAsc = true)
        {
            int sortValue = isAsc ? 1 : -1;
            // Compares the formatted date strings with culture-sensitive string comparison, not
            // DateTime values, so the order follows the text getModifyDate produced.
            return sortValue * this.ModifyDate.CompareTo(item.ModifyDate);
        }

        public int CompareType(BELBELIOItem item, bool isAsc = true)
        {
            int sortValue = isAsc ? 1 : -1;
            int typeOrder = this.TypeName.CompareTo(item.TypeName);
            // Equal type names fall back to name order, and both branches are reversed together by
            // sortValue.
            if (typeOrder == 0)
            {
                return sortValue * Name.CompareTo(item.Name);
            }
            else
            {
                return typeOrder * sortValue;
            }
        }

        public int CompareSize(BELBELIOItem item, bool isAsc = true)
        {
            int sortValue = isAsc ? 1 : -1;
            // In LocalItem, directories and missing files report 0 bytes, so they tie with each
            // other.
            return sortValue * getFileLength().CompareTo(item.getFileLength());
        }

        public int CompareTo(BELBELIOItem item, SortType type = SortType.NAME, bool isAsc = true)
        {
            // bool.CompareTo orders false before true, so a folder against a file gives 1 and the
            // method returns -1. Folders therefore come before files whatever isAsc is, and only
            // items of the same kind reach the chosen sort.
            int directoryOrder = isDirectory().CompareTo(item.isDirectory());
            if (directoryOrder == 0)
            {
                switch (type)
                {
                    case SortType.NAME:
                        return this.CompareName(item, isAsc);
                    case SortType.DATE:
                        return this.CompareDate(item, isAsc);
                    case SortType.TYPE:
                        return this.CompareType(item, isAsc);
                    case SortType.SIZE:
                        return this.CompareSize(item, isAsc);
                }
            }
            // Also reached when type matches no case; directoryOrder is 0 there, so the result is
            // 0.
            return -1 * directoryOrder;
        }

        #endregion
    }
}
