/*
 * Async key-value cache contract: read-or-build, overwrite and remove an entry by key.
 */
using System;
using System.Threading.Tasks;

namespace GALREVAN.Framework.Cache
{
    public interface ICacheService
    {
        Task<T?> GetOrCreate<T>(string key, Func<Task<T>> factory);
        Task Set<T>(string key, T value);
        Task Remove(string key);
    }
}
