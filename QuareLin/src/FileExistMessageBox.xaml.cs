/*
 * Asks how to handle a file that already exists and returns the choice together with whether it
 * applies to all remaining files. Show resets the static state, relabels three buttons for the
 * given action type and blocks in ShowDialog. The click and checkbox handlers write the static
 * fields, and Show packs them into a dictionary under "APPLY_ALL" and "RESULT".
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using BELBELIO.Common;

namespace QuareLin
{
    /// <summary>
    /// FileExistMessageBox.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FileExistMessageBox : BaseWindow
    {
        /// <summary>
        /// Reset to "O" by each Show, so closing the window without a button returns the first
        /// button's code.
        /// </summary>
        private static string _result = "O";
        private static bool applyAll = false;
        private static FileExistMessageBox _messageBox;
        public FileExistMessageBox()
        {
            InitializeComponent();
        }

        public static Dictionary<string, object> Show(string caption, string text, FileMessageBoxActionType type)
        {
            applyAll = false;
            _result = "O";
            _messageBox = new FileExistMessageBox();
            _messageBox.txtMsg.Text = text;
            _messageBox.MessageTitle.Text = caption;
            // A null or empty caption squeezes the title block down to 2 units high.
            if(caption == null || caption.Length == 0)
            {
                _messageBox.MessageTitle.Height = 2;
            }
            if(type == FileMessageBoxActionType.UPLOAD)
            {
                _messageBox.btnOverwrite.Content = "덮어쓰기";
                _messageBox.btnNewVersion.Content = "버젼만들기";
                _messageBox.btnCancel.Content = "올리기 취소";
            }
            else if(type == FileMessageBoxActionType.UPLOAD_CONTINUE)
            {
                // For the continue types the first button means resume and the second means
                // overwrite, so "O" and "N" change meaning with the type.
                _messageBox.btnOverwrite.Content = "이어올리기";
                _messageBox.btnNewVersion.Content = "덮어쓰기";
                _messageBox.btnCancel.Content = "올리기 취소";
            }
            else if (type == FileMessageBoxActionType.DOWNLOAD)
            {
                _messageBox.btnOverwrite.Content = "덮어쓰기";
                _messageBox.btnNewVersion.Content = "버젼만들기";
                _messageBox.btnCancel.Content = "내리기 취소";
            }
            else if (type == FileMessageBoxActionType.DOWNLOAD_CONTINUE)
            {
                _messageBox.btnOverwrite.Content = "이어내리기";
                _messageBox.btnNewVersion.Content = "덮어쓰기";
                _messageBox.btnCancel.Content = "내리기 취소";
            }
            else
            {
                // Any other type gives a yes/no box: the second button is hidden, "O" means yes
                // and "C" means no.
                _messageBox.btnOverwrite.Content = "예";
                _messageBox.btnNewVersion.Visibility = Visibility.Hidden;
                _messageBox.btnCancel.Content = "아니오";
            }
            _messageBox.ShowDialog();

            return new Dictionary<string,object>() { { "APPLY_ALL", applyAll }, { "RESULT", _result } };
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Codes are "O" for the first button, "N" for the second and "C" for cancel; any other
            // sender keeps the current code.
            if (sender == btnOverwrite)
            {
                _result = "O";
            }
            else if (sender == btnNewVersion)
            {
                _result = "N";
            }
            else if (sender == btnCancel)
            {
                _result = "C";
            }
            _messageBox.Close();
            _messageBox = null;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            applyAll = (sender as CheckBox).IsChecked.Value;
        }
    }
}
