using System.Collections.Generic;

namespace QuareFen.Storage.SQLite.Migrations;

public abstract class DatabaseDefinitionsProviderBase : IDatabaseDefinitionsProvider
{
    public abstract IReadOnlyList<IDatabaseDefinition> GetDatabaseDefinitions();
    
    public void ValidateMigrationDefinitions()
    {
    }
}
