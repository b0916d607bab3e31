namespace MiveNex.Cache
{
    /// <summary>
    /// 缓存接口
    /// </summary>
    public interface ICache
    {
        /// <summary>
        /// 读取缓存，未命中时返回null
        /// </summary>
        T GetCache<T>(string cacheKey) where T : class;

        /// <summary>
        /// 写入缓存
        /// </summary>
        void WriteCache<T>(T value, string cacheKey) where T : class;
    }
}
