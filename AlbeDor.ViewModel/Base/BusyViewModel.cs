/*
 * Tracks a busy flag and, only on an actual change, raises PropertyChanged and then BusyChanged.
 */
using System;

namespace AlbeDor.ViewModel.Base
{
	public class BusyViewModel : Notifier
	{
		bool _isBusy;

		public bool IsBusy
		{
			get { return _isBusy; }
			set
			{
				if (_isBusy != value)
				{
					_isBusy = value;
					NotifyPropertyChanged("IsBusy");
					OnBusyChanged();
				}
			}
		}

		public event EventHandler BusyChanged;
		
		private void OnBusyChanged()
		{
			BusyChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
