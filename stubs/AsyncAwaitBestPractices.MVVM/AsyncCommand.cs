// Stand-in for AsyncAwaitBestPractices.MVVM's AsyncCommand (not served here): runs a Func<Task> from ICommand.Execute, handing failures to onException.
using System;
using System.Threading.Tasks;

namespace AsyncAwaitBestPractices.MVVM
{
    public class AsyncCommand : IAsyncCommand
    {
        private readonly Func<Task> execute;
        private readonly Func<object, bool> canExecute;
        private readonly Action<Exception> onException;
        private readonly bool continueOnCapturedContext;

        /// <param name="execute">The work the command runs.</param>
        /// <param name="canExecute">Whether the command can run for a parameter; null means always.</param>
        /// <param name="onException">Receives the exception when the work started by <see cref="Execute"/> fails.</param>
        /// <param name="continueOnCapturedContext">Whether the exception handler runs on the captured context.</param>
        public AsyncCommand(Func<Task> execute, Func<object, bool> canExecute = null, Action<Exception> onException = null, bool continueOnCapturedContext = false)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
            this.onException = onException;
            this.continueOnCapturedContext = continueOnCapturedContext;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        public Task ExecuteAsync()
        {
            return execute();
        }

        /// <summary>
        /// Starts the work without waiting for it; a failure goes to the onException handler.
        /// </summary>
        public void Execute(object parameter)
        {
            Task task;
            try
            {
                task = ExecuteAsync();
            }
            catch (Exception ex) when (onException != null)
            {
                // A synchronous throw before the work's first await.
                onException(ex);
                return;
            }

            task.SafeFireAndForget(onException, continueOnCapturedContext);
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
