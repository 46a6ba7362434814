/*
 * Follow-up action that runs for migration results it says it can handle.
 */
namespace QuareFen.Storage.SQLite.Migrations.ResultHandling;

public interface IMigrationActionHandler
{
    bool CanExecute(MigrationResult migrationResult);
    void Execute(MigrationResult migrationResult);
}
