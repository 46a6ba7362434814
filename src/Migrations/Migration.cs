/*
 * Describes one upgrade step from SourceVersion to TargetVersion and where its SQL script is
 * found. The constructor validates the version pair, and the properties have no setters.
 */
using System;

namespace QuareFen.Storage.SQLite.Migrations;

public class Migration
{
    public Migration(int sourceVersion, int targetVersion, string migrationResourcesPath,
        string fileName = null, string schema = "main")
    {
        // Versions must move strictly forward from a non-negative start: 0→2 is accepted, while
        // 2→2, 3→1 and -1→1 throw.
        if (sourceVersion < 0 || targetVersion <= 0 || sourceVersion >= targetVersion)
        {
            throw new ArgumentException("Invalid 'sourceVersion' or 'targetVersion' arguments.");
        }

        SourceVersion = sourceVersion;
        TargetVersion = targetVersion;
        Schema = schema;
        MigrationResourcesPath = migrationResourcesPath;
        FileName = fileName;
    }

    /// <summary>
    /// When this is null, the stream-based script loader returns an empty script, so the step only
    /// changes the stored version.
    /// </summary>
    public string FileName { get; }

    public string MigrationResourcesPath { get; }

    /// <summary>
    /// The name of the schema holding all migrations up to 'Version'.
    /// <see>
    ///     <cref>https://www.sqlite.org/lang_attach.html</cref>
    /// </see>
    /// </summary>
    public string Schema { get; }

    public int SourceVersion { get; }

    public int TargetVersion { get; }

    public override string ToString()
    {
        return $"{nameof(Schema)}: '{Schema}' {nameof(FileName)}: '{FileName}' " +
               $"{nameof(MigrationResourcesPath)}: '{MigrationResourcesPath}' {nameof(SourceVersion)}: " +
               $"'{SourceVersion}' {nameof(TargetVersion)}: '{TargetVersion}'";
    }
}
