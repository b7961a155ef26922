/*
 * Opens the memo editor modally for one remote item. The caller's update callback is stored on the
 * view model before requestMemo starts loading the memo. The view model calls it with true after a
 * memo is saved or deleted.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QuareLin.Model;

namespace QuareLin
{
    /// <summary>
    /// MemoView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MemoView : Window
    {

        public MemoView()
        {
            this.InitializeComponent();
            this.DataContext = new MemoViewViewModel();

        }

        public static void OpenMemoViewView(RemoteItem item, Action<Boolean> update)
        {
            var memoView = new MemoView();
            var viewModel = (MemoViewViewModel)memoView.DataContext;
            viewModel.updateAction = update;
            viewModel.requestMemo(item);
            memoView.ShowDialog();

        }
        

    }
}
