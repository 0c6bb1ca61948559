/*
 * Generic ICommand base. The explicit interface members cast the object parameter to T with as, so
 * a parameter of any other type reaches CanExecute and Execute as null. CanExecuteChanged forwards
 * to CommandManager.RequerySuggested, so WPF re-queries the command on its own input events and
 * the command never raises the event itself.
 */
using System.Windows.Input;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.Commands
{
    public abstract class CommandBase<T> : ICommand where T : class
    {
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        protected abstract void Execute(T parameter);

        protected JalsaBexViewModel ViewModel { get; }

        protected CommandBase(JalsaBexViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        protected virtual bool CanExecute(T parameter)
        {
            return true;
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute(parameter as T);
        }

        void ICommand.Execute(object parameter)
        {
            Execute(parameter as T);
        }
    }
}
