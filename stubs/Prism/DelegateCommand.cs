// Stand-in for Prism 4.1 (Microsoft.Practices.Prism.Commands): only the members this program calls.
using System;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    /// <summary>
    /// A command that can always run and hands its parameter to the action.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        readonly Action<T> executeMethod;

        public DelegateCommand(Action<T> executeMethod)
        {
            this.executeMethod = executeMethod;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            executeMethod((T)parameter);
        }
    }
}
