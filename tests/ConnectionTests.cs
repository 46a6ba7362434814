using System.Data.SQLite;
using System.IO;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.DataProvider.SQLite;
using QuareFen.Storage.SQLite.Implementation;
using Xunit;

namespace QuareFen.Storage.SQLite.Tests;

public class ConnectionTests : DatabaseTest
{
    [Fact]
    public void ConnectionStringOpensWalDatabaseWithForeignKeys()
    {
        var connectionString = this.ConnectionString("a.db");

        // journal_mode comes back as text, while foreign_keys comes back as an integer, read as a
        // long.
        Assert.Equal("wal", Scalar(connectionString, "PRAGMA journal_mode;"));
        Assert.Equal(1L, Scalar(connectionString, "PRAGMA foreign_keys;"));
    }

    [Fact]
    public void UriPathGoesThroughFullUri()
    {
        // With UseUriPath the "file:" string is expected in FullUri, and creating a table must
        // still make a real file in the folder.
        var uri = "file:" + Path.Combine(this.folder, "uri.db");
        var connectionString = new ConnectionStringBuilder().GetConnectionString(uri, new ConnectionOptions { UseUriPath = true });

        Scalar(connectionString, "CREATE TABLE T (Id INTEGER);");

        Assert.Equal(uri, new SQLiteConnectionStringBuilder(connectionString).FullUri);
        Assert.True(File.Exists(Path.Combine(this.folder, "uri.db")));
    }

    [Fact]
    public void ReadOnlyRefusesWrite()
    {
        // The table is created first, so the later failure comes from read-only mode and not from
        // a missing table.
        Scalar(this.ConnectionString("a.db"), "CREATE TABLE T (Id INTEGER);");

        Assert.Throws<SQLiteException>(() => Scalar(this.ConnectionString("a.db", readOnly: true), "INSERT INTO T VALUES (1);"));
    }

    [Fact]
    public void DataConnectionFromFactoryReadsMigratedRows()
    {
        var definition = this.Define("a.db", Chain);
        // Migration runs before the factory is built, so Item holds the two rows that 2.sql
        // inserts.
        this.Service().MigrateToLatest(definition);
        var factory = new DbContextFactory<DataConnection>(() => new DataConnection(
            new DataOptions().UseSQLite(definition.GetConnectionString(), SQLiteProvider.System)));

        using (var dataConnection = factory.Create())
        {
            Assert.Equal(["a", "b"], dataConnection.Query<string>("SELECT Name FROM Item ORDER BY Id"));
        }
    }
}
