/*
 * Base class that raises PropertyChanged with a given property name when anyone is subscribed.
 */
using System.ComponentModel;

namespace QuareLin
{
	public class NotifyBase : INotifyPropertyChanged
	{
		protected void NotifyPropertyChanged(string prop)
		{
			if( PropertyChanged != null )
			{
				PropertyChanged(this, new PropertyChangedEventArgs(prop));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
