/*
 * Wraps an Action as a command that can always run, and the generic form hands its typed parameter
 * to the action. CanExecute never changes, so NotifyCanExecuteChanged only raises
 * CanExecuteChanged for listeners to query it again.
 */
using System;

namespace belreren.Classes
{
    public class RelayCommand : IRelayCommand
    {
        private readonly Action _execute;

        public RelayCommand(Action execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute();

        public void NotifyCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public class RelayCommand<T> : IRelayCommand<T>
    {
        private readonly Action<T> _execute;

        public RelayCommand(Action<T> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(T parameter) => true;

        public bool CanExecute(object parameter) => true;

        public void Execute(T parameter) => _execute(parameter);

        /// <summary>
        /// An argument of another type, or null, becomes default(T): a RelayCommand&lt;int&gt; run
        /// with the string "5" calls its action with 0.
        /// </summary>
        public void Execute(object parameter) => _execute(parameter is T value ? value : default);

        public void NotifyCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
