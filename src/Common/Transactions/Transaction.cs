namespace Keysight.XFramework.Common.Transactions
{
    /// <summary>
    /// A unit of work begun by ITransactionService.BeginTransaction.
    /// </summary>
    public class Transaction
    {
    }
}
