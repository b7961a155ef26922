using System;
using BELBELIO.Common;

namespace QuareLin
{
    /// <summary>
    /// Adds or edits a saved login ID (AddUserIdViewViewModel).
    /// </summary>
    public partial class AddUserIdView : BaseWindow
    {
        public AddUserIdView()
        {
            InitializeComponent();
            DataContext = new AddUserIdViewViewModel();
        }

        public static void openAddUserId(Action<LoginInfo> saveCallback)
        {
            // Uses the same dialog as editing, started with no LoginInfo.
            openEditUserId(null, saveCallback);
        }

        public static void openEditUserId(LoginInfo loginInfo, Action<LoginInfo> saveCallback)
        {
            var view = new AddUserIdView();
            var viewModel = (AddUserIdViewViewModel)view.DataContext;
            viewModel.setUserIdInfo(loginInfo);
            viewModel.saveCallback = saveCallback;
            // Modal. The view model gets its info and saveCallback before the dialog opens, and
            // this returns only after it closes.
            view.ShowDialog();
        }
    }
}
