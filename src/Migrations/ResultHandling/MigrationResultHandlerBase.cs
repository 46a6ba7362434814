/*
 * Sends each migration result to every action handler whose CanExecute accepts it. Results are
 * visited in order, and handlers in the order they were given.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Storage.SQLite.Migrations.ResultHandling;

public abstract class MigrationResultHandlerBase : IMigrationResultHandler
{
    private readonly ILogger logger;
    private readonly IEnumerable<IMigrationActionHandler> handlers;

    public MigrationResultHandlerBase(ILogger logger, IEnumerable<IMigrationActionHandler> handlers)
    {
        this.logger = logger;
        this.handlers = handlers;
    }

    public void Execute(IEnumerable<MigrationResult> migrationResults)
    {
        foreach (var migrationResult in migrationResults)
        {
            foreach (var handler in handlers)
            {
                // Failures are logged and swallowed for each handler, including those from
                // CanExecute, so one throwing handler stops neither the other handlers nor later
                // results.
                try
                {
                    if (handler.CanExecute(migrationResult))
                    {
                        handler.Execute(migrationResult);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError("Error executing migration result handler", ex);
                }
            }
        }
    }
}
