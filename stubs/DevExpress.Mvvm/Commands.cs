// Stand-in for DevExpress.Mvvm (not served by any registry): the typed command interface and
// DelegateCommand<T>, written from this project's callers (the report preview's and the scheduler
// lists' commands).
using System.Windows.Input;

namespace DevExpress.Mvvm
{
    /// <summary>
    /// A command whose parameter has a known type.
    /// </summary>
    public interface ICommand<T> : ICommand
    {
        void Execute(T parameter);
        bool CanExecute(T parameter);
    }

    /// <summary>
    /// Runs an action with the command's parameter; it can always execute. With useCommandManager
    /// its CanExecuteChanged follows WPF's CommandManager, otherwise it is never raised.
    /// </summary>
    public class DelegateCommand<T> : ICommand<T>
    {
        private readonly Action<T> _execute;
        private readonly bool _useCommandManager;

        public DelegateCommand(Action<T> execute, bool useCommandManager)
        {
            _execute = execute;
            _useCommandManager = useCommandManager;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (_useCommandManager)
                    CommandManager.RequerySuggested += value;
            }
            remove
            {
                if (_useCommandManager)
                    CommandManager.RequerySuggested -= value;
            }
        }

        public bool CanExecute(T parameter) => true;

        public void Execute(T parameter) => _execute(parameter);

        bool ICommand.CanExecute(object parameter) => CanExecute(ConvertParameter(parameter));

        void ICommand.Execute(object parameter) => Execute(ConvertParameter(parameter));

        private static T ConvertParameter(object parameter)
        {
            return parameter is null ? default : (T)parameter;
        }
    }
}
