/*
 * Opens the file or folder information window modally. OpenFileInfoView takes the view model from
 * DataContext and calls requestTags before ShowDialog, so the item's fields are filled and the tag
 * fetch is started before the dialog blocks.
 */
using System.Windows;
using System.Windows.Controls;
using QuareLin.Model;

namespace QuareLin
{
    /// <summary>
    /// FileInfoView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FileInfoView : BaseWindow
    {

        public FileInfoView()
        {
            this.InitializeComponent();
            this.DataContext = new FileInfoViewViewModel();
        }

        public static void OpenFileInfoView(RemoteItem item)
        {
            var fileInfoView = new FileInfoView();
            var viewModel = (FileInfoViewViewModel)fileInfoView.DataContext;
            viewModel.requestTags(item);
            fileInfoView.ShowDialog();
        }
    }
}
