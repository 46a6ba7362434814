/*
 * Opens a migration connection for the given connection string.
 */
namespace QuareFen.Storage.SQLite.Migrations;

public interface IDbMigrationConnectionProvider
{
    IDbMigrationConnection CreateConnection(string connectionString);
}
