/*
 * Keeps reference-type objects in the process-wide MemoryCache.Default under string keys; written
 * entries never expire, and Set replaces whatever the key held before.
 */
using System.Runtime.Caching;

namespace MiveNex.Cache
{
    /// <summary>
    /// 进程内缓存：所有实例共用MemoryCache.Default
    /// </summary>
    public class Cache : ICache
    {
        private ObjectCache cache = MemoryCache.Default;

        public T GetCache<T>(string cacheKey) where T : class
        {
            // A stored object of another type also reads as null through the as cast.
            return cache.Get(cacheKey) as T;
        }

        public void WriteCache<T>(T value, string cacheKey) where T : class
        {
            // A null value writes nothing, as in Redis.
            if (value != null)
            {
                cache.Set(cacheKey, value, ObjectCache.InfiniteAbsoluteExpiration);
            }
        }
    }
}
