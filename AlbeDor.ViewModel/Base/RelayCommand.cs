/*
 * A command that forwards Execute to a delegate and can set the base class Predicate.
 */
using System;

namespace AlbeDor.ViewModel.Base
{
    public class RelayCommand : CustomCommand
    {
        readonly Action<object> _action;

        /// <summary>
        /// Predicate is left unset with this overload.
        /// </summary>
        public RelayCommand(Action<object> action)
        {
            _action = action;
        }

        public RelayCommand(Action<object> action, Predicate<object> predicate)
        {
            _action = action;
            Predicate = predicate;
        }

        public override void Execute(object parameter)
        {
            // The parameter reaches the delegate unchanged.
            _action(parameter);
        }
    }
}
