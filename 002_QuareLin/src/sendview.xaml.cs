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
    }
}
