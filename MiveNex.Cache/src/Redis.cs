/*
 * Stores class-typed objects in Redis as JSON strings under keys the caller gives, over one
 * connection opened from the RedisConnection app setting when the instance is built. Reads return
 * null when the value is missing or empty, and removing a key deletes that one key.
 */
using Newtonsoft.Json;
using StackExchange.Redis;
using System;
using System.Configuration;

namespace MiveNex.Cache
{
    public class Redis:ICache
    {
        private string address;
        private ConnectionMultiplexer connectionMultiplexer;
        private IDatabase db;
        private JsonSerializerSettings jsonConfig = new JsonSerializerSettings()
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore
        };
         /// <summary>
         /// A blank or absent setting throws before any connection is attempted.
         /// </summary>
         public Redis()
         {
             this.address =  ConfigurationManager.AppSettings["RedisConnection"];
             if (string.IsNullOrWhiteSpace(address))
                 throw new ApplicationException("配置文件中未找到RedisConnection的有效配置");

             connectionMultiplexer = ConnectionMultiplexer.Connect(this.address);
             this.db = connectionMultiplexer.GetDatabase();
         }

        public T GetCache<T>(string cacheKey) where T : class
        {
            // A missing key gives a null RedisValue, which counts as empty here, so callers get
            // null and no deserialization is attempted.
            if (string.IsNullOrEmpty(db.StringGet(cacheKey)))
                return null;
            return JsonConvert.DeserializeObject<T>(db.StringGet(cacheKey));
        }

        public void WriteCache<T>(T value, string cacheKey) where T : class
        {
            // A null value is skipped silently, leaving any existing entry under that key
            // unchanged.
            if (value != null)
            {
                db.StringSet(cacheKey, JsonConvert.SerializeObject(value));
            }
        }

        public void WriteCache<T>(T value, string cacheKey, DateTime expireTime) where T : class
        {
            // The TTL is measured from local time at the call, so an expireTime ten minutes after
            // DateTime.Now gives a ten-minute expiry.
            TimeSpan expiry = expireTime - DateTime.Now;

            if (value != null)
            {
                db.StringSet(cacheKey, JsonConvert.SerializeObject(value), expiry);
            }
        }

        public void RemoveCache(string cacheKey)
        {
            db.KeyDelete(cacheKey);
        }

        public void RemoveCache()
        {
        }
    }
}
