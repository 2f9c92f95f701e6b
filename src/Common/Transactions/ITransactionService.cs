using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Threading;
using System.Threading.Tasks;

namespace Keysight.XFramework.Common.Transactions
{
    /// <summary>
    /// Natural interface to the transaction system
    /// </summary>
    public interface ITransactionService
    {
        /// <summary>
        /// Begins a transaction of a given option with a delegate that generates the description on demand
        /// </summary>
        Transaction BeginTransaction(TransactionOption option, Func<string> description);

        /// <summary>
        /// Begins a transaction of a given option with a message that explains the operation
        /// </summary>
        Transaction BeginTransaction(TransactionOption option, Func<string> description, CancellationTokenSource cancellationTokenSource);

        /// <summary>
        /// Performs a parallel for each on a collection with a single transaction model watching all operations
        /// </summary>
        ParallelLoopResult ParallelForEach<T>(IEnumerable<T> collection, Action<T> action);

        /// <summary>
        /// Reliable threading API that listens for exceptions and properly initializes new threads
        /// </summary>
        void RunInNewThread(Action action);

        /// <summary>
        /// Cancels undo actions/transaction
        /// </summary>
        void CancelUndo();

        /// <summary>
        /// Gets the active transaction
        /// </summary>
        Transaction ActiveTransaction { get; }
        
        /// <summary>
        /// Undo unit currently collecting changes, if any.
        /// </summary>
        IUndoUnit ActiveUndoUnit { get; }
        
        /// <summary>
        /// Tracking APIs that instrument a given unit of work (generally a transaction) and decide what work needs to be undone/redone
        /// </summary>
        void TrackChange(IModel model);
        void TrackChange(ISetting setting);

        /// <summary>
        /// Queries changes
        /// </summary>
        bool HasChanges(IModel model, bool includeChildModels);
        bool HasChanges(IEnumerable<ISetting> settings);
        bool HasChange(ISetting setting);

        /// <summary>
        /// Queries tracked changes on models and models of settings
        /// </summary>
        ITrackedChanges GetChanges(IModel model);
    }
}
