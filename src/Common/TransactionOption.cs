/*
 * Options chosen when a transaction begins, from read-only through deserialize.
 */
namespace Keysight.XFramework.Common
{
    public enum TransactionOption
    {
        ReadOnly,
        Edit,
        CannotUndo,
        OpenUndoUnit,
        Reset,
        Deserialize
    }
}
