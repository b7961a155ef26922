using System.Windows;
using System.Windows.Controls;
using QuareLin;
using BELBELIO.Common;

namespace QuareLin
{
    /// <summary>
    /// TestExplorer.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class TestExplorer : BaseWindow
    {
        public TestExplorer()
        {
            InitializeComponent();
            remoteExplorerView.init(BELBELIO.Common.BrowseLocation.Remote, "");
            localExplorerView.init(BELBELIO.Common.BrowseLocation.Local, "");
            // The owner window is set once the window has its Win32 handle (SourceInitialized),
            // not in the constructor.
            SourceInitialized += (sender, e) =>
            {
                remoteExplorerView.setOwnerWindow(this);
                localExplorerView.setOwnerWindow(this);
            };
        }
    }
}
