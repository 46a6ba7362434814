/*
 * Runs the whole migration pass. It first validates every definition's migration chain, then
 * migrates each database in the order the provider lists them. The returned results are not used.
 */
namespace QuareFen.Storage.SQLite.Migrations;

public class MigrationsExecutor : IMigrationsExecutor
{
    private readonly IMigrationService migrationService;
    private readonly IDatabaseDefinitionsProvider definitionsProvider;

    public MigrationsExecutor(IMigrationService migrationService,
        IDatabaseDefinitionsProvider definitionsProvider)
    {
        this.migrationService = migrationService;
        this.definitionsProvider = definitionsProvider;
    }

    public void Migrate()
    {
        // Validation runs first, so a broken chain throws before any database is changed.
        definitionsProvider.ValidateMigrationDefinitions();

        foreach (var databaseDefinition in definitionsProvider.GetDatabaseDefinitions())
        {
            migrationService.MigrateToLatest(databaseDefinition);
        }
    }
}
