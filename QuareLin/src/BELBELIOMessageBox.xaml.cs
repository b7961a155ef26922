/*
 * Shows a modal message window and reports which button closed it. Every public Show overload ends
 * in the four-argument Show, which builds a new window, sets its text and title, adjusts the
 * buttons and then blocks in ShowDialog. Button_Click stores its result in the static _result
 * field and closes the window, and Show returns that field once ShowDialog comes back, so the two
 * methods pass the result only through the static fields.
 */
using System.Windows;
using BELBELIO.Common;

namespace QuareLin
{
    /// <summary>
    /// BELBELIOMessageBox.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class BELBELIOMessageBox : BaseWindow
    {
        /// <summary>
        /// Show sets this to Cancel before each dialog, so a window closed without either button,
        /// such as through its title bar, reports Cancel.
        /// </summary>
        private static MessageBoxResult _result = MessageBoxResult.No;
        private static BELBELIOMessageBox _messageBox;

        public BELBELIOMessageBox()
        {
            InitializeComponent();
        }

        public static MessageBoxResult Show(string caption, string msg, BELBELIOMessageBoxType type)
        {
            // Each app-specific type picks a button set and an icon; a type with no case shows no
            // window and returns No.
            switch (type)
            {
                case BELBELIOMessageBoxType.OK:
                    return Show(caption, msg, MessageBoxButton.OK, MessageBoxImage.None);
                case BELBELIOMessageBoxType.YOU_NEED_TO_SAVE_OR_CANCEL:
                    return Show(caption, msg, MessageBoxButton.OKCancel, MessageBoxImage.Question);
                case BELBELIOMessageBoxType.NOTICE:
                    return Show(caption, msg, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                case BELBELIOMessageBoxType.RED_ALERT:
                    return Show(caption, msg, MessageBoxButton.OK, MessageBoxImage.Hand);
                case BELBELIOMessageBoxType.ALERT:
                    return Show(caption, msg, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                default:
                    return MessageBoxResult.No;
            }
        }

        public static MessageBoxResult Show(string msg, BELBELIOMessageBoxType type)
        {
            return Show("Alert", msg, type);
        }

        public static MessageBoxResult Show(string msg)
        {
            return Show("Alert", msg, System.Windows.MessageBoxButton.OK, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string caption, string text)
        {
            return Show(caption, text, MessageBoxButton.OK, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string caption, string text, MessageBoxButton button)
        {
            return Show(caption, text, button, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string caption, string text, MessageBoxButton button, MessageBoxImage image)
        {
            _result = MessageBoxResult.Cancel;
            _messageBox = new BELBELIOMessageBox();
            _messageBox.txtMsg.Text = text;
            _messageBox.Title = caption;
            // Must come after the window is created, since it works on the static _messageBox
            // rather than on a parameter.
            SetVisibilityOfButtons(button);
            // Blocks until the window closes, so the value returned next is the one Button_Click
            // stored.
            _messageBox.ShowDialog();
            return _result;
        }

        private static void SetVisibilityOfButtons(MessageBoxButton button)
        {
            // OK alone hides Cancel and focuses OK; OKCancel keeps both buttons and focuses
            // Cancel; any other button set leaves the buttons as the window builds them.
            switch (button)
            {
                case MessageBoxButton.OK:
                    //default is show!
                    _messageBox.btnCancel.Visibility = Visibility.Collapsed;
                    _messageBox.btnOk.Focus();
                    break;
                case MessageBoxButton.OKCancel:
                    //show all, but must be cancel-focused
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
                // A click from any other control reports None.
                _result = MessageBoxResult.None;
            }
            if (_messageBox != null)
            {
                _messageBox.Close();
                _messageBox = null;
            }
        }
    }
}
