/*
 * Connection that the migration service uses to read and set the stored version, prepare fresh
 * databases and run scripts in a transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace QuareFen.Storage.SQLite.Migrations;

public interface IDbMigrationConnection : IDisposable
{
    void PrepareEmptyDatabase();
    int GetDbVersion();

    void ExecuteScripts(IEnumerable<string> scripts, IDbTransaction transaction);

    void UpdateDbVersion(int newVersion, IDbTransaction transaction);

    IDbTransaction BeingTransaction();
}
