/*
 * Contract for stepping through undo and redo history, either one step or to a given unit,
 * exposing both unit lists and an event raised when they change.
 */
using System;
using System.Collections.Generic;

namespace Keysight.XFramework.Common.Transactions
{
    public interface IUndoManager
    {
        void Undo();
        void Redo();
        void Undo(IUndoUnit undoUnit);
        void Redo(IUndoUnit undoUnit);
        IEnumerable<IUndoUnit> UndoUnits { get; }
        IEnumerable<IUndoUnit> RedoUnits { get; }
        IUndoUnit ActiveUndoUnit { get; }

        /// <summary>
        /// Occurs when the list of undo/redo actions changes.
        /// </summary>
        event EventHandler<EventArgs> UnitListsChanged;
    }
}
