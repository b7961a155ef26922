/*
 * Offers a choice between changing the password now and postponing the change. The change-now
 * button opens the web portal's SSO gateway in the browser with a POST that carries a profile
 * password path and the current session id, then closes the window. The postpone button sends a
 * delay request and closes the window only if the server reports success.
 */
using System.Windows.Controls;
using System.Collections.Generic;
using BELBELIO.Net;
using BELBELIO.Common;

namespace QuareLin
{
    /// <summary>
    /// PasswordChangeInformationView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PasswordChangeInformationView : BaseWindow
    {
        public PasswordChangeInformationView()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender == btnChangeNow)
            {
                string url = string.Format("{0}/{1}", "https://portal.example", "ssoGateway");
                Dictionary<string, object> paramData = new Dictionary<string, object>();
                paramData.Add("redirectUrl", "/mypage/profile/password");
                // Sends the client's current session id along with the redirect path.
                paramData.Add("ssoSessionId", BELBELIO.Net.HttpClient.sessionId());
                Utils.OpenWebBrowser(url, null, paramData, HTTP_Method.POST);

                this.Close();
            }
            else if (sender == btnAfterAWeek)
            {
                // On a non-success response or a failed request, the message is shown in a
                // BELBELIOMessageBox with an empty caption and the window stays open.
                new UserPasswordChangeDelayRequest().request(response => {
                    if(response.isSuccess())
                    {
                        this.Close();
                    }
                    else
                    {
                        BELBELIOMessageBox.Show("", response.message, System.Windows.MessageBoxButton.OK);
                    }
                },
                failure => {
                    BELBELIOMessageBox.Show("", failure, System.Windows.MessageBoxButton.OK);
                });
            }
        }

        private void openWebBrowser(string url)
        {
            WebViewWindow window = new WebViewWindow();
            window.changeUrl(url);
            window.Show();
        }
    }
}
