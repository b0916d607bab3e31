using System;

namespace MiveNex.Cache.Factory
{
    public class CacheFactory
    {
        public static ICache Cache()
        {
            string cacheType = Util.ConfigHelper.GetValue("CacheType");

            // A missing, empty or whitespace-only CacheType stops creation with an
            // ApplicationException.
            if (string.IsNullOrWhiteSpace(cacheType))
                throw new ApplicationException("配置文件中未找到CacheType的有效配置");

            // Matching is exact and case-sensitive, so "redis" or any unknown value falls to
            // default and yields Cache, the same as "WebCache".
            switch (cacheType)
            {
                case "Redis":
                    return new Redis();                    
                case "WebCache":
                    return new Cache();
                default:
                    return new Cache();
            }
        }
    }
}
