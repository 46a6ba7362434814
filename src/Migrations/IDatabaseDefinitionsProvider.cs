/*
 * Lists the databases to migrate and checks their migration chains before use.
 */
using System.Collections.Generic;

namespace QuareFen.Storage.SQLite.Migrations;

public interface IDatabaseDefinitionsProvider
{
    IReadOnlyList<IDatabaseDefinition> GetDatabaseDefinitions();
    void ValidateMigrationDefinitions();
}
