/*
 * ICacheService over IMemoryCache, and its virtual methods let a subclass change any one
 * operation.
 */
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Threading.Tasks;

namespace GALREVAN.Framework.Cache
{
    public class MemoryCacheService : ICacheService
    {
        private readonly IMemoryCache _memoryCache;

        public MemoryCacheService(IMemoryCache memoryCache)
        {
            _memoryCache = memoryCache;
        }

        public virtual Task<T?> GetOrCreate<T>(string key, Func<Task<T>> factory)
        {
            // On a miss the factory runs and its result is stored under the key with no expiration
            // set here; on a hit the factory is skipped.
            return _memoryCache.GetOrCreateAsync(key, _ => factory());
        }

        public virtual Task Set<T>(string key, T value)
        {
            _memoryCache.Set(key, value);
            // IMemoryCache works synchronously, so the entry is already stored when the completed
            // task returns.
            return Task.CompletedTask;
        }

        public virtual Task Remove(string key)
        {
            _memoryCache.Remove(key);
            return Task.CompletedTask;
        }
    }
}
