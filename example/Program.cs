/*
 * Takes a database path from the first argument and builds a connection string with default
 * options. It migrates that one database through MigrationsExecutor, loading scripts from
 * resources embedded in this assembly. It then opens a linq2db DataConnection on the same
 * connection string and prints each Item row in Id order. Migration has to finish before the table
 * is read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.DataProvider.SQLite;
using LinqToDB.Mapping;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Storage.SQLite.Implementation;
using QuareFen.Storage.SQLite.Migrations;

namespace QuareFen.Storage.SQLite.Example;

// Usage: dotnet run --project example -- PATH
public static class Program
{
    public static void Main(string[] args)
    {
        // With no argument, args[0] throws IndexOutOfRangeException before anything is opened.
        var connectionString = new ConnectionStringBuilder().GetConnectionString(args[0], ConnectionOptions.Default);
        var migrationService = new MigrationService(new SQLiteDbMigrationConnectionProvider(), new ConsoleLogger());
        new MigrationsExecutor(migrationService, new ExampleDefinitionsProvider(connectionString)).Migrate();

        // The lambda captures the migrated connection string, so the query reads the database that
        // was just brought up to date.
        var contextFactory = new DbContextFactory<DataConnection>(
            () => new DataConnection(new DataOptions().UseSQLite(connectionString, SQLiteProvider.System)));
        using (var dataConnection = contextFactory.Create())
        {
            foreach (var item in dataConnection.GetTable<Item>().OrderBy(i => i.Id))
            {
                Console.WriteLine($"{item.Id}: {item.Name}");
            }
        }
    }
}

/// <summary>
/// Maps rows of the "Item" table for linq2db, with Id as the key used for ordering.
/// </summary>
[Table("Item")]
public class Item
{
    [PrimaryKey]
    public int Id { get; set; }

    [Column]
    public string Name { get; set; }
}

public class ConsoleLogger : ILogger
{
    public void LogInfo(string message)
    {
        Console.WriteLine(message);
    }

    public void LogError(string message, Exception exception)
    {
        Console.Error.WriteLine($"{message}: {exception}");
    }
}

public class ExampleMigrations : IMigrationsDefinition
{
    /// <summary>
    /// The loader gets resource names by joining this path and a file name with a dot, as the tests
    /// show with "M" and "2.sql" giving "M.2.sql".
    /// </summary>
    private const string ResourcesPath = "QuareFen.Storage.SQLite.Example.Migrations";

    public IReadOnlyList<Migration> GetMigrations()
    {
        // Steps chain 0→1→2, so a new database runs 1.sql then 2.sql and ends at version 2.
        return [new Migration(0, 1, ResourcesPath, "1.sql"), new Migration(1, 2, ResourcesPath, "2.sql")];
    }
}

public class ExampleDefinitionsProvider(string connectionString) : DatabaseDefinitionsProviderBase
{
    public override IReadOnlyList<IDatabaseDefinition> GetDatabaseDefinitions()
    {
        return [new DatabaseDefinition(connectionString, new ExampleMigrations(), new EmbeddedScriptLoader())];
    }
}

public class EmbeddedScriptLoader : MigrationsScriptLoaderFromStreamBase
{
    protected override Stream GetScriptStream(string resourceName)
    {
        // GetManifestResourceStream returns null for an unknown name, and the tests show the base
        // loader then throws ArgumentException.
        return typeof(Program).Assembly.GetManifestResourceStream(resourceName);
    }
}
