/*
 * Backs the login window: the bound commands, a drop-down of saved user names and the stored
 * auto-login choice. Logins go through AuthenticationViewModel. On success a MainExplorerWindow
 * opens and the login window closes; on failure an alert is shown and the login window is shown
 * again if hidden. IsDropDownOpen, a one-second delay task and the _toggleButtonClicked flag
 * together decide whether a toggle click opens the list or only absorbs a close that just
 * happened.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Threading.Tasks;
using BELBELIO.Common;
using BELBELIO.Net;

namespace QuareLin
{
    public class LoginWindowViewModel : ViewModelBase
    {
        public RelayCommand clickListCommand { get; set; }
        public RelayCommand LoginCommand { get; set; }
        public RelayCommand gotoPasswordCommand { get; set; }
        public RelayCommand CancelCommand { get; set; }
        public RelayCommand SettingButtonCommand { get; set; }
        public RelayCommand FindAccountButtonCommand { get; set; }
        public RelayCommand UsageButtonCommand { get; set; }
        public RelayCommand GoHomeButtonCommand { get; set; }
        public RelayCommand FavoriteIDButtonCommand { get; set; }
        public RelayCommand UseAutoLoginButtonCommand { get; set; }

        public AuthenticationViewModel AuthVM { get; set; }

        private bool _useAutoLogin = false;
        public bool useAutoLogin
        {
            get
            {
                return _useAutoLogin;
            }
            set
            {
                _useAutoLogin = value;
                NotifyPropertyChanged("useAutoLogin");
            }
        }

        private string _selectedItem;

        public string selectedItem
        {
            get { return _selectedItem; }
            // Null is ignored, so the current user stays as is. Picking a different name replaces
            // the current user and empties the password; picking the same name keeps the typed
            // password. Either way the list closes, which starts the one-second timer.
            set
            {
                if(value == null)
                {
                    return;
                }
                _selectedItem = value;
                if(selectedItem != AuthVM.CurrentUser.UserName)
                {
                    AuthVM.CurrentUser = new LoginInfo { UserName = selectedItem, Password = "" };
                }
                IsDropDownOpen = false;
            }
        }

        /// <summary>
        /// Flipped by every toggle click and cleared by the timer; a toggle click opens or closes
        /// the list only while this is false.
        /// </summary>
        private bool _toggleButtonClicked = false;
        private Task toggleButtonTask;
        private System.Threading.CancellationTokenSource toggleButtonCancel;

        public ObservableCollection<string> loginInfoItems { get; set; } = new ObservableCollection<string>();

        private bool _IsDropDownOpen;
        public bool IsDropDownOpen
        {
            get
            {
                return _IsDropDownOpen;
            }
            set
            {
                if (_IsDropDownOpen == value)
                {
                    return;// in order to improve performance
                }

                _IsDropDownOpen = value;

                // Each close starts a fresh one-second delay. Only a delay that runs to completion
                // clears _toggleButtonClicked, so a delay cancelled by a toggle click leaves the
                // flag set.
                if (!_IsDropDownOpen)
                {
                    toggleButtonCancel = new System.Threading.CancellationTokenSource();
                    toggleButtonTask = Task.Delay(1000, toggleButtonCancel.Token).ContinueWith((t) => { _toggleButtonClicked = false; }, TaskContinuationOptions.OnlyOnRanToCompletion);
                }
                NotifyPropertyChanged("IsDropDownOpen");
                NotifyPropertyChanged("buttonImage");
            }
        }

        public string buttonImage
        {
            get
            {
                if (IsDropDownOpen)
                {
                    return "/OnlyQuareLin;component/Resources/icon_arrow_btn_up.png";
                }
                return "/OnlyQuareLin;component/Resources/icon_arrow_btn_down.png";
            }
        }

        public LoginWindowViewModel()
        {
            this.AuthVM = new AuthenticationViewModel();
            this.LoginCommand = new RelayCommand(DoLogin);
            this.CancelCommand = new RelayCommand(DoCancel);
            this.gotoPasswordCommand = new RelayCommand(MoveFocusNext);
            this.clickListCommand = new RelayCommand(toggleListView);
            this.SettingButtonCommand = new RelayCommand(DoOpenSetting);
            this.FindAccountButtonCommand = new RelayCommand(DoShowFindAccount);
            this.UsageButtonCommand = new RelayCommand(DoShowFindPassword);
            this.GoHomeButtonCommand = new RelayCommand(DoShowHome);
            this.FavoriteIDButtonCommand = new RelayCommand(DoShowRegisterIds);
            this.UseAutoLoginButtonCommand = new RelayCommand(DoUseAutoLogin);
            // Auto-login defaults to off when the setting is absent.
            useAutoLogin = SharedObject.instance.GetBool("SETTING_USE_AUTO_LOGIN", false);
            IsDropDownOpen = false;
        }

        private void MoveFocusNext(object obj)
        {
            // Feeds a synthetic Tab key-down through the input manager, so focus moves as if the
            // user had pressed Tab.
            var eventArg = new System.Windows.Input.KeyEventArgs(System.Windows.Input.Keyboard.PrimaryDevice, System.Windows.Input.Keyboard.PrimaryDevice.ActiveSource, 0, Key.Tab)
            {
                RoutedEvent = System.Windows.Input.Keyboard.KeyDownEvent
            };
            System.Windows.Input.InputManager.Current.ProcessInput(eventArg);
        }

        private void toggleListView(object obj)
        {
            // A close within the last second left a delay pending; cancelling it stops that delay
            // from clearing the flag.
            if (toggleButtonTask != null && !toggleButtonTask.IsCompleted)
            {
                try
                {
                    toggleButtonCancel.Cancel();
                }catch(Exception)
                {
                }
            }
            // Example: the list was opened by a toggle click, so the flag is true, and it has just
            // closed. A toggle click within one second skips reopening and flips the flag to
            // false, so the next click opens the list. With no click in that second, the timer
            // clears the flag instead.
            if (!_toggleButtonClicked)
            {
                loadFavoriteIds();
                IsDropDownOpen = !IsDropDownOpen;
            }
            _toggleButtonClicked = !_toggleButtonClicked;
            Logging.logMessage("IsDropDown Open ? " + (IsDropDownOpen ? "OPEN" : "CLOSE"), LogLevel.WARN);
        }

        private void DoLogin(object obj)
        {
            // obj is cast to the login window; success opens the main window and closes this one.
            AuthVM.doLogin((status) => {
                System.Windows.Window window = (System.Windows.Window)obj;
                loginSuccess(window);
            },
            (errorCode, message) => {
                // A null error code shows the message alone; otherwise the code is converted to an
                // int and shown with the message. Both paths show the login window again if it is
                // hidden.
                if (errorCode == null)
                {
                    showAlert(message);
                    System.Windows.Window window = (System.Windows.Window)obj;
                    if (window.IsVisible == false) window.Show();
                }
                else
                {
                    showAlert(Convert.ToInt32(errorCode), message);
                    System.Windows.Window window = (System.Windows.Window)obj;
                    if (window.IsVisible == false) window.Show();
                }
            });
        }

        /// <summary>
        /// Tries the stored session first. When it is rejected, falls back to a normal login with
        /// the current credentials and the same error handling as DoLogin. With 실행 시 비밀번호
        /// 확인 on, the stored session goes on only once the account password is typed again;
        /// cancel shows the login window, and a mismatch keeps the dialog open.
        /// </summary>
        public void AutoLogin(object obj)
        {
            AuthVM.Authenticate(result => {
                if (result == true)
                {
                    System.Windows.Window window = (System.Windows.Window)obj;
                    bool passed = !SharedObject.instance.GetBool("SETTING_CHECK_PASSWORD_ACTIVATE", false);
                    if (!passed)
                    {
                        // passed is read right after this call returns, so it holds the callback's
                        // answer only if the callback has run by then. A null window in the
                        // callback leaves it false.
                        PasswordView.CheckDormeNoUserPassword((passwordWindow, success) =>
                        {
                            if (passwordWindow == null) return;
                            passed = success;
                            passwordWindow.Close();
                        });
                    }
                    if (passed) loginSuccess(window);
                    else if (window.IsVisible == false) window.Show();
                }
                else
                {
                    AuthVM.doLogin((status) => {
                        System.Windows.Window window = (System.Windows.Window)obj;
                        loginSuccess(window);
                    },
                    (errorCode, message) => {
                        if (errorCode == null)
                        {
                            showAlert(message);
                            System.Windows.Window window = (System.Windows.Window)obj;
                            if (window.IsVisible == false) window.Show();
                        }
                        else
                        {
                            showAlert(Convert.ToInt32(errorCode), message);
                            System.Windows.Window window = (System.Windows.Window)obj;
                            if (window.IsVisible == false) window.Show();
                        }
                    });
                }
            }, failure => {
                // The authentication request itself failed: show its message and the login window.
                showAlert(failure);
                System.Windows.Window window = (System.Windows.Window)obj;
                if (window.IsVisible == false) window.Show();
            });
        }

        public void DoCancel(object obj)
        {
            // Null does nothing; otherwise obj must be a LoginWindow.
            if (obj != null)
            {
                ((LoginWindow)obj).Close();
            }
        }

        private void loginSuccess(System.Windows.Window window)
        {
            // The main window is shown before the login window closes, and the close happens only
            // if WindowUtils.IsOpen reports the window open.
            MainExplorerWindow mainWindow = new MainExplorerWindow();
            mainWindow.Show();
            if (WindowUtils.IsOpen(window))
            {
                window.Close();
            }
        }

        private void DoShowRegisterIds(object obj)
        {
            // Opens the settings window at index 1; DoOpenSetting uses 0.
            SettingWindow.OpenSettingWindow(this, 1);
        }

        private void DoUseAutoLogin(object obj)
        {
            // Stores the current useAutoLogin value. Turning it off also deletes the stored
            // session and last-user entries.
            SharedObject.instance.SetBool("SETTING_USE_AUTO_LOGIN", useAutoLogin);

            if (useAutoLogin == false)
            {
                removeAutoLoginInfo();
            }
        }

        private void DoOpenSetting(object obj)
        {
            SettingWindow.OpenSettingWindow(this, 0);
        }

        private void removeAutoLoginInfo()
        {
            SharedObject.instance.DeleteValue("SESSION_INFO");
            SharedObject.instance.DeleteValue("LAST_LOGIN_USER_INFO");
        }

        private void DoShowFindAccount(object obj)
        {
            openWebBrowser("https://portal.example/forgot/id");
        }

        private void DoShowFindPassword(object obj)
        {
            openWebBrowser("https://portal.example/forgot/password");
        }

        private void DoShowHome(object obj)
        {
            openWebBrowser("https://portal.example");
        }

        private void openWebBrowser(string url)
        {
            // Always a GET, with null passed for the two middle arguments.
            Utils.OpenWebBrowser(url, null, null, HTTP_Method.GET);
        }

        public void loadFavoriteIds()
        {
            // The list is emptied first, so with no stored favorites it stays empty even when a
            // current user is set.
            loginInfoItems.Clear();

            string favorites = SharedObject.instance.GetProtectedString("SETTING_FAVORITE_IDS", "");
            if (favorites.Length > 0)
            {
                // The stored value is JSON for a list of LoginInfo, and only the user names go
                // into the drop-down.
                System.Collections.Generic.List<LoginInfo> favoriteList =
                    Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<LoginInfo>>(favorites);
                foreach (LoginInfo item in favoriteList)
                {
                    loginInfoItems.Add(item.UserName);
                }
                // The current user is moved to the front, or inserted there if it is not a
                // favorite. Example: favorites a, b, c with current user c give c, a, b, while
                // current user d gives d, a, b, c.
                if (AuthVM.CurrentUser.UserName.Length > 0)
                {
                    int index = loginInfoItems.IndexOf(AuthVM.CurrentUser.UserName);
                    if (index < 0)
                    {
                        loginInfoItems.Insert(0, AuthVM.CurrentUser.UserName);
                    }
                    else
                    {
                        loginInfoItems.Move(index, 0);
                    }
                }
            }
        }
        
    }
}
