// Stand-in for the maker's WPF commands (Sytazo.Windows.Input) and screen information (Sytazo.Windows.Monitor).
using System;
using System.Drawing;
using System.Windows.Input;

namespace Sytazo.Windows.Input
{
    /// <summary>
    /// A command that runs an action; it may run while canExecute (when given) says so.
    /// </summary>
    public class DelegateCommand : DelegateCommand<object>
    {
        public DelegateCommand(Action execute, Func<bool> canExecute = null)
            : base(p => execute(), canExecute == null ? (Func<object, bool>)null : p => canExecute())
        {
        }
    }

    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute((T)parameter);

        public void Execute(object parameter) => _execute((T)parameter);
    }
}

namespace Sytazo.Windows.Monitor
{
    public static class PrimaryDevice
    {
        /// <summary>
        /// The primary screen's bounds in device pixels.
        /// </summary>
        public static Rectangle PixelBounds => System.Windows.Forms.Screen.PrimaryScreen.Bounds;
    }
}
