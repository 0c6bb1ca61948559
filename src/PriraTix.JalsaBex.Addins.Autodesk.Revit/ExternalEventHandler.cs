/*
 * Runs callers' work against a UIApplication through a Revit ExternalEvent. Callers enqueue an
 * action paired with a ManualResetEvent, and a dedicated thread polls every 100 ms and raises the
 * external event whenever it is not already pending and the queue has items. Revit then calls
 * Execute, which dequeues and runs one action and signals its event. syncRoot guards
 * externalEvent, which the polling thread shares with Suspend, Resume, Dispose and
 * EnsureExternalEventAvailable. EnqueueOperationAsync wraps the wait in Task.Run, returning the
 * result or rethrowing the action's exception.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit
{
    /// <summary>
    ///     Responsible for enqueueing operations within the Revit execution context safely.
    /// </summary>
    public sealed class ExternalEventHandler : IExternalEventHandler, IDisposable
    {
        /// <summary>
        ///     Flag to indicate that the task is about to be terminated.
        /// </summary>
        private bool isDisposing;

        /// <summary>
        /// Polling thread created in the constructor; as a default foreground thread it keeps
        /// running until Dispose signals quitManualResetEvent.
        /// </summary>
        private readonly Thread thread;
        /// <summary>
        /// EnterScope returns a disposable scope, so each using block holds the lock until it ends.
        /// </summary>
        private readonly Lock syncRoot = new();
        /// <summary>
        /// Each action is paired with the event that Execute sets once the action finishes or
        /// throws.
        /// </summary>
        private readonly 
            ConcurrentQueue<Tuple<Action<UIApplication>, ManualResetEvent>> pendingActions = new();

        /// <summary>
        /// Setting this ends the polling loop on its next wait.
        /// </summary>
        private readonly ManualResetEvent quitManualResetEvent = new(false);
        /// <summary>
        /// Null while suspended or after Dispose, which makes the polling loop skip raising.
        /// </summary>
        private ExternalEvent? externalEvent;

        public ExternalEventHandler()
        {
            externalEvent = ExternalEvent.Create(this);
            thread = new Thread(CheckForPendingOperations);
            thread.Start();
        }

        /// <summary>
        /// Queued actions stay queued while suspended; a later EnqueueOperation recreates the event
        /// through EnsureExternalEventAvailable.
        /// </summary>
        public void Suspend()
        {
            if (isDisposing)
            {
                return;
            }

            using (syncRoot.EnterScope())
            {
                externalEvent?.Dispose();
                externalEvent = null;
            }
        }

        public void Resume()
        {
            if (isDisposing)
            {
                return;
            }

            using (syncRoot.EnterScope())
            {
                externalEvent ??= ExternalEvent.Create(this);
            }
        }

        public void Dispose()
        {
            // Set before taking the lock so Suspend, Resume, Execute and EnqueueOperation return
            // early from now on.
            isDisposing = true;

            using (syncRoot.EnterScope())
            {
                externalEvent?.Dispose();
                externalEvent = null;
            }

            quitManualResetEvent.Set();
            // Waits at most 5 seconds for the loop to exit, then returns regardless.
            thread.Join(5000);
        }

        public void Execute(UIApplication app)
        {
            if (isDisposing)
            {
                return;
            }

            // Runs one action per call; remaining items wait for the poller to raise the event
            // again.
            if (pendingActions.TryDequeue(out var enqueuedAction))
            {
                var action = enqueuedAction.Item1;
                var resultManualResetEvent = enqueuedAction.Item2;
                using (new SynchronizationContextOverride<DispatcherSynchronizationContext>())
                {
                    try
                    {
                        using var dbTransaction = new RevitExecutionScope(app);
                        action?.Invoke(app);
                    }
                    finally
                    {
                        // The finally releases waiters even when the action throws; the exception
                        // then continues out of Execute.
                        resultManualResetEvent.Set();
                    }
                }
            }
        }

        public string GetName()
        {
            return "Telrevex Konekt Synchronization Context";
        }

        private void CheckForPendingOperations()
        {
            // WaitOne returns true only when quit is signalled; otherwise it times out every 100
            // ms and the body runs.
            while (!quitManualResetEvent.WaitOne(TimeSpan.FromMilliseconds(100)))
            {
                try
                {
                    using (syncRoot.EnterScope())
                    {
                        if (externalEvent == null)
                        {
                            // continue leaves the using block, so the lock is released before the
                            // next wait.
                            continue;
                        }

                        // If there's stuck in ExternalEvent - clear pending it's queue
                        if (!externalEvent.IsPending && !pendingActions.IsEmpty)
                        {
                            // Raising only when not pending means one Execute per raise; with
                            // three queued actions, draining them takes about three poll ticks.
                            externalEvent.Raise();
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        ///     Raises the external event in the Revit main thread.
        /// </summary>
        /// <param name="func">The function to run inside a IExternalEventHandler.</param>
        /// <returns></returns>
        public WaitHandle EnqueueOperation(Action<UIApplication> func)
        {
            // Three paths: after disposal the handle is set without running func; inside an active
            // RevitExecutionScope func runs synchronously on the calling thread; otherwise it is
            // queued.
            var resultManualResetEvent = new ManualResetEvent(false);

            if (isDisposing)
            {
                resultManualResetEvent.Set();
            }
            else if (RevitExecutionScope.IsActive)
            {
                // Execute directly when there's observed any previously wrapped RevitExecutionScope.
                // We don't support double-nested RevitExecutionScope yet, we don't store UIApplication anywhere in another manner.
                func.Invoke(RevitExecutionScope.Current.UiApplication);
                // On the inline path an exception from func propagates to the caller before this
                // event is set.
                resultManualResetEvent.Set();
            }
            else
            {
                // Recreates the external event if Suspend removed it, so the queued action can
                // still run.
                EnsureExternalEventAvailable();
                pendingActions.Enqueue(new Tuple<Action<UIApplication>, ManualResetEvent>(func, resultManualResetEvent));
            }

            return resultManualResetEvent;
        }

        /// <summary>
        /// Invoke external event operation from async/await cascade.
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="func"></param>
        /// <param name="argValue"></param>
        /// <returns></returns>
        /// <exception cref="TimeoutException"></exception>
        public async Task<TResult?> EnqueueOperationAsync<TResult, TArg>(Func<UIApplication, TArg, TResult> func,
            TArg argValue)
        {
            // Task.Run keeps the blocking wait below off the caller's thread.
            return await Task.Run(() =>
            {
                TResult? result = default;
                ExceptionDispatchInfo? error = null;

                // result and error are written on Revit's side through the closure and read only
                // after the handle is signalled.
                var operationCompleted = EnqueueOperation((_) =>
                {
                    try
                    {
                        result = func(_, argValue);
                    }
                    catch (Exception ex)
                    {
                        error = ExceptionDispatchInfo.Capture(ex);
                    }
                });

                // Throws TimeoutException if the action has not finished within ten minutes.
                if (!operationCompleted.WaitOne(TimeSpan.FromMinutes(10)))
                {
                    throw new TimeoutException();
                }

                // Rethrows the captured exception with its original stack trace.
                error?.Throw();
                return result;
            });
        }

        private void EnsureExternalEventAvailable()
        {
            using (syncRoot.EnterScope())
            {
                // After disposal no event is created, so an action queued then never runs.
                if (!isDisposing)
                {
                    externalEvent ??= ExternalEvent.Create(this);
                }
            }
        }
    }
}
