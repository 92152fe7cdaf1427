/*
 * Base for commands with a replaceable predicate, allowing everything by default, whose
 * CanExecuteChanged subscriptions go to the application's RequerySuggested event instead of a
 * local list.
 */
using System;
using System.Windows.Input;
using AlbeDor.Model;

namespace AlbeDor.ViewModel.Base
{
    public abstract class CustomCommand : ICommand
    {
        protected Predicate<object> Predicate;

        private bool _canExecute;

        protected CustomCommand()
        {
            Predicate = _ => true;
        }

        /// <summary>
        /// Raising is therefore up to the application: subscribers hear about it only when
        /// RequerySuggested fires.
        /// </summary>
        public virtual event EventHandler CanExecuteChanged
        {
            add => LCApplication.Instance.RequerySuggested += value;
            remove => LCApplication.Instance.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter)
        {
            _canExecute = Predicate(parameter);
            return _canExecute;
        }

        public abstract void Execute(object parameter);
    }
}
