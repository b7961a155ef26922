/*
 * Holds the login state for the UI and drives two sign-in paths through the BELBELIO network
 * layer. The constructor pre-fills CurrentUser from protected storage: first the saved ID when ID
 * saving is on, then the full stored LoginInfo when auto-login is on, and otherwise empty
 * credentials. Authenticate checks a stored session with UserRequest, while doLogin sends the
 * typed credentials through UserAuthRequest. On success both set IsAuthenticated and publish the
 * user and session on SharedObject.instance before calling back. doLogin writes the storage keys
 * that the constructor and Authenticate later read.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Windows;
using Newtonsoft.Json;
using BELBELIO.Common;
using BELBELIO.Net;

namespace QuareLin
{
	public class AuthenticationViewModel : ViewModelBase
	{
		#region Constructors
		public AuthenticationViewModel()
		{
			if (SharedObject.instance.GetBool("SETTING_SAVE_USER_ID", false))
			{
				string user_id = SharedObject.instance.GetProtectedString("LAST_LOGIN_USER_ID", "");
				CurrentUser = new LoginInfo { UserName = user_id, Password="", UseAutoLogin= false};
			}

			// Runs after the saved-ID block, so under auto-login the stored LoginInfo replaces the
			// ID-only user; if nothing is stored, the ID-only user stays.
			if (SharedObject.instance.GetBool("SETTING_USE_AUTO_LOGIN", false))
			{
				string current_user_string = SharedObject.instance.GetProtectedString("LAST_LOGIN_USER_INFO", "");
				if(current_user_string.Length>0)
                {
					CurrentUser = JsonConvert.DeserializeObject<LoginInfo>(current_user_string);
				}
			}

			// Gives doLogin's Trim calls non-null strings when neither setting supplied a user.
			if(CurrentUser == null)
            {
				CurrentUser = new LoginInfo { UserName = "", Password = "", UseAutoLogin = false };
			}
		}
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets a value indicating whether Authenticated.
        /// </summary>
        private bool _IsAuthenticated = false;

		public bool IsAuthenticated
		{
			get { return _IsAuthenticated; }
			set
			{
				// Notifies only on a real change, and also notifies IsNotAuthenticated because
				// that property is derived from this one.
				if (value != _IsAuthenticated)
				{
					_IsAuthenticated = value;
					this.NotifyPropertyChanged("IsAuthenticated");
					this.NotifyPropertyChanged("IsNotAuthenticated");
				}
			}
		}

		public bool IsNotAuthenticated
		{
			get { return !this.IsAuthenticated; }
		}

		public bool CanDoAuthenticated(object ignore)
		{
			return this.IsAuthenticated;
		}

		/// <summary>
		/// Gets or sets user credentials for authentication.
		/// </summary>
		private LoginInfo _CurrentUser;

		public LoginInfo CurrentUser
		{
			get
			{
				return _CurrentUser;
			}

			set
			{
				// Assigning the same instance raises no notification, so edits to the current
				// user's fields, such as Password, go unannounced.
				if (value != this._CurrentUser)
				{
					this._CurrentUser = value;
					this.NotifyPropertyChanged("CurrentUser");
				}
			}
		}
        #endregion

        #region Public Methods

        /// <summary>
        /// Authenticate a user.
        /// </summary>

        public void Authenticate(Action<bool> callback, Action<string> failure)
        {
            // An empty string means no stored session; the else branch then reports false without
            // sending any request.
            string currentSession = SharedObject.instance.GetProtectedString("SESSION_INFO", "");
            if (currentSession.Length > 0)
            {
                Session sessionData = JsonConvert.DeserializeObject<Session>(currentSession);
                Dictionary<string, string> headers = new Dictionary<string, string>();
                // The header combines the stored session id with the certification id and key
                // through the Constants.authorizationString format.
                headers.Add("Authorization", string.Format(Constants.authorizationString, sessionData.sessionId, Constants.certificationId, Constants.certificationKey));
                headers.Add("Content-Type", "application/json; charset=utf-8");

                UserRequest request = new UserRequest();

                request.request(headers,
                    (BELBELIOResponse response) =>
                    {
                        if (response.isSuccess())
                        {
                            IsAuthenticated = true;

                            // The user comes from LAST_LOGIN_USER_INFO, not CurrentUser; doLogin
                            // writes this key together with SESSION_INFO, and only under
                            // auto-login.
                            string lastLoginUserJson = SharedObject.instance.GetProtectedString("LAST_LOGIN_USER_INFO", "");
                            SharedObject.instance.CurrentUser = JsonConvert.DeserializeObject<LoginInfo>(lastLoginUserJson);
                          
                            SharedObject.instance.CurrentSession = sessionData;
                            if (callback != null)
                            {
                                callback(true);
                            }
                        }
                        else
                        {
                            // A rejected response reports false through callback; only a failed
                            // request reaches the failure delegate.
                            if (callback != null)
                            {
                                callback(false);
                            }
                        }

                    },
                    (string failedMsg) =>
                    {
                        if (failure != null)
                        {
                            failure(failedMsg);
                        }
                    });

            }
            else
            {
                if (callback != null)
                {
                    callback(false);
                }
            }
        }


        /// <summary>
        /// Clears only the flag and the in-memory session; the stored session and user keys stay in
        /// place.
        /// </summary>
        public void LogOff()
		{
			IsAuthenticated = false;
            SharedObject.instance.CurrentSession = null;
        }

		#endregion

		public void doLogin(Action<bool> callback, Action<string, string> failure)
		{
			// A whitespace-only name or password counts as empty, and the message goes out with a
			// null code.
			if (CurrentUser.UserName.Trim().Length == 0 || CurrentUser.Password.Trim().Length == 0)
			{
				failure(null, "아이디, 비밀번호를 확인해주세요.");
				return;
			}

			// Cleared first so that no earlier session stays set while this login runs or after it
			// fails.
			SharedObject.instance.CurrentSession = null;
			UserAuthRequest.requestLogin(CurrentUser.UserName, CurrentUser.Password, (UserAuthResponse response) =>
			{
				if (response.isSuccess())
				{
					IsAuthenticated = true;
					if (SharedObject.instance.GetBool("SETTING_SAVE_USER_ID", false))
					{
						SharedObject.instance.SetProtectedString("LAST_LOGIN_USER_ID", CurrentUser.UserName);
					}
					// The session is persisted only under auto-login; requestLogin has already set
					// CurrentSession. Saving the ID is a separate setting.
					if (SharedObject.instance.GetBool("SETTING_USE_AUTO_LOGIN", false))
					{
						SharedObject.instance.CurrentSession = response.session;

						string storedJson = JsonConvert.SerializeObject(response.session);
						SharedObject.instance.SetProtectedString("SESSION_INFO", storedJson);

						storedJson = JsonConvert.SerializeObject(CurrentUser);
						SharedObject.instance.SetProtectedString("LAST_LOGIN_USER_INFO", storedJson);
					}

					// Published whatever the auto-login setting is.
					SharedObject.instance.CurrentUser = CurrentUser;

                    //Change Password 만료 
                    if(response.passwordChangeYn == "Y")
                    {
                        PasswordChangeInformationView passwordChangeInfoView = new PasswordChangeInformationView();
                        passwordChangeInfoView.ShowDialog();
                    }


					if(callback != null)
					{
						callback(true);
					}
				}
				else
				{
					// A server rejection passes its own code and message, while a failed request
					// passes a null code.
					if(failure != null)
					{
						failure(response.code, response.message);
					}
				}
			},
			(string failedMsg) =>
			{
				if(failure != null)
				{
					failure(null, failedMsg);
				}
			});
		}
    }
}
