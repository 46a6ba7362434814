/*
 * Supplies the full set of migration steps known for a database.
 */
using System.Collections.Generic;

namespace QuareFen.Storage.SQLite.Migrations;

public interface IMigrationsDefinition
{
    IReadOnlyList<Migration> GetMigrations();
}
