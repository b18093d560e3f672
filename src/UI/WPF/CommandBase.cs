/*
 * Wraps a pair of delegates as a WPF ICommand, so a view model can hand both an action and the
 * test that enables it to a bound control.
 */
namespace Pelvodor.UI.WPF {
    using System;
    using System.Windows.Input;

    public class CommandBase : ICommand {
        private Action<object> executeMethod;
        private Func<object, bool> canexecuteMethod;
        public CommandBase(Action<object> executeMethod, Func<object, bool> canexecuteMethod) {
            this.executeMethod = executeMethod;
            this.canexecuteMethod = canexecuteMethod;
        }
        public bool CanExecute(object parameter) {
            return this.canexecuteMethod(parameter);
        }
        public void Execute(object parameter) {
            this.executeMethod(parameter);
        }
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Bound controls re-query CanExecute when this fires, so callers invoke it after any state
        /// the test reads has changed. With no subscribers, nothing happens.
        /// </summary>
        public void RaiseCanExecuteChanged() {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
