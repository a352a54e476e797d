global using DbTransactionHandle = DbTransaction;
using System.Data.OleDb;

/// <summary>A database transaction begun by MyConnect.BeginTransaction; the queries run in it.</summary>
public class DbTransaction
{
    public OleDbTransaction Transaction { get; set; }

    public OleDbTransaction GetTransaction()
    {
        return Transaction;
    }
}
