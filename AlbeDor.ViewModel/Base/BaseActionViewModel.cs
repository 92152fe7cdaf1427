/*
 * View model over a model object that exposes two commands: one passes its command parameter, cast
 * to V, to a supplied action, and the other runs an optional cancel callback.
 */
using System;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.Base
{
	public class BaseActionViewModel<T, V> : BaseViewModel<T>
	{
		protected readonly Action<V> _action;
		protected readonly Action _cancel;

		public BaseActionViewModel(T model, Action<V> action)
			: base(model)
		{
			this._action = action;
		}

		public BaseActionViewModel(T model, Action<V> action, Action cancel)
			: this(model, action)
		{
			this._cancel = cancel;
		}

		public virtual RelayCommand DoAction
		{
			get
			{
				// A new command is built on each read; a parameter that is not a V makes the cast
				// throw.
				return new RelayCommand(x =>
				{
					_action((V)x);
				});
			}
		}

		public virtual RelayCommand CancelAction
		{
			get
			{
				return new RelayCommand(_ =>
				{
					_cancel?.Invoke();
				});
			}
		}
	}
}
