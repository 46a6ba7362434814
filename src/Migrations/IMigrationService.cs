/*
 * Brings one database up to its latest defined migration version.
 */
namespace QuareFen.Storage.SQLite.Migrations;

public interface IMigrationService
{
    MigrationResult MigrateToLatest(IDatabaseDefinition databaseDefinition);
}
