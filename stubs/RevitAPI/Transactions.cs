// Stand-in for the Revit API's transactions and failure handling (Autodesk.Revit.DB, RevitAPI.dll; not served here): transactions track their status; a commit hands the failures a test queues to the preprocessor.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum TransactionStatus
    {
        Uninitialized,
        Started,
        RolledBack,
        Committed,
        Pending,
        Error,
    }

    public class Transaction : IDisposable
    {
        private FailureHandlingOptions failureHandlingOptions = new FailureHandlingOptions();
        private TransactionStatus status = TransactionStatus.Uninitialized;

        public Transaction(Document document)
        {
            Document = document;
        }

        public Transaction(Document document, string name)
            : this(document)
        {
            Name = name;
        }

        public Document Document { get; }

        public string Name { get; private set; }

        /// <summary>Warnings the next commit reports to the failures preprocessor (a test queues them).</summary>
        public static List<FailureMessageAccessor> PendingWarnings { get; } = new List<FailureMessageAccessor>();

        /// <summary>
        /// Start moves to Started from any status here, even after a commit or rollback; the Revit
        /// API throws if the transaction has already been started.
        /// </summary>
        public TransactionStatus Start() => status = TransactionStatus.Started;

        public TransactionStatus Start(string transactionName)
        {
            Name = transactionName;
            return Start();
        }

        public bool HasStarted() => status != TransactionStatus.Uninitialized;

        public bool HasEnded() => status == TransactionStatus.Committed || status == TransactionStatus.RolledBack;

        public TransactionStatus Commit()
        {
            if (status != TransactionStatus.Started)
            {
                // This is System.InvalidOperationException, while the Revit API throws
                // Autodesk.Revit.Exceptions.InvalidOperationException.
                throw new InvalidOperationException("The transaction has not been started.");
            }

            if (failureHandlingOptions.Preprocessor != null && PendingWarnings.Count > 0)
            {
                var accessor = new FailuresAccessor(PendingWarnings.ToList());
                // The preprocessor's returned result is ignored and the commit still goes ahead;
                // in Revit, ProceedWithRollBack rolls the transaction back.
                failureHandlingOptions.Preprocessor.PreprocessFailures(accessor);
                PendingWarnings.Clear();
            }

            return status = TransactionStatus.Committed;
        }

        public TransactionStatus RollBack() => status = TransactionStatus.RolledBack;

        public FailureHandlingOptions GetFailureHandlingOptions() => failureHandlingOptions;

        public void SetFailureHandlingOptions(FailureHandlingOptions options) => failureHandlingOptions = options;

        public void Dispose()
        {
            if (status == TransactionStatus.Started)
            {
                RollBack();
            }
        }
    }

    public class TransactionGroup : IDisposable
    {
        private TransactionStatus status = TransactionStatus.Uninitialized;

        public TransactionGroup(Document document)
        {
        }

        public TransactionGroup(Document document, string name)
        {
        }

        public TransactionStatus Start() => status = TransactionStatus.Started;

        public TransactionStatus RollBack() => status = TransactionStatus.RolledBack;

        /// <summary>
        /// Disposing does nothing in this stub, whereas Revit rolls back a group that was started
        /// and not ended.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class FailureHandlingOptions
    {
        internal IFailuresPreprocessor Preprocessor { get; private set; }

        public bool ClearAfterRollback { get; private set; }

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor)
        {
            Preprocessor = preprocessor;
            return this;
        }

        public FailureHandlingOptions SetClearAfterRollback(bool clear)
        {
            ClearAfterRollback = clear;
            return this;
        }
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public enum FailureProcessingResult
    {
        Continue,
        ProceedWithCommit,
        ProceedWithRollBack,
        WaitForUserInput,
    }

    public class FailuresAccessor
    {
        private readonly List<FailureMessageAccessor> messages;

        public FailuresAccessor(List<FailureMessageAccessor> messages)
        {
            this.messages = messages;
        }

        public IList<FailureMessageAccessor> GetFailureMessages() => messages;

        /// <summary>
        /// This clears every message, errors included; the Revit API deletes only the warnings.
        /// </summary>
        public void DeleteAllWarnings() => messages.Clear();
    }

    public class FailureMessageAccessor
    {
        private readonly string description;
        private readonly ICollection<ElementId> failingElementIds;

        public FailureMessageAccessor(string description, ICollection<ElementId> failingElementIds)
        {
            this.description = description;
            this.failingElementIds = failingElementIds;
        }

        public string GetDescriptionText() => description;

        public ICollection<ElementId> GetFailingElementIds() => failingElementIds;
    }
}
