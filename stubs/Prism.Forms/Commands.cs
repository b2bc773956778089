// Stand-in for Prism.Forms (Prism.Commands): DelegateCommand and DelegateCommand<T>, always executable.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        readonly Action _execute;
        public DelegateCommand(Action executeMethod) => _execute = executeMethod;
        /// <summary>
        /// Handlers are dropped and never called, unlike Prism, which raises this through
        /// RaiseCanExecuteChanged.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }
        bool ICommand.CanExecute(object parameter) => true;
        void ICommand.Execute(object parameter) => _execute();
        public void Execute() => _execute();
    }

    public class DelegateCommand<T> : ICommand
    {
        readonly Action<T> _execute;
        public DelegateCommand(Action<T> executeMethod) => _execute = executeMethod;
        public event EventHandler CanExecuteChanged { add { } remove { } }
        bool ICommand.CanExecute(object parameter) => true;
        void ICommand.Execute(object parameter) => _execute((T)parameter);
        public void Execute(T parameter) => _execute(parameter);
    }
}
