using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SQLite;

namespace QuareFen.Storage.SQLite.Migrations;

/// <summary>
/// Connection wrapper to allow operating a connection independently of the underlying DB engine.
/// <see cref="System.Data.Common.DbConnection"/>
/// </summary>
internal class SQLiteDbMigrationConnection : IDbMigrationConnection
{
    private readonly SQLiteConnection connection;
    private bool disposed;

    internal SQLiteDbMigrationConnection(SQLiteConnection connection)
    {
        // The wrapper owns this connection and disposes it along with itself.
        this.connection = connection ?? throw new ArgumentNullException(nameof(connection));
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Must run with no transaction open on this connection, because VACUUM fails inside one.
    /// </summary>
    public void PrepareEmptyDatabase()
    {
        // Incremental auto-vac allows us to purge deleted pages using PRAGMA incremental_vacuum or PRAGMA vacuum.
        // using PRAGMA auto_vacuum = incremental || full
        // note that the default is 'none' (0) and can be changed directly on an empty database, so if you first create and then
        // initialize the PRAGMA, you should run a vacuum (delete & recreate the file). Hence, we changed the default for new databases.
        // https://sqlite.org/pragma.html#pragma_auto_vacuum
        using (var command = new SQLiteCommand(this.connection))
        {
            // auto_vacuum works on existing database also
            command.CommandText = "PRAGMA auto_vacuum=incremental;";
            command.ExecuteNonQuery();

            // vacuum must run after initialization of auto_vacuum, to delete/recreate file
            command.CommandText = "VACUUM;";
            command.ExecuteNonQuery();
        }
    }

    public int GetDbVersion()
    {
        // Set and read db version: https://www.sqlite.org/pragma.html#pragma_schema_version
        using (var command = new SQLiteCommand("PRAGMA user_version;", this.connection))
        {
            // SQLite returns user_version as a boxed long, so the unbox must name long before
            // narrowing or the cast throws InvalidCastException.
            return (int)(long)command.ExecuteScalar();
        }
    }

    public void ExecuteScripts(IEnumerable<string> scripts, IDbTransaction transaction)
    {
        // All scripts go into one command joined by newlines. The transaction must come from
        // BeingTransaction, since any other type is passed as null.
        using (var command = new SQLiteCommand(string.Join(Environment.NewLine, scripts.ToArray()),
                   this.connection, transaction as SQLiteTransaction))
        {            
            command.ExecuteNonQuery();
        }
    }

    public void UpdateDbVersion(int newVersion, IDbTransaction transaction)
    {
        // Set and read db version: https://www.sqlite.org/pragma.html#pragma_schema_version
        using (var command = new SQLiteCommand(
                   $"PRAGMA user_version = {newVersion};", this.connection, transaction as SQLiteTransaction))
        {
            command.ExecuteNonQuery();
        }
    }

    public IDbTransaction BeingTransaction()
    {
        // The caller must commit or roll back, because this class does not track the transaction.
        return this.connection.BeginTransaction();
    }

    protected virtual void Dispose(bool disposing)
    {
        // Repeated Dispose calls do nothing.
        if (this.disposed)
        {
            return;
        }

        // If disposing equals true, dispose all managed
        // and unmanaged resources.
        if (disposing)
        {
            // Release managed resources.
            this.connection.Dispose();
        }

        // Note disposing has been done.
        this.disposed = true;
    }
}
