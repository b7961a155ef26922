/*
 * Shows a modal exit-confirmation dialog with a fixed window title and returns the button that
 * closed it. Show creates a new window in the static _messageBox, adjusts the buttons, and blocks
 * in ShowDialog. It then returns the static _result that Button_Click wrote before closing the
 * window. Both fields are static, so every call shares the same result slot and window reference.
 */
using System.Windows.Controls;
using System.Windows;


namespace QuareLin
{
    /// <summary>
    /// Interaction logic for ConfiremExitMessageBox.xaml
    /// </summary>
    public partial class ConfiremExitMessageBox : BaseWindow
    {
        private static ConfiremExitMessageBox _messageBox = null;
        private static MessageBoxResult _result = MessageBoxResult.No;

        public ConfiremExitMessageBox()
        {
            InitializeComponent();
        }

        public static MessageBoxResult Show(MessageBoxButton button)
        {
            return Show(button, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(MessageBoxButton button, MessageBoxImage image)
        {
            // Reset first, so a dialog closed without a button click, for example by the window's
            // close box, reports No instead of an earlier call's result.
            _result = MessageBoxResult.No;

            _messageBox = new ConfiremExitMessageBox();
            _messageBox.Title = "웹하드 접속기 종료";
            
            // Runs only after the window is created, because it reaches the buttons through
            // _messageBox.
            SetVisibilityOfButtons(button);

            _messageBox.ShowDialog();

            return _result;
        }



        private static void SetVisibilityOfButtons(MessageBoxButton button)
        {
            // Only OK and OKCancel change anything. For any other value, both buttons stay as laid
            // out in XAML.
            switch (button)
            {
                case MessageBoxButton.OK:
                    _messageBox.btnCancel.Visibility = Visibility.Collapsed;
                     _messageBox.btnOk.Focus();
                    break;

                case MessageBoxButton.OKCancel:
                    _messageBox.btnCancel.Focus();
                    break;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender == btnOk)
            {
                _result = MessageBoxResult.OK;
            }
            else if (sender == btnCancel)
            {
                _result = MessageBoxResult.Cancel;
            }
            else
            {
                _result = MessageBoxResult.None;
            }

            // Closing makes ShowDialog in Show return, and Show then reads the _result set just
            // above.
            _messageBox.Close();
            _messageBox = null;

        }
    }
}
