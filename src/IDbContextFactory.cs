/*
 * Abstraction that hands out LinqToDB data contexts of type T.
 */
using LinqToDB;

namespace QuareFen.Storage.SQLite;

public interface IDbContextFactory<out T>
    where T : IDataContext
{
    T Create();
}
