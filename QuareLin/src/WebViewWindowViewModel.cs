/*
 * View model holding a URL that notifies bindings when it changes; the command built in the
 * constructor sets a fixed address.
 */
using BELBELIO.Common;

namespace QuareLin
{
	class WebViewWindowViewModel : ViewModelBase
	{
		string _url = null;
		RelayCommand _command;

		public WebViewWindowViewModel()
		{
			_command = new RelayCommand(LaunchGoogle);
		}

		private void LaunchGoogle(object obj)
		{
			this.Url = "http://www.google.co.uk";
		}

		public string Url
		{
			get
			{
				return _url;
			}

			set
			{
				// Assigning the same value raises no change notification.
				if (_url == value)
					return;

				_url = value;
				NotifyPropertyChanged("Url");
			}
		}
	}
}
