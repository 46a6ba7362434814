using System;
using System.Data.SQLite;
using System.IO;
using QuareFen.Storage.SQLite.Migrations;
using Xunit;

namespace QuareFen.Storage.SQLite.Tests;

public class MigrationTests : DatabaseTest
{
    [Fact]
    public void MigrateToLatestAppliesChainOnceOnNewDatabase()
    {
        var definition = this.Define("a.db", Chain);

        var result = this.Service().MigrateToLatest(definition);

        // A new file starts at user_version 0, and the result reports schema "main" moving from 0
        // to 2.
        Assert.Equal(("main", 0, 2), (result.Schema, result.OldVersion, result.NewVersion));
        Assert.Equal(2L, Scalar(definition.GetConnectionString(), "PRAGMA user_version;"));
        // A new database is expected to end with auto_vacuum 2, which SQLite reports for
        // incremental mode.
        Assert.Equal(2L, Scalar(definition.GetConnectionString(), "PRAGMA auto_vacuum;"));
        Assert.Equal(2L, Scalar(definition.GetConnectionString(), "SELECT COUNT(*) FROM Item;"));
        // Running again at the latest version yields null rather than a 2→2 result.
        Assert.Null(this.Service().MigrateToLatest(definition));
    }

    [Fact]
    public void MigrateToLatestStartsAtCurrentVersionAndTakesHighestTarget()
    {
        // This leaves a.db at version 1, so the full chain then runs only 2.sql and reports (1,
        // 2).
        this.Service().MigrateToLatest(this.Define("a.db", Chain[0]));

        var fromOne = this.Service().MigrateToLatest(this.Define("a.db", Chain));
        // From version 0 both 0→1 and 0→2 apply, and the 0→2 step is chosen. It runs both.sql,
        // which inserts one row 'c', so the count is 1. Running 1.sql then 2.sql would have given
        // 2.
        var skipping = this.Service().MigrateToLatest(this.Define("b.db", Chain[0], new Migration(0, 2, "M", "both.sql"), Chain[1]));

        Assert.Equal((1, 2), (fromOne.OldVersion, fromOne.NewVersion));
        Assert.Equal((0, 2), (skipping.OldVersion, skipping.NewVersion));
        Assert.Equal(1L, Scalar(this.ConnectionString("b.db"), "SELECT COUNT(*) FROM Item;"));
    }

    [Fact]
    public void FailingScriptIsLoggedRethrownAndRolledBack()
    {
        // bad.sql creates a table and then inserts into a missing one.
        var definition = this.Define("a.db", Chain[0], new Migration(1, 2, "M", "bad.sql"));

        var error = Assert.Throws<SQLiteException>(() => this.Service().MigrateToLatest(definition));

        Assert.Equal([error], this.logger.Errors);
        // Version 0 and an empty sqlite_master mean the successful 1.sql step is undone as well,
        // so the whole run rolls back.
        Assert.Equal(0L, Scalar(definition.GetConnectionString(), "PRAGMA user_version;"));
        Assert.Equal(0L, Scalar(definition.GetConnectionString(), "SELECT COUNT(*) FROM sqlite_master;"));
    }

    [Fact]
    public void MissingStepThrows()
    {
        // No step starts at version 1, so the chain breaks after 0→1.
        var definition = this.Define("a.db", Chain[0], new Migration(2, 3, "M", "2.sql"));

        Assert.Throws<InvalidOperationException>(() => this.Service().MigrateToLatest(definition));
    }

    [Fact]
    public void ScriptLoaderReadsNamedResource()
    {
        Assert.Equal("INSERT INTO Item (Name) VALUES ('a'), ('b');", this.loader.LoadScript(Chain[1]));
        // A migration with no file name loads as an empty string and asks for no resource. That is
        // why Requested lists only two names.
        Assert.Equal("", this.loader.LoadScript(new Migration(0, 1, "M")));
        // A name absent from the dictionary gives a null stream, and the loader raises
        // ArgumentException.
        Assert.Throws<ArgumentException>(() => this.loader.LoadScript(new Migration(0, 1, "M", "none.sql")));
        Assert.Equal(["M.2.sql", "M.none.sql"], this.loader.Requested);
    }

    [Fact]
    public void MigrationWithoutFileRaisesVersion()
    {
        // With no script, the step still raises user_version from 0 to 1.
        var definition = this.Define("a.db", new Migration(0, 1, "M"));

        this.Service().MigrateToLatest(definition);

        Assert.Equal(1L, Scalar(definition.GetConnectionString(), "PRAGMA user_version;"));
    }

    [Fact]
    public void ExecutorMigratesEveryDefinition()
    {
        var provider = new TestDefinitionsProvider(this.Define("a.db", Chain), this.Define("b.db", Chain));

        new MigrationsExecutor(this.Service(), provider).Migrate();

        Assert.Equal(2L, Scalar(this.ConnectionString("a.db"), "PRAGMA user_version;"));
        Assert.Equal(2L, Scalar(this.ConnectionString("b.db"), "PRAGMA user_version;"));
    }

    [Fact]
    public void ExecutorValidatesEveryDefinitionBeforeMigrating()
    {
        var provider = new TestDefinitionsProvider(
            this.Define("a.db", Chain), this.Define("b.db", Chain[0], new Migration(2, 3, "M", "2.sql")));

        // b.db's chain is invalid, and a.db was never created. So every definition is validated
        // before any file is opened.
        var error = Assert.Throws<InvalidOperationException>(() => new MigrationsExecutor(this.Service(), provider).Migrate());

        Assert.Contains("higher than 1", error.Message);
        Assert.False(File.Exists(Path.Combine(this.folder, "a.db")));
    }

    [Fact]
    public void ResultHandlerRunsApplicableHandlersAndLogsFailures()
    {
        // failing accepts but throws, skipped declines, and running accepts.
        var failing = new TestActionHandler(true, fails: true);
        var skipped = new TestActionHandler(false);
        var running = new TestActionHandler(true);
        var results = new[] { new MigrationResult("main", 0, 1), new MigrationResult("main", 1, 2) };

        new TestResultHandler(this.logger, failing, skipped, running).Execute(results);

        // failing still saw both results, so its exception does not stop later results. The two
        // logged errors are one per result.
        Assert.Equal(results, failing.Executed);
        Assert.Empty(skipped.Executed);
        Assert.Equal(results, running.Executed);
        Assert.Equal(2, this.logger.Errors.Count);
    }
}
