// Stand-in for AsyncAwaitBestPractices.MVVM's IAsyncCommand (not served here): an ICommand whose work is a Task.
using System.Threading.Tasks;
using System.Windows.Input;

namespace AsyncAwaitBestPractices.MVVM
{
    public interface IAsyncCommand : ICommand
    {
        /// <summary>
        /// Runs the command's work and returns its task.
        /// </summary>
        Task ExecuteAsync();

        /// <summary>
        /// Raises <see cref="ICommand.CanExecuteChanged"/> so that bound controls query <see cref="ICommand.CanExecute"/> again.
        /// </summary>
        void RaiseCanExecuteChanged();
    }
}
