/*
 * Adapts two delegates to WPF's ICommand. The command parameter is ignored in both CanExecute and
 * Execute. CanExecuteChanged is forwarded to CommandManager.RequerySuggested, so WPF re-queries
 * CanExecute on its own after input and focus changes, and the class has no method to raise the
 * event.
 */
using DisplayWidgetCenter;
using System;
using System.Windows.Input;

namespace DisplayWidgetCenter
{
    public sealed class RelayCommand : ICommand
    {
        Action _action;
        Func<bool> _canExecute;

        public RelayCommand(Action action, Func<bool> canExecute)
        {
            _action = action;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // Requires canExecute to be non-null; a null delegate throws here every time WPF
            // queries the command.
            return _canExecute.Invoke();
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _action.Invoke();
        }
    }
}
