using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Markup.Primitives;
using BELBELIO.Common;
using BELBELIO.Net;

using System.Threading;
using System.Globalization;
using Newtonsoft.Json;
using AutoUpdaterDotNET;
using QuareLin;

namespace QuareLin
{
    /// <summary>
    /// Interaction logic for LoginWindow.xaml
    /// </summary>
    public partial class LoginWindow : BaseWindow
    {
        public LoginWindow()
        {
            InitializeComponent();
            LoginWindowViewModel viewModel = new LoginWindowViewModel();
            DataContext = viewModel;

            // Get Device Id
            Logging.logMessage("System Id : " + Utils.GetSystemId());

            if(SharedObject.instance.GetBool("SETTING_USE_AUTO_LOGIN", false))
            {
                // Hidden so that auto-login runs without showing the form. This path skips the
                // update check and leaves needCheckUpdate set to true.
                Visibility = Visibility.Hidden;
                
                viewModel.AutoLogin(this);

                SharedObject.instance.needCheckUpdate = true;
                Closing += (CloseWindow);

                LocationChanged += this.Window_LocationChanged;
            }
            else
            {
                // The Closing and LocationChanged handlers are attached only once the update check
                // reports no update or a non-mandatory update is declined (setupLogin), not here.
                checkUpdateApplicaiton();
            }
        }

        // Open Login Popup

        public LoginWindow(bool openDefault)
        {
            // This constructor never checks for updates and does not hook LocationChanged, so the
            // popup does not follow window moves.
            InitializeComponent();
            DataContext = new LoginWindowViewModel();

            // Get Device Id
            Logging.logMessage("System Id : " + Utils.GetSystemId());

            Closing += (CloseWindow);
        }

        
        private void checkUpdateApplicaiton()
        {
            // Set before AutoUpdater.Start so the updater's own dialogs use Korean.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture("ko");

            AutoUpdater.LetUserSelectRemindLater = true;
            // With RemindLaterAt, choosing "remind later" asks again after one minute.
            AutoUpdater.RemindLaterTimeSpan = RemindLaterFormat.Minutes;
            AutoUpdater.RemindLaterAt = 1;
            AutoUpdater.ReportErrors = true;

            // Both handlers must be attached before Start. The parse handler replaces the default
            // parsing with the JSON format read below.
            AutoUpdater.CheckForUpdateEvent += AutoUpdaterOnCheckForUpdateEvent;
            AutoUpdater.ParseUpdateInfoEvent += AutoUpdaterOnParseUpdateInfoEvent;


            // Start returns at once. The result arrives in AutoUpdaterOnCheckForUpdateEvent.
            AutoUpdater.Start(string.Format("{0}/adapter/version", Constants.requestBaseUrl));
        }

        private void setupLogin()
        {
            SharedObject.instance.needCheckUpdate = false;

            Closing += (CloseWindow);
            LocationChanged += this.Window_LocationChanged;
        }

        /**
          * Window Function.. 
          */
        /// <summary>
        /// Close & Move Window..
        /// </summary>

        private void CloseWindow(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        /// <summary>
        /// A PasswordBox can't bind, so each change is handed to AuthVM.CurrentUser here and
        /// LoginCommand finds it there.
        /// </summary>
        private void txtPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((LoginWindowViewModel)DataContext).AuthVM.CurrentUser.Password = txtPassword.Password;
        }

        // RePosition_Popup ..
        /// <summary>
        /// reset PopUp Position
        /// </summary>

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ResetPopUp();
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            ResetPopUp();
        }

        private void ResetPopUp()
        {
            double offset = Popup.HorizontalOffset;
            // Moving the offset by 1 and back forces the Popup to recompute its placement.
            // Assigning the same value alone would not count as a change.
            this.Popup.HorizontalOffset = offset + 1;
            this.Popup.HorizontalOffset = offset;
        }


        #region Public Method
        /// <summary>
        /// Open Login Form..
        /// Check AutoLogin Option.. and trying to login
        /// </summary>
        public static void OpenLoginView(bool loginOther = false, string loginUserId=null)
        {
            LoginWindow openWindow = new LoginWindow(false);
            LoginWindowViewModel openViewModel = (LoginWindowViewModel)openWindow.DataContext;
            // loginOther skips auto-login so the form opens even when auto-login is enabled.
            if (SharedObject.instance.GetBool("SETTING_USE_AUTO_LOGIN", false) && loginOther == false)
            {
                openViewModel.AutoLogin(openWindow);
            }
            else
            {
                //해당 ID 로 로그인했을 경우 해당 ID 로 채워주어야한다
                //로그인폼 오픈을 실패했을 경우 채워주기전에 로그인했던 ID 로 채워진다.
                if(loginOther && loginUserId != null)
                {
                    openViewModel.selectedItem = loginUserId;
                }
                openWindow.Show();
            }
        }

        public void DropDownOpenedCommand(object sender, EventArgs e)
        {
            ((LoginWindowViewModel)DataContext).loadFavoriteIds();
        }
        #endregion

        //Auto Update ..
        private void AutoUpdaterOnCheckForUpdateEvent(UpdateInfoEventArgs args)
        {
            // A null result, the no-update case and a declined or failed non-mandatory update go
            // on to set up the login window.
            if (args != null)
            {
                if (args.IsUpdateAvailable)
                {
                    MessageBoxResult dialogResult;
                    if (args.Mandatory)
                    {
                        dialogResult = UpdateMessageBox.Show("업데이트", "신규 버전이 존재합니다.  [확인]을 누르면 업데이트 됩니다.", MessageBoxButton.OK);
                    }
                    else
                    {
                        dialogResult = UpdateMessageBox.Show("업데이트", "신규 버전이 존재합니다. 업데이트를 진행하시겠습니까?.", MessageBoxButton.OKCancel);
                    }

                    if (dialogResult.Equals(MessageBoxResult.OK))
                    {
                        try
                        {
                            // Shuts down after a successful download so the installer can run. A
                            // mandatory update whose download fails or throws also exits, so the
                            // current version cannot stay in use.
                            if (AutoUpdater.DownloadUpdate())
                            {
                                System.Windows.Application.Current.Shutdown();
                            }
                            else if (args.Mandatory) { System.Windows.Application.Current.Shutdown(); }
                            else { setupLogin(); }
                        }
                        catch (Exception exception)
                        {
                            BELBELIOMessageBox.Show("Alert", exception.Message);
                            if (args.Mandatory) { System.Windows.Application.Current.Shutdown(); }
                            else { setupLogin(); }
                        }
                    }
                    else if (!args.Mandatory)
                    {
                        // Declined: the login window stays in use.
                        setupLogin();
                    }
                }
                else
                {
                    setupLogin();
                }
            }
            else
            {
                setupLogin();
            }
        }

        private void AutoUpdaterOnParseUpdateInfoEvent(ParseUpdateInfoEventArgs args)
        {
            // Expects an adpterInfo object with version, changelog, mandatory and url. Only the
            // value "M" makes the update mandatory.
            dynamic json = JsonConvert.DeserializeObject(args.RemoteData);

            args.UpdateInfo = new UpdateInfoEventArgs
            {
                CurrentVersion = json.adpterInfo.version,
                ChangelogURL = json.adpterInfo.changelog,
                Mandatory = json.adpterInfo.mandatory == "M" ? true : false,
                DownloadURL = json.adpterInfo.url
            };
        }
    }
}
