using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
// ReSharper disable InlineOutVariableDeclaration

namespace PriraTix.JalsaBex.Addins.Common.Services;

public class OperationQueueManager
{
    /// <summary>
    /// Each queued action is paired with the event that is set once that action has run, whether it
    /// succeeded or threw.
    /// </summary>
    private readonly ConcurrentQueue<Tuple<Action, ManualResetEvent>> operations;

    public OperationQueueManager()
    {
        operations = new ConcurrentQueue<Tuple<Action, ManualResetEvent>>();
    }

    /// <summary>
    /// Used to enqueue an operation which is not ensured to be processes on the main thread.
    /// Doesn't return anything.
    /// </summary>
    /// <param name="action">The action to process</param>
    /// <returns>A Manual Reset Event to wait for. If returned event never waited on it could cause a memory leak.</returns>
    public WaitHandle EnqueueOperation(Action action)
    {
        var handle = new ManualResetEvent(false);
        operations.Enqueue(new Tuple<Action, ManualResetEvent>(action, handle));
        return handle;
    }

    /// <summary>
    /// Enqueues an operation which is not ensured to be run on the main thread. The operation should return a value.
    /// </summary>
    /// <typeparam name="TResult">The result type of the operation</typeparam>
    /// <typeparam name="TArg">The input parameter type</typeparam>
    /// <param name="func">The function which is to be processed</param>
    /// <param name="argValue">The input parameters</param>
    /// <returns>Returns a task with the given return value.</returns>
    public async Task<TResult> EnqueueOperationAsyncTask<TResult, TArg>(Func<TArg, TResult> func, TArg argValue)
    {
        // The wait runs on a thread-pool thread, so the caller's thread is not blocked while the
        // queue is waiting to be processed.
        return await Task.Run(() =>
        {
            var returnValue = default(TResult);
            ExceptionDispatchInfo error = null;
            EnqueueOperation(() =>
            {
                try
                {
                    returnValue = func(argValue);
                }
                catch (Exception ex)
                {
                    // The exception is captured before the handle is set, so the waiting task can
                    // rethrow it with its original stack trace. The rethrow also lets it leave
                    // ExecuteNextOperation.
                    error = ExceptionDispatchInfo.Capture(ex);
                    throw;
                }
            }).WaitOne();

            // This runs only after WaitOne, so the result and the error are read after the queued
            // action has finished.
            error?.Throw();
            return returnValue;
        });
    }

    /// <summary>
    /// Runs at most one queued operation per call and does nothing when the queue is empty.
    /// </summary>
    public void ExecuteNextOperation()
    {
        if (operations.TryDequeue(out var operation))
        {
            var action = operation.Item1;
            var handle = operation.Item2;

            try
            {
                action();
            }
            finally
            {
                // Set in finally so a waiter wakes even when the action throws.
                handle.Set();
            }
        }
    }
}
