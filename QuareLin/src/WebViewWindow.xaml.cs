/*
 * Creates a WebViewWindowViewModel as the window's DataContext; changeUrl writes a new address
 * into its Url property and requires the DataContext to still be that type.
 */
using System.Windows;
using System.Windows.Controls;
using BELBELIO.Common;

namespace QuareLin
{
    /// <summary>
    /// WebViewWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class WebViewWindow : BaseWindow
    {
        public WebViewWindow()
        {
            InitializeComponent();
            this.DataContext = new WebViewWindowViewModel();
        }

        public void changeUrl(string url)
        {
            (this.DataContext as WebViewWindowViewModel).Url = url;
        }
    }
}
