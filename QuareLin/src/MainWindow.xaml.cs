/*
 * A test window whose buttons exercise login and logout, an authentication check, user id and
 * folder item requests, a forced session failure and web image loading, and open explorer windows;
 * each network request reports its result or failure message in a message box. It also minimizes
 * to the system tray: minimizing hides the window, the visibility change makes the tray icon
 * visible, and clicking the icon shows the window again in the state it had before minimizing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Forms;

using BELBELIO.Net;
using BELBELIO.Common;
using System.ComponentModel;
using MessageBox = System.Windows.MessageBox;

namespace QuareLin
{
    /// <summary>
    /// View.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : BaseWindow
    {
        NotifyIcon m_notifyIcon;
        /// <summary>
        /// Last non-minimized state, restored on a tray click; until the window changes state it
        /// holds the enum's default, Normal.
        /// </summary>
        WindowState m_storedWindowState;
        public MainWindow()
        {
            InitializeComponent();

            ImageSourceSetterExtensions.loadWebImage(imageWebImageLoad, "https://www.google.co.kr/images/branding/googlelogo/1x/googlelogo_color_272x92dp.png");


            System.Windows.Media.ImageBrush brush = new System.Windows.Media.ImageBrush();
            ImageSourceSetterExtensions.loadWebImage(brush, "https://t1.daumcdn.net/daumtop_chanel/op/20170315064553027.png");
            this.buttonWebImageLoad.Background = brush;

            Logging.LogFormat = " ${time} ${logLevel}  ${logMessage}";
            


            // A NotifyIcon starts with Visible false; it appears only through ShowTrayIcon once
            // the window becomes hidden.
            m_notifyIcon = new NotifyIcon();
            m_notifyIcon.BalloonTipText = "The app has been minimised. Click the tray icon to show.";
            m_notifyIcon.BalloonTipTitle = "The App";
            m_notifyIcon.Text = "The App";
            m_notifyIcon.Click +=new EventHandler(m_notifyIcon_Click);
        }

        private void testExplorer_Click(object sender, RoutedEventArgs e)
        {
            TestExplorer testwindow = new TestExplorer();
            testwindow.Show();
        }

        private void Mainexplorer_Click(object sender, RoutedEventArgs e)
        {
            MainExplorerWindow mainWin = new MainExplorerWindow();
            mainWin.Show();
        }

        private void buttonLogin_Click(object sender, RoutedEventArgs e)
        {


            // The button caption doubles as the login state: the login caption opens the login
            // window, and any other caption logs out.
            if (buttonLogin.Content as string == "로그인")
            {
                LoginWindow.OpenLoginView(false, null);

            }
            else
            {
                // The DELETE takes its Authorization header from the session when it starts, so
                // the local session is cleared right after the call, and is gone even when the
                // logout request fails.
                SharedMemData.instance.unlockedFolders.Clear();
                SharedObject.instance.CurrentUser = null;

                UserAuthRequest.requestLogout((response) => {
                    if (response.isSuccess())
                    {
                        MessageBox.Show(String.Format("로그아웃 성공\n{0}", response.message));
                        // The caption returns to login only on a successful response; a failed
                        // response leaves it unchanged while the local session is already cleared.
                        buttonLogin.Content = "로그인";
                    }
                    else
                    {
                        MessageBox.Show(response.message);
                    }
                }, (failedMsg) => {
                    MessageBox.Show(failedMsg);
                });
                SharedObject.instance.CurrentSession = null;
            }
        }

        private void buttonAuthCheck_Click(object sender, RoutedEventArgs e)
        {
            UserRequest request = new UserRequest();
            request.request((response) => {

                if (response.isSuccess())
                {
                    MessageBox.Show(string.Format("인증되어 있음\n{0}", response.message));
                }
                else
                {
                    MessageBox.Show(response.message);
                }
            }, (msg) => {
                MessageBox.Show(msg);
            });
        }

        private void buttonUserIds_Click(object sender, RoutedEventArgs e)
        {

            UserIdsRequest request = new UserIdsRequest();
            request.request((response) => {
                    if (!response.isSuccess())
                    {
                        MessageBox.Show(response.message);
                        return;
                    }
                    User user = response.user;
                    // Expects a successful response to carry a user with a users list; the message
                    // shows the user's name and how many entries that list has.
                    MessageBox.Show(user.name + "외 " + user.users.Count.ToString() + "명");
                }, (msg) => {
                    MessageBox.Show(msg);
                });
            

        }

        private void buttonItemsTest_Click(object sender, RoutedEventArgs e)
        {

            if (true)
            {
                ItemsRequest request = new ItemsRequest();
                request.folderType = FolderType.Normal;
                // Asks for the items of folder id 0 with the Normal folder type.
                request.folderId = 0;
                request.request((BELBELIO.Net.ItemsResponse response) =>
                {
                    MessageBox.Show(response.message);
                }, (string msg) =>
                {
                    MessageBox.Show(msg);
                });
            }
            
        }

        private void buttonSessionFailTest_Click(object sender, RoutedEventArgs e)
        {
            BELBELIO.Net.HttpClient.forceSessionFail();
        }

        private void buttonWebImageLoad_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Media.ImageBrush brush = new System.Windows.Media.ImageBrush();
            ImageSourceSetterExtensions.loadWebImage(brush, "https://www.google.co.kr/images/branding/googlelogo/1x/googlelogo_color_272x92dp.png");
            // Replaces the background set in the constructor with a brush that loads a different
            // image.
            this.buttonWebImageLoad.Background = brush;
        }

        private void buttonDownloadTest_Click(object sender, RoutedEventArgs e)
        {

        }

        void OnClose(object sender, CancelEventArgs args)
        {
            // Disposing removes the icon from the tray; the null field makes the later state and
            // visibility handlers skip it.
            m_notifyIcon.Dispose();
            m_notifyIcon = null;
        }

        void OnStateChanged(object sender, EventArgs args)
        {
            // Minimizing hides the window, which turns on the tray icon through the visibility
            // change, and the balloon tip asks for 2000 ms; any other state is stored so a tray
            // click restores Normal or Maximized rather than Minimized.
            if (WindowState == WindowState.Minimized)
            {
                Hide();

                if (m_notifyIcon != null)
                    m_notifyIcon.ShowBalloonTip(2000);
            }
            else
                m_storedWindowState = WindowState;
        }
        void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            CheckTrayIcon();
        }
        void m_notifyIcon_Click(object sender, EventArgs e)
        {
            Show();
            WindowState = m_storedWindowState;
        }

        void CheckTrayIcon()
        {
            // The tray icon is visible exactly when the window is not.
            ShowTrayIcon(!IsVisible);
        }

        void ShowTrayIcon(bool show)
        {
            if (m_notifyIcon != null)
                m_notifyIcon.Visible = show;
        }
    }
}
