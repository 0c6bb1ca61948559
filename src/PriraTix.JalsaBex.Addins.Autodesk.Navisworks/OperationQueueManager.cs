/*
 * Queues actions from any thread and runs them one per ExecuteNextOperation call, in enqueue
 * order. Each caller gets a wait handle that is set after its action has run. The caller can block
 * on it until whichever thread calls ExecuteNextOperation reaches that action.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks
{
    public class OperationQueueManager
    {
        private readonly ConcurrentQueue<Tuple<Action, ManualResetEvent>> operations;

        public OperationQueueManager()
        {
            operations = new ConcurrentQueue<Tuple<Action, ManualResetEvent>>();
        }

        public WaitHandle EnqueueOperation(Action action)
        {
            var waitHandle = new ManualResetEvent(false);
            operations.Enqueue(new Tuple<Action, ManualResetEvent>(action, waitHandle));
            return waitHandle;
        }

        public void ExecuteNextOperation()
        {
            Tuple<Action, ManualResetEvent> operationItem;
            // An empty queue makes this call do nothing, so it can be polled repeatedly.
            if (operations.TryDequeue(out operationItem))
            {
                var operation = operationItem.Item1;
                var manualResetEvent = operationItem.Item2;
                try
                {
                    operation.Invoke();
                }
                finally
                {
                    // Set in finally so waiters wake even if the action throws; the exception
                    // still reaches this method's caller.
                    manualResetEvent.Set();
                }
            }
        }
    }
}
