using System.Windows.Input;

namespace PriraTix.JalsaBex.Addins.Common.Extensions;

public static class CommandExtensions
{
    /// <summary>Executes the command when it can execute with this parameter.</summary>
    public static void ExecuteIfAvailable(this ICommand command, object parameter)
    {
        if (command.CanExecute(parameter))
        {
            command.Execute(parameter);
        }
    }
}
