/*
 * A single undo or redo entry, exposing only its description.
 */
namespace Keysight.XFramework.Common.Transactions
{
    public interface IUndoUnit
    {
        string Description { get; }
    }
}
