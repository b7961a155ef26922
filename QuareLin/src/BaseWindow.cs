using System.Windows;
using System.Windows.Controls;

using BELBELIO.Common;
using BELBELIO.Net;

namespace QuareLin
{
    /// <summary>
    /// Base window that closes itself when the HTTP layer signals the session ended.
    /// </summary>
    public class BaseWindow : Window
    {
        protected bool _forceClose = false;

        public BaseWindow()
        {
            // The static event would keep the window reachable, so a closed window leaves it
            // here; the finalizer could not run while the subscription stands.
            HttpClient.sessionHandler += SessionCompleted;
            Closed += (sender, e) => HttpClient.sessionHandler -= SessionCompleted;
        }

        ~BaseWindow()
        {
            HttpClient.sessionHandler -= SessionCompleted;
        }

        public void SessionCompleted(object sender, HttpClient.SessionEventArgs args)
        {
            // Flag is set before Close so Closing handlers can tell a forced close from a user
            // one.
            _forceClose = true;
            Close();
        }

        /// <summary>
        /// Login windows return at once. Otherwise, once only, the local state is cleared, login
        /// is shown and logout is requested; the session is cleared only after the request has
        /// taken it.
        /// </summary>
        public void SessionInitialized(string newLoginId = null)
        {
            if (this is LoginWindow)
                return;

            // 기존 세션을 종료 후 로그인화면을 띄운다.
            if (WindowUtils.IsWindowOpen<LoginWindow>("") == false)
            {
                SharedMemData.instance.unlockedFolders.Clear();
                SharedObject.instance.CurrentUser = null;

                LoginWindow.OpenLoginView(true, newLoginId);

                // SessionCompleted runs on success and failure alike, so windows close whatever
                // the logout result. The DELETE takes its Authorization header from the session
                // when it starts, so the session is cleared only after this call.
                UserAuthRequest.requestLogout(
                    (response) => { response.isSuccess(); SessionCompleted(null, null); },
                    (failure) => { SessionCompleted(null, null); });
                SharedObject.instance.CurrentSession = null;
            }
        }
    }
}
