/*
 * Generic form of the parameterless command. The bound command parameter is cast to T and handed
 * to both the action and the optional predicate, and enablement is re-queried through
 * CommandManager.
 */
using System;
using System.Windows.Input;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    // Taken from here, with minor modifications https://docs.microsoft.com/en-us/dotnet/framework/wpf/advanced/commanding-overview
    public class RelayCommand<T> : ICommand
    {
        private readonly Predicate<T> canExecute;
        private readonly Action<T> execute;

        public RelayCommand(Action<T> execute) : this(execute, null)
        { 
        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            _ = execute ?? throw new System.ArgumentNullException(nameof(execute));

            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // A null parameter reaches the predicate as default(T), for example 0 for int. A
            // non-null parameter of another type makes the cast throw InvalidCastException.
            if (parameter == null)
            {
                if (canExecute != null)
                {
                    return canExecute(default(T));
                }
            }
            else
            {
                if (canExecute != null)
                {
                    return canExecute((T)parameter);
                }
            }

            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public void Execute(object parameter)
        {
            // Unlike CanExecute, null is cast directly here. That yields null for a reference type
            // T but throws for a non-nullable value type T.
            execute((T)parameter);
        }
    }
}
