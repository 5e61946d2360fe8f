/*
 * Adapts a pair of delegates to ICommand so a view can bind a command to an action. Without a
 * predicate the command can always execute, and re-query notifications come from WPF's
 * CommandManager.
 */
using System;
using System.Windows.Input;

namespace BB2Replayer {
    public class RelayCommand : ICommand {
        public event EventHandler CanExecuteChanged {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null) {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter) {
            return this.canExecute == null || this.canExecute(parameter);
        }

        public void Execute(object parameter) {
            this.execute(parameter);
        }
    }
}
