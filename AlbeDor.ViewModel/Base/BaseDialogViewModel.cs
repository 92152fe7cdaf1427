/*
 * Dialog view model whose OK and Cancel commands set DialogResult to true or false; showing it
 * resets the result to null, and hiding it closes every open splash screen.
 */
using DevExpress.Xpf.Core;

namespace AlbeDor.ViewModel.Base
{
	public class BaseDialogViewModel : BusyViewModel
	{
		bool _isVisible;
		bool? _dialogResult;

		public BaseDialogViewModel()
		{
			CancelCommand = new Command(DoCancel, CanCancel);
			OkCommand = new Command(DoApprove, CanOk);
		}

		public bool? DialogResult
		{
			get { return _dialogResult; }
			set
			{
				_dialogResult = value;
				NotifyPropertyChanged("DialogResult");
			}
		}
		public Command CancelCommand { get; }
		public Command OkCommand { get; }
		public bool IsVisible
		{
			get { return _isVisible; }
			set
			{
				// Activate and Deactivate run only on a real change, so setting the same value
				// twice has no effect.
				if (_isVisible == value)
					return;
				
				_isVisible = value;
				if (_isVisible)
				{
					Activate();
				}
				else
				{
					Deactivate();
				}
			}
		}
		void DoCancel()
		{
			DialogResult = false;
		}

		bool CanCancel(object obj)
		{
			return true;
		}
		
		/// <summary>
		/// Overridable gate for OkCommand; the base always allows it.
		/// </summary>
		protected virtual bool CanOk(object obj)
		{
			return true;
		}

		protected virtual void DoApprove()
		{
			DialogResult = true;
		}
		private void HideWaitIndicator() => SplashScreenManager.CloseAll(false);
		
		public virtual void Deactivate()
		{
			HideWaitIndicator();
		}
		public virtual void Activate()
		{
			DialogResult = null;
		}
	}
}
