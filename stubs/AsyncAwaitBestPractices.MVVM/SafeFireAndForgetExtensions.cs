// Stand-in for AsyncAwaitBestPractices' SafeFireAndForget (not served here): awaits a task without blocking and hands its exception to a handler.
using System;
using System.Threading.Tasks;

namespace AsyncAwaitBestPractices
{
    public static class SafeFireAndForgetExtensions
    {
        /// <summary>
        /// Lets the task run on without awaiting it at the call site. If it fails, <paramref name="onException"/>
        /// receives the exception; with no handler the exception is rethrown, as an unobserved failure should be.
        /// </summary>
        public static void SafeFireAndForget(this Task task, Action<Exception> onException = null, bool continueOnCapturedContext = false)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            AwaitAndHandle(task, onException, continueOnCapturedContext);
        }

        private static async void AwaitAndHandle(Task task, Action<Exception> onException, bool continueOnCapturedContext)
        {
            try
            {
                await task.ConfigureAwait(continueOnCapturedContext);
            }
            catch (Exception ex) when (onException != null)
            {
                onException(ex);
            }
        }
    }
}
