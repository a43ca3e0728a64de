// Stand-in for the maker's TS.MvvmLight.Command: the delegate commands. A command runs its
// delegate and asks its predicate (none means it can always run); WPF asks again whenever it
// re-queries its commands.
using System;
using System.Windows.Input;

namespace TS.MvvmLight.Command
{
    public abstract class DelegateCommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        bool ICommand.CanExecute(object parameter) => CanExecute(parameter);

        void ICommand.Execute(object parameter) => Execute(parameter);

        protected abstract bool CanExecute(object parameter);

        protected abstract void Execute(object parameter);
    }

    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public DelegateCommand(Action execute) : this(execute, null)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        protected override bool CanExecute(object parameter) => canExecute == null || canExecute();

        protected override void Execute(object parameter) => execute();
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public DelegateCommand(Action<T> execute) : this(execute, null)
        {
        }

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        protected override bool CanExecute(object parameter) => canExecute == null || canExecute((T)parameter);

        protected override void Execute(object parameter) => execute((T)parameter);
    }
}
