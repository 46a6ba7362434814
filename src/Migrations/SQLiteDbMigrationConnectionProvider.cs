/*
 * Creates a System.Data.SQLite connection, opens it at once and wraps it, so callers get a ready
 * migration connection that they must dispose.
 */
using System.Data.SQLite;

namespace QuareFen.Storage.SQLite.Migrations;

public class SQLiteDbMigrationConnectionProvider : IDbMigrationConnectionProvider
{
    public IDbMigrationConnection CreateConnection(string connectionString)
    {
        var connection = new SQLiteConnection() {ConnectionString = connectionString};
        connection.Open();
        return new SQLiteDbMigrationConnection(connection);
    }
}
