/*
 * Wraps a parameterless action as a WPF ICommand, with an optional predicate deciding whether it
 * can run. WPF's CommandManager requery events drive re-evaluation, rather than the command
 * itself.
 */
using System;
using System.Windows.Input;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    // Taken from here, with minor modifications https://docs.microsoft.com/en-us/dotnet/framework/wpf/advanced/commanding-overview
    public class RelayCommand : ICommand
    {
        private readonly Predicate<object> canExecute;
        private readonly Action execute;

        public RelayCommand(Action execute) : this(execute, null)
        { 
        }

        public RelayCommand(Action execute, Predicate<object> canExecute)
        {
            _ = execute ?? throw new System.ArgumentNullException(nameof(execute));

            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // A parameter whose text parses as a boolean, such as true or "False", is converted to
            // bool before it reaches the predicate. Any other parameter, including null, is passed
            // as null. Without a predicate the command is always enabled.
            if (parameter != null && bool.TryParse(parameter.ToString(), out bool x))
            {
                if (canExecute != null)
                {
                    return canExecute(Convert.ToBoolean(parameter));
                }
            }
            else
            {
                if (canExecute != null)
                {
                    return canExecute(null);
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
            execute();
        }
    }
}
