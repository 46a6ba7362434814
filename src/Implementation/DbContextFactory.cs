/*
 * Creates data contexts by calling the constructor-supplied function on each Create call, so
 * whether instances are new or shared depends on that function.
 */
using System;
using LinqToDB;

namespace QuareFen.Storage.SQLite.Implementation;

public class DbContextFactory<T>(Func<T> connectionFactory) : IDbContextFactory<T>
    where T : IDataContext
{
    protected readonly Func<T> connectionFactory = connectionFactory;

    public T Create()
    {
        return this.connectionFactory.Invoke();
    }
}
