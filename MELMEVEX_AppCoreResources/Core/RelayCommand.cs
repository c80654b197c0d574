/*
 * Wraps an action, and an optional predicate, as a WPF command. CanExecuteChanged forwards
 * handlers to CommandManager.RequerySuggested, so WPF decides when to ask CanExecute again; the
 * command never raises the event itself.
 */
using System;
using System.Windows.Input;

namespace MELMEVEX_AppCoreResources.Core
{
    /// <summary>
    /// A command that runs the given action; the optional predicate tells whether it can run.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            // A null action throws here, at construction, so Execute never calls a null delegate.
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate, the command can always run.
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
