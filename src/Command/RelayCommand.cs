/*
 * Wraps delegates as WPF ICommand objects: the generic form passes the command parameter cast to
 * T, the other ignores it. Neither keeps enablement state; CanExecute calls the optional predicate
 * on each query, and change notification is handed to CommandManager.RequerySuggested.
 */
using System.Windows.Input;

namespace BT910.Command
{
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // No predicate means always enabled. The cast unboxes, so a null parameter with a
            // value-type T throws NullReferenceException, and a parameter of another type throws
            // InvalidCastException.
            return _canExecute == null || _canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers join the global RequerySuggested event, so WPF re-queries CanExecute after
            // its own input and focus changes; nothing here raises the event directly.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }

    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            _execute();
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
