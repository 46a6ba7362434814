/*
 * Gives each test a fresh temporary folder, removed in Dispose. It also supplies helpers to build
 * connection strings, migration definitions and a MigrationService over files in that folder.
 * Scripts come from an in-memory dictionary keyed by "path.file", through TestScriptLoader, which
 * records every name requested. TestLogger keeps only the exceptions passed to LogError, so tests
 * can compare them with what was thrown. The provider, result and action handler classes expose
 * fixed inputs and record calls for assertions.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Text;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Storage.SQLite.Implementation;
using QuareFen.Storage.SQLite.Migrations;
using QuareFen.Storage.SQLite.Migrations.ResultHandling;

namespace QuareFen.Storage.SQLite.Tests;

/// <summary>A temporary folder of database files, and the scripts the tests migrate with.</summary>
public abstract class DatabaseTest : IDisposable
{
    /// <summary>
    /// 1.sql creates Item and 2.sql inserts two rows, so a full run leaves version 2 with two rows.
    /// </summary>
    protected static readonly Migration[] Chain = [new Migration(0, 1, "M", "1.sql"), new Migration(1, 2, "M", "2.sql")];

    /// <summary>
    /// Created per instance, so each test gets its own files.
    /// </summary>
    protected readonly string folder = Directory.CreateTempSubdirectory().FullName;
    protected readonly TestLogger logger = new();
    protected readonly TestScriptLoader loader = new(new Dictionary<string, string>
    {
        ["M.1.sql"] = "CREATE TABLE Item (Id INTEGER PRIMARY KEY, Name TEXT NOT NULL);",
        ["M.2.sql"] = "INSERT INTO Item (Name) VALUES ('a'), ('b');",
        ["M.both.sql"] = "CREATE TABLE Item (Id INTEGER PRIMARY KEY, Name TEXT NOT NULL); INSERT INTO Item (Name) VALUES ('c');",
        ["M.bad.sql"] = "CREATE TABLE Broken (Id INTEGER); INSERT INTO Missing VALUES (1);",
    });

    protected string ConnectionString(string fileName, bool readOnly = false)
    {
        // All options except ReadOnly keep their defaults.
        return new ConnectionStringBuilder().GetConnectionString(
            Path.Combine(this.folder, fileName), new ConnectionOptions { ReadOnly = readOnly });
    }

    protected DatabaseDefinition Define(string fileName, params Migration[] migrations)
    {
        // Every definition shares this.loader, so Requested gathers names across all of a test's
        // migrations.
        return new DatabaseDefinition(this.ConnectionString(fileName), new TestMigrations(migrations), this.loader);
    }

    protected MigrationService Service()
    {
        return new MigrationService(new SQLiteDbMigrationConnectionProvider(), this.logger);
    }

    /// <summary>
    /// A new connection per call sees only committed state. ExecuteScalar returns SQLite integers
    /// as long, so tests compare with 1L or 2L, and it returns null for statements with no rows.
    /// </summary>
    protected static object Scalar(string connectionString, string sql)
    {
        using (var connection = new SQLiteConnection(connectionString))
        {
            connection.Open();
            using (var command = new SQLiteCommand(sql, connection))
            {
                return command.ExecuteScalar();
            }
        }
    }

    public void Dispose()
    {
        Directory.Delete(this.folder, true);
    }
}

public class TestLogger : ILogger
{
    public List<Exception> Errors { get; } = new();

    public void LogInfo(string message)
    {
    }

    public void LogError(string message, Exception exception)
    {
        // The message is dropped. Only the exception is kept, for identity checks.
        this.Errors.Add(exception);
    }
}

public class TestMigrations(params Migration[] migrations) : IMigrationsDefinition
{
    public IReadOnlyList<Migration> GetMigrations()
    {
        return migrations;
    }
}

public class TestScriptLoader(Dictionary<string, string> scripts) : MigrationsScriptLoaderFromStreamBase
{
    public List<string> Requested { get; } = new();

    protected override Stream GetScriptStream(string resourceName)
    {
        // The name is recorded before lookup, so missing resources are also listed.
        this.Requested.Add(resourceName);
        return scripts.TryGetValue(resourceName, out var script) ? new MemoryStream(Encoding.UTF8.GetBytes(script)) : null;
    }
}

public class TestDefinitionsProvider(params IDatabaseDefinition[] definitions) : DatabaseDefinitionsProviderBase
{
    public override IReadOnlyList<IDatabaseDefinition> GetDatabaseDefinitions()
    {
        return definitions;
    }
}

/// <summary>
/// Adds nothing to the base and only exposes its constructor.
/// </summary>
public class TestResultHandler(ILogger logger, params IMigrationActionHandler[] handlers)
    : MigrationResultHandlerBase(logger, handlers);

public class TestActionHandler(bool canExecute, bool fails = false) : IMigrationActionHandler
{
    public List<MigrationResult> Executed { get; } = new();

    public bool CanExecute(MigrationResult migrationResult)
    {
        return canExecute;
    }

    public void Execute(MigrationResult migrationResult)
    {
        // The call is recorded before any throw, so Executed shows attempts that failed.
        this.Executed.Add(migrationResult);
        if (fails)
        {
            throw new InvalidOperationException("handler failed");
        }
    }
}
