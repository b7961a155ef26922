/*
 * Opens the password prompt in one of three ways: plainly, as a check of the signed-in user's
 * password, or as a folder password check. The two check methods hand a callback to the view
 * model, which calls it with the window and the outcome. isOpend stops the user-password prompt
 * from being opened a second time, and nothing in this class sets it back to false.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace QuareLin
{
    /// <summary>
    /// PasswordView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PasswordView : Window
    {

        public static bool isOpend = false;

        public PasswordView()
        {
            this.InitializeComponent();
            this.DataContext = new PasswordViewViewModel();
        }

        public static void OpenPasswordViewView()
        {
            var passwordView = new PasswordView();
            passwordView.ShowDialog();
        }
        
        public static void CheckDormeNoUserPassword(Action<Window, Boolean> action)
        {
            if (!isOpend)
            {
                isOpend = true;

                var passwordView = new PasswordView();
                var viewModel = (PasswordViewViewModel)passwordView.DataContext;
                viewModel.checkForDormeNoPasswordHandler = action;
                passwordView.ShowDialog();
            }
        }


        /// <summary>
        /// Unlike the user check, this has no open guard, so every call shows a new prompt.
        /// </summary>
        public static void CheckFolderPassword(Action<Window, Boolean> action, Int64 folderId)
        {
            var passwordView = new PasswordView();
            var viewModel = (PasswordViewViewModel)passwordView.DataContext;

            viewModel.checkForFolderPasswordHandler = action;
            viewModel.folderId = folderId;

            passwordView.ShowDialog();
        }
    }
}
