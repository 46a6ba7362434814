namespace QuareFen.Storage.SQLite.Migrations;

/// <summary>
/// OldVersion is the version found before migrating; NewVersion is the version written after all
/// scripts ran.
/// </summary>
public class MigrationResult
{
    public MigrationResult(string schema, int oldVersion, int newVersion)
    {
        Schema = schema;
        OldVersion = oldVersion;
        NewVersion = newVersion;
    }

    /// <summary>
    /// The name of the schema where the migration was applied.
    /// <see>
    ///     <cref>https://www.sqlite.org/lang_attach.html</cref>
    /// </see>
    /// </summary>
    public string Schema { get; }

    public int OldVersion { get; }

    public int NewVersion { get; }
}
