/*
 * Backs a dialog for entering a user id and description. The confirm command first checks the id
 * with a server search, and only on success passes a LoginInfo to saveCallback and closes the
 * window given as the command parameter.
 */
namespace QuareLin
{
	using System;
	using System.Windows;
	using BELBELIO.Common;
	using BELBELIO.Net;

	public class AddUserIdViewViewModel : ViewModelBase
    {
		/// <summary>
		/// The opener sets this before confirming; if it is left null, a successful confirm only
		/// closes the window.
		/// </summary>
		public Action<LoginInfo> saveCallback;
		private string _userId;
		private string _description;

		public RelayCommand ConfirmCommand { get; set; }
		public RelayCommand CancelCommand { get; set; }

		public string userId
		{
			get { return _userId; }
			set
			{
				_userId = value;
				NotifyPropertyChanged("userId");
			}
		}

		public string description
		{
			get { return _description; }
			set
			{
				_description = value;
				NotifyPropertyChanged("description");
			}
		}

		public AddUserIdViewViewModel()
		{
			ConfirmCommand = new RelayCommand(DoSaveUserId);
			CancelCommand = new RelayCommand(DoCancel);
		}

		/// <summary>
		/// Prefills both fields for editing; a null argument leaves them unchanged.
		/// </summary>
		public void setUserIdInfo(LoginInfo loginInfo)
		{
			if(loginInfo != null)
			{
				this.userId = loginInfo.UserName;
				this.description = loginInfo.Description;
			}
		}

		private void DoSaveUserId(object obj)
		{
			// A null or empty id shows a message and sends no request.
			if (userId == null || userId.Length == 0)
			{
				BELBELIOMessageBox.Show("웹하드 아이디를 입력하세요");
				return;
			}


			var userSearchRequest = new SearchUserRequest()
			{
				id = userId.ToLower()
			};

			userSearchRequest.request(
				(response) => 
				{

					if (response.isSuccess())
					{
						// The id is lowercased here as it was for the search, so the saved name
						// matches the id that was checked.
						var loginInfo = new LoginInfo { UserName = userId.ToLower(), Description = description };

						if (saveCallback != null)
						{
							saveCallback(loginInfo);

						}

						// The command parameter is cast to Window; a null parameter skips closing.
						if (obj != null)
							((Window)obj).Close();
					}
					else
					{
						showAlert(Convert.ToInt32(response.code), response.message);
					}


				},
				
				(failure) =>
				{
					showAlert(failure);
				});
		}

		private void DoCancel(object obj)
		{
			if (obj != null)
				((Window)obj).Close();
		}
    }
}
