/*
 * Backs the settings window: the constructor reads each option and the saved user id list from the
 * SharedObject store, and the bound properties raise change notifications so the view shows them.
 * Edits to the user id list are written back at once as protected JSON. The option flags reach the
 * store only through the confirm command, which also clears or keeps saved session and login id
 * data and updates auto start. Confirm, cancel and folder selection take the window as their
 * command parameter, and cancel closes it without writing the flags, leaving any list edits
 * already stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QuareLin;

using BELBELIO.Common;
using BELBELIO.Net;
using Newtonsoft.Json;
using System.Windows;
using Microsoft.CSharp;
using System.Collections.ObjectModel;
using System.Web;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace QuareLin
{
    public class SettingWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// -1 means no row is selected; edit and delete both stop on a negative index.
        /// </summary>
        private int _selectedIndex = -1;
        private int _selectedTab;
        private bool _useSaveLoginId;
        private bool _useAutoLogin;
        private bool _showLoginWindow;
        private bool _moveTrayAfterLogin;
        private bool _checkPasswordActivate;
        private bool _useDefaultHomeDirectory;
        private string _defaultHomeDirectory;

        #region notifyproper
        public ObservableCollection<LoginInfo> loginInfoItems { get; set; } = new ObservableCollection<LoginInfo>();
        public BELBELIO.Common.RelayCommand AddUserIdCommand { get; set; }
        public BELBELIO.Common.RelayCommand EditUserIdCommand { get; set; }
        public BELBELIO.Common.RelayCommand DeleteUserIdCommand { get; set; }
        public BELBELIO.Common.RelayCommand ConfirmCommand { get; set; }
        public BELBELIO.Common.RelayCommand CancelCommand { get; set; }
        public BELBELIO.Common.RelayCommand SelectFolderCommand { get; set; }
        public bool useSaveLoginId
        {
            get
            {
                return this._useSaveLoginId;
            }
            set
            {
                this._useSaveLoginId = value;
                NotifyPropertyChanged("useSaveLoginId");
            }
        }
        public bool useAutoLogin
        {
            get
            {
                return this._useAutoLogin;
            }
            set
            {
                // loginModel is null while the constructor loads settings, so only later changes
                // reach the linked login view model.
                if(loginModel != null)
                {
                    this.loginModel.useAutoLogin = value;
                }
                
                this._useAutoLogin = value;
                NotifyPropertyChanged("useAutoLogin");
            }
        }
        public bool showLoginWindow
        {
            get
            {
                return this._showLoginWindow;
            }
            set
            {
                this._showLoginWindow = value;
                NotifyPropertyChanged("showLoginWindow");
            }
        }
        public bool moveTrayAfterLogin
        {
            get
            {
                return this._moveTrayAfterLogin;
            }
            set
            {
                this._moveTrayAfterLogin = value;
                NotifyPropertyChanged("moveTrayAfterLogin");
            }
        }

        public bool checkPasswordActivate
        {
            get
            {
                return this._checkPasswordActivate;
            }
            set
            {
                this._checkPasswordActivate = value;
                NotifyPropertyChanged("checkPasswordActivate");
            }
        }
        /// <summary>
        /// Plain auto-property: setting it raises no change notification.
        /// </summary>
        public bool useFireWall { get; set; }
        public bool useDefaultHomeDirectory
        {
            get
            {
                return _useDefaultHomeDirectory;
            }
            set
            {
                _useDefaultHomeDirectory = value;
                NotifyPropertyChanged("useDefaultHomeDirectory");
            }
        }

        public int SelectedTab
        {
            get
            {
                return _selectedTab;
            }
            set
            {
                _selectedTab = value;
                NotifyPropertyChanged("SelectedTab");
            }
        }
        public string defaultHomeDirectory
        {
            get
            {
                return _defaultHomeDirectory;
            }
            set
            {
                _defaultHomeDirectory = value;
                NotifyPropertyChanged("defaultHomeDirectory");
            }
        }

        /// <summary>
        /// Its setter raises no change notification, so the view is not told when code changes it.
        /// </summary>
        public int selectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                _selectedIndex = value;
            }
        }
        #endregion
        /// <summary>
        /// Null until assigned after construction; when present, useAutoLogin changes are passed to
        /// it.
        /// </summary>
        public LoginWindowViewModel loginModel;
        public SettingWindowViewModel()
        {
            AddUserIdCommand = new BELBELIO.Common.RelayCommand(DoAddUserId);
            EditUserIdCommand = new BELBELIO.Common.RelayCommand(DoEditUserId);
            DeleteUserIdCommand = new BELBELIO.Common.RelayCommand(DoDeleteUserId);
            ConfirmCommand = new BELBELIO.Common.RelayCommand(DoConfirm);
            CancelCommand = new BELBELIO.Common.RelayCommand(DoCancel);
            SelectFolderCommand = new BELBELIO.Common.RelayCommand(DoSelectFolder);
            this.useSaveLoginId = BELBELIO.Common.SharedObject.instance.GetBool("SETTING_SAVE_USER_ID", false);
            this.useAutoLogin = BELBELIO.Common.SharedObject.instance.GetBool("SETTING_USE_AUTO_LOGIN", false);
            this.showLoginWindow = BELBELIO.Common.SharedObject.instance.GetBool("SETTING_SHOW_LOGIN_WINDOW", false);
            this.moveTrayAfterLogin = BELBELIO.Common.SharedObject.instance.GetBool("SETTING_MOVE_TRAY_AFTER_LOGIN", false);
            this.checkPasswordActivate = BELBELIO.Common.SharedObject.instance.GetBool("SETTING_CHECK_PASSWORD_ACTIVATE", false);
            this.useFireWall = BELBELIO.Common.SharedObject.instance.GetBool("SETTING_USE_FIREWALL", false);
            this.useDefaultHomeDirectory = BELBELIO.Common.SharedObject.instance.GetBool("SETTING_USE_DEFAULT_HOME_DIRECTORY", false);
            this.defaultHomeDirectory = BELBELIO.Common.SharedObject.instance.GetString("SETTING_DEFAULT_HOME_DIRECTORY", "");

            // An empty string means no saved list; a non-empty value is a JSON array of LoginInfo
            // as written by saveFavoriteID.
            string favoriteIdsJson = BELBELIO.Common.SharedObject.instance.GetProtectedString("SETTING_FAVORITE_IDS", "");
            if (favoriteIdsJson.Length > 0)
            {
                List<LoginInfo> favoriteInfos = JsonConvert.DeserializeObject<List<LoginInfo>>(favoriteIdsJson);
                foreach (LoginInfo loginInfo in favoriteInfos)
                {
                    this.loginInfoItems.Add(loginInfo);
                }
            }
        }

        private void saveFavoriteID()
        {
            string ids = "";
            List<LoginInfo> favoriteIds = new List<LoginInfo>(this.loginInfoItems);
            // The list is serialized from a copy of the collection; an empty list is stored as an
            // empty string rather than an empty JSON array, matching the constructor's length
            // check.
            if (favoriteIds.Count > 0)
            {
                ids = JsonConvert.SerializeObject(favoriteIds);
            }

            // Protected storage; add, edit and delete each call this, so the list is persisted
            // immediately whether the settings are later confirmed or cancelled.
            BELBELIO.Common.SharedObject.instance.SetProtectedString("SETTING_FAVORITE_IDS", ids);
        }
        private void DoAddUserId(object obj)
        {
            AddUserIdView.openAddUserId((LoginInfo loginInfo) =>
            {
                // A null result adds nothing.
                if(null != loginInfo)
                {
                    bool alreadyExists = false;
                    foreach (LoginInfo user in this.loginInfoItems.ToList())
                    {
                        // Duplicates are found by exact, case-sensitive UserName comparison: an
                        // existing "abc" blocks a new "abc" but not "ABC".
                        if (user.UserName == loginInfo.UserName)
                        {
                            alreadyExists = true;
                        }
                    }
                    // A new name is appended and persisted; a repeated one shows an alert and the
                    // list stays unchanged.
                    if (false == alreadyExists)
                    {
                        this.loginInfoItems.Add(loginInfo);
                        this.saveFavoriteID();
                    }
                    else
                    {
                        this.showAlert("이미 아이디가 존재합니다.");
                    }


                    
                }
            });
        }

        private void DoEditUserId(object obj)
        {
            // The index is captured before the dialog opens, so the callback replaces the row
            // selected at click time even if the selection changes meanwhile.
            int editIndex = selectedIndex;
            // An empty list returns silently; with items but no selection, the user is asked to
            // select one first.
            if (loginInfoItems.Count == 0)
            {
                return;
            }

            if (selectedIndex < 0)
            {
                BELBELIOMessageBox.Show("먼저 수정할 아이디를 선택해주세요.");
                return;
            }
            AddUserIdView.openEditUserId(loginInfoItems[editIndex], (LoginInfo update) =>
            {
                if (null != update)
                {
                    // RemoveAt then Insert at the same index keeps the position: with five rows
                    // and index 2 selected, row 2 becomes the updated entry and the count stays
                    // five. A null result leaves the list as is.
                    loginInfoItems.RemoveAt(editIndex);
                    loginInfoItems.Insert(editIndex, update);
                    this.saveFavoriteID();
                }
            });
        }

        private void DoDeleteUserId(object obj)
        {
            int deleteIndex = selectedIndex;
            if (loginInfoItems.Count == 0)
            {
                return;
            }

            // Unlike edit, a missing selection returns without a message.
            if (selectedIndex < 0)
            {
                return;
            }
            loginInfoItems.RemoveAt(deleteIndex);
            this.saveFavoriteID();
            
        }

        private void DoConfirm(object obj)
        {
            // A null parameter does nothing; otherwise it must be the settings Window, which is
            // closed after saving.
            if(null != obj)
            {
                // The home directory is written only when it differs from the stored value, whose
                // default is an empty string.
                if (!this.defaultHomeDirectory.Equals(BELBELIO.Common.SharedObject.instance.GetString("SETTING_DEFAULT_HOME_DIRECTORY", "")))
                {
                    BELBELIO.Common.SharedObject.instance.SetString("SETTING_DEFAULT_HOME_DIRECTORY",this.defaultHomeDirectory);
                }
                
                BELBELIO.Common.SharedObject.instance.SetBool("SETTING_SAVE_USER_ID", this.useSaveLoginId);
                BELBELIO.Common.SharedObject.instance.SetBool("SETTING_USE_AUTO_LOGIN", this.useAutoLogin);
                BELBELIO.Common.SharedObject.instance.SetBool("SETTING_SHOW_LOGIN_WINDOW", this.showLoginWindow);
                BELBELIO.Common.SharedObject.instance.SetBool("SETTING_MOVE_TRAY_AFTER_LOGIN", this.moveTrayAfterLogin);
                BELBELIO.Common.SharedObject.instance.SetBool("SETTING_CHECK_PASSWORD_ACTIVATE", this.checkPasswordActivate);
                BELBELIO.Common.SharedObject.instance.SetBool("SETTING_USE_FIREWALL", this.useFireWall);
                BELBELIO.Common.SharedObject.instance.SetBool("SETTING_USE_DEFAULT_HOME_DIRECTORY", this.useDefaultHomeDirectory);

                // With auto login off, the stored session and last login user info are deleted.
                if(false == useAutoLogin)
                {
                    BELBELIO.Common.SharedObject.instance.DeleteValue("SESSION_INFO");
                    BELBELIO.Common.SharedObject.instance.DeleteValue("LAST_LOGIN_USER_INFO");
                }

                // With saving on, the id is written only while a session exists and is taken from
                // CurrentUser, which must then be non-null; without a session, any previously
                // saved id is kept. With saving off, it is deleted.
                if (this.useSaveLoginId)
                {
                    if(null != BELBELIO.Common.SharedObject.instance.CurrentSession)
                    {
                        BELBELIO.Common.SharedObject.instance.SetProtectedString("LAST_LOGIN_USER_ID", BELBELIO.Common.SharedObject.instance.CurrentUser.UserName);
                    }
                    
                }
                else
                {
                    BELBELIO.Common.SharedObject.instance.DeleteValue("LAST_LOGIN_USER_ID");
                }

                // Auto start follows the show login window flag, not the auto login flag.
                BELBELIO.Common.WindowUtils.setAutoStart(this.showLoginWindow);

                Window window = (Window)obj;
                window.Close();
            }
        }

        private void DoSelectFolder(object obj)
        {
            // The parameter is cast to Window to serve as the owner of the folder dialog.
            Window window = (Window)obj;
            using (var folderDialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                var result = folderDialog.ShowDialog(BELBELIO.Common.WPFExtensions.GetIWin32Window(window));
                Logging.logMessage("result === " + result.ToString(),LogLevel.WARN);
                // Only OK changes the directory, and the property setter notifies the view; a
                // cancelled dialog keeps the previous value.
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    string path = folderDialog.SelectedPath;
                    if(null != path)
                    {
                        this.defaultHomeDirectory = path;
                    }
                }
            }
            
        }


        private void DoCancel(object obj)
        {
            // Closes without writing any flag; user id list changes were already persisted when
            // made.
            if (null != obj)
            {
                Window window = (Window)obj;
                window.Close();
            }
        }
    }
}
