/*
 * Supplies the connection string, migrations and script loader for one database.
 */
namespace QuareFen.Storage.SQLite.Migrations;

public interface IDatabaseDefinition
{
    string GetConnectionString();
    IMigrationsDefinition GetMigrationDefinitions();
    IMigrationsScriptLoader GetScriptLoader();
}
