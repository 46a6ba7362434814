/*
 * Entry point that triggers migration of the configured databases.
 */
namespace QuareFen.Storage.SQLite.Migrations;

public interface IMigrationsExecutor
{
    void Migrate();
}
