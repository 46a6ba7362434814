/*
 * Ties one database's connection string to its migration list and script loader. The migration
 * service reads all three from this object when it upgrades that database.
 */
namespace QuareFen.Storage.SQLite.Migrations;

public class DatabaseDefinition(
    string connectionString,
    IMigrationsDefinition migrationsDefinition,
    IMigrationsScriptLoader migrationsScriptLoader) : IDatabaseDefinition
{
    public string GetConnectionString()
    {
        return connectionString;
    }

    public IMigrationsDefinition GetMigrationDefinitions()
    {
        return migrationsDefinition;
    }

    public IMigrationsScriptLoader GetScriptLoader()
    {
        return migrationsScriptLoader;
    }
}
