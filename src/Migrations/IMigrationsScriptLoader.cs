/*
 * Returns the SQL script text that belongs to a given migration step.
 */
namespace QuareFen.Storage.SQLite.Migrations;

public interface IMigrationsScriptLoader
{
    string LoadScript(Migration migration);
}
