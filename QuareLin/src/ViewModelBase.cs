/*
 * Base view model that shows OK message boxes on the application's dispatcher, choosing the
 * caption and text from an error code or taking them from the caller.
 */
using System.Windows;

using BELBELIO.Common;
using BELBELIO.Net;

using QuareLin;

namespace QuareLin
{
    public class ViewModelBase : NotifyBase
    {
        // errorHandling
        protected void showAlert(int errorCode)
        {

            string msg = "";
            BELBELIOMessageBoxType type = BELBELIOMessageBoxType.OK;
            string caption = "Info";

            // Only 32009 has a text of its own; any other code shows an empty message with the
            // caption Info.
            if (errorCode == 32009)
            {
                msg = "아이디, 비밀번호를 확인해주세요.";
                caption = "Alert";
            }

            // The call goes through InvokeIfRequired, so a call from a worker thread is queued to
            // the UI thread and returns before the box is shown.
            Application.Current.Dispatcher.InvokeIfRequired(() =>
            {
                BELBELIOMessageBox.Show(caption, msg, type);
            });
        }

        protected void showAlert(int errorCode, string message)
        {
            BELBELIOMessageBoxType type = BELBELIOMessageBoxType.OK;
            string caption = "Info";

            // Listed codes replace the caller's message and set the caption to Alert; any other
            // code keeps the given message under Info.
            switch (errorCode)
            {
                case 32019:
                case 38004:
                    message = "웹하드 아이디를 확인할 수 없습니다.\n다시 입력해주세요.";
                    caption = "Alert";
                    break;
                case 32014:
                    message = "해당 아이디는 로그인이 불가합니다.\n자세한 내용은 웹하드 고객센터(1500-0000)로 문의해 주세요.";
                    caption = "Alert";
                    break;
                case 32015:
                    message = "해당 아이디는 로그인이 불가합니다.\n웹하드 고객센터(1500-0000)로 문의해 주세요.";
                    caption = "Alert";
                    break;
                case 32016:
                    message = "무료 이용기간이 만료되었습니다.\n웹하드 홈페이지에서 유료로 전환하신 후 이용할 수 있습니다.";
                    caption = "Alert";
                    break;
                case 32017:
                    message = "비밀번호를 10회 이상 잘못 입력하여 \n로그인이 차단되었습니다.\n비밀번호를 재설정해주세요.";
                    caption = "Alert";
                    break;
                case 32018:
                    message = "해당 접속기로 로그인할 수 없는 상품의 아이디입니다.\n다른 웹하드 접속기를 이용하세요.";
                    caption = "Alert";
                    break;
                case 32020:
                case 320202:
                    message = "아이디, 비밀번호를 확인해주세요.";
                    caption = "Alert";
                    break;
                default:
                    break;
            }

            Application.Current.Dispatcher.InvokeIfRequired(() =>
            {
                BELBELIOMessageBox.Show(caption, message, type);
            });
        }

        protected void showAlert(string caption, string message)
        {
            // A null caption becomes empty; the message is passed on as given.
            if (caption == null)
            {
                caption = "";
            }

            BELBELIOMessageBoxType type = BELBELIOMessageBoxType.OK;

            Application.Current.Dispatcher.InvokeIfRequired(() =>
            {
                BELBELIOMessageBox.Show(caption, message, type);
            });
        }

        protected void showAlert(string message)
        {
            // Passes a null caption, so the box is shown with an empty caption.
            showAlert(null, message);
        }
    }
}
