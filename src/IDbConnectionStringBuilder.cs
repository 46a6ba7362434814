/*
 * Turns a database path and connection options into a connection string.
 */
namespace QuareFen.Storage.SQLite;

public interface IDbConnectionStringBuilder
{
    string GetConnectionString(string path, ConnectionOptions options);
}
