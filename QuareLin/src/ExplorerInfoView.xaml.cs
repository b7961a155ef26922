/*
 * Opens the about window modally. The constructor attaches a new ExplorerInfoViewViewModel as
 * DataContext, so the XAML bindings read that view model's text and close command.
 */
using System.Windows;
using System.Windows.Controls;
using BELBELIO.Common;
using BELBELIO.Net;

namespace QuareLin
{
    /// <summary>
    /// ExplorerInfoView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ExplorerInfoView : BaseWindow
    {
        
        public ExplorerInfoView()
        {
            this.InitializeComponent();
            this.DataContext = new ExplorerInfoViewViewModel();
        }
        
        
        public static void OpenInfoView()
        {
            var aboutView = new ExplorerInfoView();
            aboutView.ShowDialog();
        }
    }
}
