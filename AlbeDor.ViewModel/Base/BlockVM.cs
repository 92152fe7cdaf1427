/*
 * Block view model whose IsActive setter calls Activate or Deactivate and then notifies, and whose
 * Title setter raises TitleChange.
 */
using DevExpress.Mvvm.Native;
using AlbeDor.ViewModel.MenuVM;
using System;

namespace AlbeDor.ViewModel.Base
{
	public abstract class BlockVM : Notifier
	{
		private bool _isActive = false;
		private string _title;
		public bool IsActive
		{
			get
			{
				return _isActive;
			}
			set
			{
				// There is no equality check, so assigning the same value again repeats Activate
				// or Deactivate and the notification.
				_isActive = value;
				if (_isActive == true)
				{
					Activate();	
				}
				else 
				{
					Deactivate();	
				}
				
				NotifyPropertyChanged(nameof(IsActive));
			}
		}
		public string Title { get => _title;
			set
			{
				_title = value;
				TitleChange?.Invoke(null, null);
			}
		}
		public event EventHandler TitleChange;
		public virtual void SetContextMenu(BaseButtonVM contextMenu)
		{
		}
		protected virtual void Activate()
		{

		}
		protected virtual void Deactivate()
		{

		}
		
	}
}
