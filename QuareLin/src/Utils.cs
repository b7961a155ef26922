/*
 * Supports a WPF file explorer with three pieces. A tree extension finds the container for a data
 * item at any depth. A bindable state object holds the tree and list item collections, the
 * selection and two string settings, and raises change notifications. Its edit commands all act on
 * the explorer view that SharedMemData reports as focused. A static hook routes error text to
 * whatever handler has been assigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.ObjectModel;


using BELBELIO.Common;
using QuareLin.Model;
using System.Security.Cryptography;
using System.Dynamic;
using Microsoft.Win32;
using System.Windows.Forms;

namespace QuareLin
{
    public static class TreeViewExtensions
    {
        /// <summary>
        /// Checks this generator's own items first, then recurses depth-first into each child's
        /// generator. Children whose containers have not been generated yet yield null and are
        /// skipped. Returns null if nothing matches.
        /// </summary>
        public static TreeViewItem ContainerFromItemRecursive(this ItemContainerGenerator root, object item)
        {
            var treeViewItem = root.ContainerFromItem(item) as TreeViewItem;
            if (treeViewItem != null)
                return treeViewItem;
            foreach (var subItem in root.Items)
            {
                treeViewItem = root.ContainerFromItem(subItem) as TreeViewItem;
                var search = treeViewItem?.ItemContainerGenerator.ContainerFromItemRecursive(item);
                if (search != null)
                    return search;
            }
            return null;
        }
    }

    public class ExplorerData : INotifyPropertyChanged
    {
        public static readonly string kLocalListDisplayType = "localListDisplayType";
        public static readonly string kRemoteListDisplayType = "remoteListDisplayType";
        /// <summary>
        /// Returns the local key only for BrowseLocation.Local, and the remote key for any other
        /// value.
        /// </summary>
        public static string listDisplayTypeKey(BrowseLocation location)
        {
            return location == BrowseLocation.Local ? kLocalListDisplayType : kRemoteListDisplayType;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<BELBELIOItem> treeItems { get; set; } = new ObservableCollection<BELBELIOItem>();
        public ObservableCollection<BELBELIOItem> treeExtItems { get; set; } = new ObservableCollection<BELBELIOItem>();
        public ObservableCollection<BELBELIOItem> listItems { get; set; } = new ObservableCollection<BELBELIOItem>();
        private ObservableCollection<BELBELIOItem> _selectedListItems;
        public ObservableCollection<BELBELIOItem> selectedListItems
        {
            get
            {
                // Assigning through the setter rather than the field means the first read also
                // raises PropertyChanged for selectedListItems.
                if (_selectedListItems == null)
                {
                    selectedListItems = new ObservableCollection<BELBELIOItem>();
                }
                return _selectedListItems;
            }
            set
            {
                _selectedListItems = value;
                OnPropertyChanged("selectedListItems");
            }
        }

        /// <summary>
        /// Stored as the enum name's string, so bindings and the setter's comparison work on text
        /// such as "List".
        /// </summary>
        private string _listDisplayType = DisplayType.List.ToString();
        public string listDisplayType
        {
            get { return _listDisplayType; }

            set
            {
                // Assigning an equal string raises no notification, which keeps bindings from
                // updating needlessly.
                if (value != _listDisplayType)
                {
                    _listDisplayType = value;
                    this.OnPropertyChanged("listDisplayType");
                }
            }
        }

        private string _browseLocation = BrowseLocation.Local.ToString();
        public string browseLocation
        {
            get { return _browseLocation; }

            set
            {
                if (value != _browseLocation)
                {
                    _browseLocation = value;
                    this.OnPropertyChanged("browseLocation");
                }
            }
        }

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local first keeps an unsubscribe between the null check
            // and the call from causing a failure.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        delegate void NoArgDelegate();

        /// <summary>
        /// These commands ignore their parameter and their owning instance, so every ExplorerData
        /// drives the same currently focused view.
        /// </summary>
        public RelayCommand DeleteCommand { get; set; } = new RelayCommand((param) =>
        {
            SharedMemData.instance.focusedExplorerView.Delete();
        });

        public RelayCommand CopyCommand { get; set; } = new RelayCommand((param) =>
        {
            SharedMemData.instance.focusedExplorerView.Copy();
        });

        public RelayCommand CutCommand { get; set; } = new RelayCommand((param) =>
        {
            SharedMemData.instance.focusedExplorerView.Cut();
        });

        public RelayCommand PasteCommand { get; set; } = new RelayCommand((param) =>
        {
            // Pastes into the focused view's list view and passes null for both remaining
            // arguments.
            SharedMemData.instance.focusedExplorerView.Paste(SharedMemData.instance.focusedExplorerView.listView, null, null);
        });
    }

    public static class ExplorerError
    {
        /// <summary>
        /// Until a handler is assigned, showErrorMessage silently drops the message.
        /// </summary>
        public static Action<String> errorHandler;
        public static void showErrorMessage(String error)
        {
            errorHandler?.Invoke(error);
        }
    }
}
