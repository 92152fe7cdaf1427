/*
 * ICommand wrapper over a parameterless action; the optional predicate gates CanExecute, and
 * callers must call OnCanExecuteChanged themselves to make bound controls query it again.
 */
using System;
using System.Windows.Input;

namespace AlbeDor.ViewModel.Base
{
	public class Command : ICommand
	{
		readonly Action _action;
		readonly Predicate<object> _canExecute;

		public Command(Action action)
		{
			_action = action;
		}

		public Command(Action action, Predicate<object> canExecute)
		{
			_action = action;
			_canExecute = canExecute;
		}

		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter)
		{
			return _canExecute == null || _canExecute(parameter);
		}

		public void Execute()
		{
			_action();
		}

		public void Execute(object parameter)
		{
			// The command parameter is dropped.
			this.Execute();
		}

		public void OnCanExecuteChanged()
		{
			CanExecuteChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
