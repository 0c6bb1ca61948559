using System.Windows.Input;

namespace PriraTix.JalsaBex.Addins.Common.Extensions;

public static class CommandExtensions
{
    /// <summary>Executes the command if it can execute with <paramref name="parameter"/>; returns whether it did.</summary>
    public static bool ExecuteIfAvailable(this ICommand command, object parameter = null)
    {
        // A null command counts as unavailable, so callers need no null check.
        if (command is null || !command.CanExecute(parameter))
        {
            return false;
        }

        command.Execute(parameter);
        return true;
    }
}
