/*
 * Processes the results produced by migrating one or more databases.
 */
using System.Collections.Generic;

namespace QuareFen.Storage.SQLite.Migrations.ResultHandling;

public interface IMigrationResultHandler
{
    void Execute(IEnumerable<MigrationResult> migrationResults);
}
