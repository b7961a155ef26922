using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BELBELIO.Common;
using QuareLin.Model;

namespace QuareLin
{
    /// <summary>
    /// SendView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SendView : BaseWindow
    {
        public SendView()
        {
            InitializeComponent();


            DataContext = new SendViewViewModel();
        }

        /// <summary>
        /// Wraps the single item so both overloads share one path.
        /// </summary>
        public static void OpenSendView(Window parent, BELBELIOItem item)
        {
            List<BELBELIOItem> items = new List<BELBELIOItem>();
            items.Add(item);
            OpenSendView(parent, items);
        }

        /// <summary>
        /// The window is shown before its owner is set and its items are loaded. The parent must be
        /// a MainExplorerWindow, since its explorer view supplies the root item.
        /// </summary>
        public static void OpenSendView(Window parent, List<BELBELIOItem> items)
        {
            SendView sendView = new SendView();
            sendView.Show();
            sendView.Owner = parent;
            RemoteItem myRootItem = (parent as MainExplorerWindow).remoteExplorerView.findMyRoot();
            (sendView.DataContext as SendViewViewModel).LoadRootitems(myRootItem, items);
        }

        // The tree's events go to the view model's commands.
        void FolderTree_Expanded(object sender, RoutedEventArgs e)
        {
            // Only a folder whose children are not loaded yet: the tree also raises Expanded when
            // a load opens the node itself.
            if ((e.OriginalSource as TreeViewItem)?.DataContext is Model.RemoteItem folder && folder.HasDummyChild)
                ((SendViewViewModel)DataContext).ExpandingCommand.Execute(folder);
        }

        // NewValue is null when the selected folder leaves the tree (its parent is reloaded).
        void FolderTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue != null)
                ((SendViewViewModel)DataContext).SelectedFolderChangedCommand.Execute(e.NewValue);
        }
    }
}
