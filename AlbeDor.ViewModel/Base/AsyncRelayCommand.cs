/*
 * Command whose action runs on a thread-pool thread through Task.Run, so Execute returns to the
 * caller before the action finishes; whether it can run comes from the inherited predicate.
 */
using System;
using System.Threading.Tasks;

namespace AlbeDor.ViewModel.Base
{
    public class AsyncRelayCommand : CustomCommand
    {
        private readonly Action<object> _action;

        public AsyncRelayCommand(Action<object> action)
        {
            _action = action;
        }

        public AsyncRelayCommand(Action<object> action, Predicate<object> predicate)
        {
            _action = action;
            // Replaces the base predicate, which otherwise allows execution for any parameter.
            Predicate = predicate;
        }

        public override async void Execute(object parameter)
        {
            await Task.Run(() => { _action(parameter); });
        }
    }
}
