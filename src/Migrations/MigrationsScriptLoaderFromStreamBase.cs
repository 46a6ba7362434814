/*
 * Loads a migration's SQL by joining its resources path and file name into a resource name. It
 * then reads the whole stream that the subclass returns for that name. Subclasses only decide
 * where the streams come from.
 */
using System;
using System.IO;
using System.Text;

namespace QuareFen.Storage.SQLite.Migrations;

public abstract class MigrationsScriptLoaderFromStreamBase : IMigrationsScriptLoader
{
    public string LoadScript(Migration migration)
    {
        var script = new StringBuilder();

        // The path is required even for steps that have no file name.
        if (migration.MigrationResourcesPath == null)
        {
            throw new ArgumentNullException("migration.MigrationResourcesPath");
        }

        if (migration.FileName != null)
        {
            // Example: the path "App.Migrations" and the file "2.sql" give the resource name
            // "App.Migrations.2.sql".
            var resourceName = migration.MigrationResourcesPath + "." + migration.FileName;
            using (var resourceStream = this.GetScriptStream(resourceName))
            {
                if (resourceStream == null)
                {
                    throw new ArgumentException($"The resource cannot be found: '{resourceName}'.");
                }

                using (var reader = new StreamReader(resourceStream))
                {
                    script.Append(reader.ReadToEnd());
                }
            }
        }

        return script.ToString();
    }

    protected abstract Stream GetScriptStream(string resourceName);
}
