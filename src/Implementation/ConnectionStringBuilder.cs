using System.Data.SQLite;

namespace QuareFen.Storage.SQLite.Implementation;

public class ConnectionStringBuilder : IDbConnectionStringBuilder
{
    public string GetConnectionString(string path, ConnectionOptions options)
    {
        var connectionStringBuilder = GetConnectionStringBuilder();
        // Exactly one of FullUri or DataSource is set, so UseUriPath decides how path is read.
        if (options.UseUriPath)
        {
            connectionStringBuilder.FullUri = path;
        }
        else
        {
            connectionStringBuilder.DataSource = path;
        }

        // ReadOnly applies to either path form.
        connectionStringBuilder.ReadOnly = options.ReadOnly;

        return connectionStringBuilder.ToString();
    }

    /// <summary>
    /// Settings shared by every connection. A BusyTimeout of int.MaxValue ms is about 24.8 days, so
    /// a locked database is waited on rather than failing quickly.
    /// </summary>
    private SQLiteConnectionStringBuilder GetConnectionStringBuilder()
    {
        return new SQLiteConnectionStringBuilder()
        {
            // Force SQLite version to 3
            Version = 3,
            // Indicate whether or not to use SQLite connection pooling. It is best to disable connection pooling. ( https://github.com/linq2db/linq2db/issues/2592 )
            Pooling = false,
            // Allows foreign key constraint support
            ForeignKeys = true,
            // Allow concurrent read/write (https://www.sqlite.org/wal.html, https://stackoverflow.com/questions/4060772/sqlite-concurrent-access)
            JournalMode = SQLiteJournalModeEnum.Wal,
            // Override the default busy timeout for connections. In milliseconds.
            BusyTimeout = int.MaxValue,
            // DateTime.Kind values for parsing dates from SQL. Default is Unspecified.
            DateTimeKind = System.DateTimeKind.Utc,
        };
    }
}
