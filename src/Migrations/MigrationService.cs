using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Storage.SQLite.Migrations;

public class MigrationService(
    IDbMigrationConnectionProvider connectionProvider,
    ILogger logger) : IMigrationService
{
    protected readonly IDbMigrationConnectionProvider connectionProvider = connectionProvider;
    protected readonly ILogger logger = logger;
    /// <summary>
    /// Every result reports this schema, whatever Schema the individual migrations carry.
    /// </summary>
    private const string SchemaName = "main";

    /// <summary>
    /// Migrates the database identified by the 'connectionString' to the latest
    /// state defined by the specified definitions.
    /// </summary>
    /// <param name="databaseDefinition">
    /// The definitions containing all information necessary to migrate the database.
    /// </param>
    /// <returns>The result of the migration operation, or <see langword="null"/>
    /// if no migration was applied.</returns>
    public MigrationResult MigrateToLatest(IDatabaseDefinition databaseDefinition)
    {
        // Stays null when nothing needs applying, which callers read as no migration.
        MigrationResult result = null;
        var migrationsList = GetUnappliedMigrations(databaseDefinition);
        if (migrationsList.Any())
        {
            // A fresh connection is opened here, because the one used to read the version has
            // already been disposed.
            using (var connection = connectionProvider.CreateConnection(databaseDefinition.GetConnectionString()))
            {
                foreach (var migration in migrationsList)
                {
                    logger.LogInfo($"Migration to apply: {migration}");
                }

                ApplyMigrations(migrationsList, connection, databaseDefinition.GetScriptLoader());
            }

            // The list is a chain starting at the current version: for example, 2-3 then 3-5 gives
            // OldVersion 2 and NewVersion 5.
            result = new MigrationResult(SchemaName,
                migrationsList.Min(m => m.SourceVersion),
                migrationsList.Max(m => m.TargetVersion));

            logger.LogInfo($"Applied migrations from old version '{result.OldVersion}' " +
                           $"to new version '{result.NewVersion}'");
        }

        return result;
    }

    protected int GetLatestVersion(IDatabaseDefinition dbDefinition)
    {
        return dbDefinition.GetMigrationDefinitions().GetMigrations()
                                .Max(m => m.TargetVersion);
    }

    /// <summary>
    /// Updates the database version to the specified version applying all required migration scripts.
    /// </summary>
    /// <param name="migrationsToApply">Ordered list of migrations to apply.</param>
    /// <param name="connection">The connection to be used for executing commands.</param>
    /// <param name="migrationsScriptLoader">The strategy implementation to source the migration scripts.</param>
    private void ApplyMigrations(IReadOnlyList<Migration> migrationsToApply,
        IDbMigrationConnection connection, IMigrationsScriptLoader migrationsScriptLoader)
    {
        // All migrations run in one transaction, so a failing script leaves both schema and
        // version as they were.
        using (var transaction = connection.BeingTransaction())
        {
            try
            {
                var sqlBatch = migrationsToApply.Select(m => migrationsScriptLoader.LoadScript(m));

                // Scripts are executed only if at least one of them is non-empty, but the version
                // is updated either way.
                if (sqlBatch.Any(x => !string.IsNullOrEmpty(x)))
                {
                    connection.ExecuteScripts(sqlBatch, transaction);
                }

                var newVersion = migrationsToApply.Max(m => m.TargetVersion);
                // The version is written inside the same transaction, so it changes only if the
                // scripts commit.
                connection.UpdateDbVersion(newVersion, transaction);
                transaction.Commit();
            }
            catch (DbException ex)
            {
                logger.LogError("Error executing migration", ex);
                // Only DbException takes this explicit rollback path. It is rethrown so the caller
                // still sees the failure.
                transaction.Rollback();
                throw;
            }
        }
    }

    /// <summary>
    /// Determines the list of unapplied migrations ordered by version starting
    /// with the current database version.
    /// </summary>
    /// <param name="databaseDefinition">NOTE:
    /// When having multiple migration files for the same version, name them according to their DB engine.
    /// eg: for SQLite target migrations v.2: {QuareFen.Office.Storage.2.sqlite.sql}.
    /// Of course, you might want to clearly define the DB engine somewhere.
    /// </param>
    /// <exception cref="InvalidOperationException"></exception>
    private List<Migration> GetUnappliedMigrations(IDatabaseDefinition databaseDefinition)
    {
        int currentVersion;
        var ordered = new List<Migration>();
        IReadOnlyList<Migration> migrationDefinitions =
            databaseDefinition.GetMigrationDefinitions().GetMigrations();

        using (var connection = connectionProvider.CreateConnection(databaseDefinition.GetConnectionString()))
        {
            // Version 0 is treated as a fresh database, since that is the user_version of a newly
            // created SQLite file.
            currentVersion = connection.GetDbVersion();
            if (currentVersion == 0)
            {
                // Runs here, outside the migration transaction, because it issues VACUUM, which
                // SQLite refuses inside a transaction.
                connection.PrepareEmptyDatabase();
            }
        }

        // Greedy walk: from each version, take the migration with the highest target, and throw if
        // a version has no outgoing migration.
        while (currentVersion < GetLatestVersion(databaseDefinition))
        {
            var migration = migrationDefinitions
                .Where(m => m.SourceVersion == currentVersion)
                .OrderByDescending(m => m.TargetVersion)
                .FirstOrDefault();

            if (migration != null)
            {
                ordered.Add(migration);
                currentVersion = migration.TargetVersion;
            }
            else
            {
                throw new InvalidOperationException(
                    $"Could not find Migration that targets a version higher than {currentVersion}.");
            }
        }

        return ordered;
    }
}
