/*
 * ICommand implementation that wraps an action and an optional predicate, casting the command
 * parameter to T before calling either. CanExecuteChanged is forwarded to
 * CommandManager.RequerySuggested, so WPF re-evaluates CanExecute on its own requery cycle rather
 * than through an explicit raise.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace SolriRex.Infrastructure
{
    internal class RelayCommandExtended<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;

        #region Constructors

        public RelayCommandExtended(Action<T> execute)
            : this(execute, null)
        {
        }

        public RelayCommandExtended(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }
        #endregion

        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // With no predicate the command is always executable. A parameter that is not a T
            // makes the cast throw, and so does a null parameter when T is a value type.
            return _canExecute == null || _canExecute((T)parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                // Handlers are hooked only when a predicate exists, because without one CanExecute
                // never changes. The remove side applies the same test, so subscriptions stay
                // balanced.
                if (_canExecute != null)
                    CommandManager.RequerySuggested += value;
            }

            remove
            {
                if (_canExecute != null)
                    CommandManager.RequerySuggested -= value;
            }
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }

    /// <summary>
    /// Command without a parameter; it runs through the generic one, so it requeries CanExecute
    /// through CommandManager in the same way.
    /// </summary>
    internal class RelayCommandExtended : RelayCommandExtended<object>
    {
        public RelayCommandExtended(Action execute, Func<bool> canExecute)
            : base(parameter => execute(), canExecute == null ? null : new Predicate<object>(parameter => canExecute()))
        {
        }
    }
}
