/*
 * Base for providers that list database definitions. It adds a check that each definition's
 * migrations form an unbroken chain from version 0 up to its highest target version. Subclasses
 * supply the definitions, and the executor runs this check before migrating anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuareFen.Storage.SQLite.Migrations;

public abstract class DatabaseDefinitionsProviderBase : IDatabaseDefinitionsProvider
{
    public abstract IReadOnlyList<IDatabaseDefinition> GetDatabaseDefinitions();
    
    public void ValidateMigrationDefinitions()
    {
        foreach (var databaseDefinition in GetDatabaseDefinitions())
        {
            var migrationDefinitions = databaseDefinition.GetMigrationDefinitions().GetMigrations();
            // Max throws InvalidOperationException on an empty migration list, so every definition
            // needs at least one migration.
            var latestVersion = migrationDefinitions.Max(m => m.TargetVersion);
            var currentVersion = 0;

            while (currentVersion < latestVersion)
            {
                // From the current version, take the step that reaches highest; with 0→1, 0→3 and
                // 3→4 the walk is 0→3→4.
                var migration = migrationDefinitions
                    .Where(m => m.SourceVersion == currentVersion)
                    .OrderByDescending(m => m.TargetVersion)
                    .FirstOrDefault();

                if (migration == null)
                {
                    throw new InvalidOperationException(
                        $"Could not find Migration that targets a version higher than {currentVersion}.");
                }

                currentVersion = migration.TargetVersion;
            }
        }
    }
}
