/*
 * A custom modal message box with a caption, text and OK or OK/Cancel buttons that returns the
 * clicked button. Each overload fills in defaults and funnels into the four-argument Show. That
 * method creates the window in the static _messageBox, sets text and title, adjusts the buttons,
 * blocks in ShowDialog and returns the static _result written by Button_Click.
 */
using System.Windows.Controls;
using System.Windows;
using BELBELIO.Common;


namespace QuareLin
{
    /// <summary>
    /// Interaction logic for UpdateMessageBox.xaml
    /// </summary>
    public partial class UpdateMessageBox : BaseWindow
    {
        private static MessageBoxResult _result = MessageBoxResult.No;
        private static UpdateMessageBox _messageBox = null;

        public UpdateMessageBox()
        {
            InitializeComponent();
        }

        public static MessageBoxResult Show(string caption, string msg, BELBELIOMessageBoxType type)
        {
            // CONFIRM gives OK/Cancel and the other named types give OK only. Any other value
            // shows nothing and returns No.
            switch (type)
            {
                case BELBELIOMessageBoxType.CONFIRM :
                    return Show(caption, msg, MessageBoxButton.OKCancel, MessageBoxImage.Question);
                case BELBELIOMessageBoxType.INFO:
                    return Show(caption, msg, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                case BELBELIOMessageBoxType.ERROR:
                    return Show(caption, msg, MessageBoxButton.OK, MessageBoxImage.Hand);  
                case BELBELIOMessageBoxType.WARN:
                    return Show(caption, msg, MessageBoxButton.OK, MessageBoxImage.Exclamation); 
                default:
                    return MessageBoxResult.No;
            }
        }

        public static MessageBoxResult Show(string msg, BELBELIOMessageBoxType type)
        {
            // Uses the fixed caption "Alert", as does the single-argument overload below.
            return Show("Alert", msg, type);
        }

        public static MessageBoxResult Show(string msg)
        {
            return Show("Alert", msg, MessageBoxButton.OK, MessageBoxImage.None);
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
            // Reset first, so a box closed without a button click reports No rather than a
            // previous call's result.
            _result = MessageBoxResult.No;

            _messageBox = new UpdateMessageBox();
            _messageBox.txtMsg.Text = text;
            _messageBox.Title = caption;
            
            // Must follow window creation, since it reaches the buttons through _messageBox.
            SetVisibilityOfButtons(button);

            _messageBox.ShowDialog();

            return _result;
        }



        private static void SetVisibilityOfButtons(MessageBoxButton button)
        {
            // OK hides Cancel and focuses OK. OKCancel keeps both and focuses Cancel. Other values
            // change nothing.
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

            // The field is cleared after closing, and this check skips Close when it has already
            // been cleared.
            if (_messageBox != null)
            {
                _messageBox.Close();
                _messageBox = null;
            }
        }
    }
}
