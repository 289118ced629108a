// Stand-in for MVVM Light's GalaSoft.MvvmLight.Command.RelayCommand and RelayCommand<T>, done by CommunityToolkit.Mvvm's
// RelayCommand. It keeps MVVM Light's rule that a null argument becomes default(T) (for example Execute(null) on a RelayCommand<bool>).
using System;
using System.Windows.Input;

namespace GalaSoft.MvvmLight.Command
{
    /// <summary>
    /// A command without parameter.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly CommunityToolkit.Mvvm.Input.RelayCommand command;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            this.command = canExecute == null
                ? new CommunityToolkit.Mvvm.Input.RelayCommand(execute)
                : new CommunityToolkit.Mvvm.Input.RelayCommand(execute, canExecute);
        }

        public event EventHandler CanExecuteChanged
        {
            add { this.command.CanExecuteChanged += value; }
            remove { this.command.CanExecuteChanged -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return this.command.CanExecute(parameter);
        }

        /// <summary>
        /// This runs even when CanExecute is false, unlike MVVM Light, whose Execute checks
        /// CanExecute first and does nothing when it is false.
        /// </summary>
        public void Execute(object parameter)
        {
            this.command.Execute(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            this.command.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// A command with a parameter of type T; a null parameter is passed on as default(T).
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly CommunityToolkit.Mvvm.Input.RelayCommand<T> command;

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            this.command = canExecute == null
                ? new CommunityToolkit.Mvvm.Input.RelayCommand<T>(execute)
                : new CommunityToolkit.Mvvm.Input.RelayCommand<T>(execute, new Predicate<T>(canExecute));
        }

        public event EventHandler CanExecuteChanged
        {
            add { this.command.CanExecuteChanged += value; }
            remove { this.command.CanExecuteChanged -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return this.command.CanExecute(parameter == null ? default(T) : (T)parameter);
        }

        /// <summary>
        /// Likewise runs without checking CanExecute.
        /// </summary>
        public void Execute(object parameter)
        {
            this.command.Execute(parameter == null ? default(T) : (T)parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            this.command.NotifyCanExecuteChanged();
        }
    }
}
