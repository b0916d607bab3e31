namespace MiveNex.Util
{
    /// <summary>
    /// 键名定义
    /// </summary>
    public class Keys
    {
        /// <summary>
        /// 缓存键名
        /// </summary>
        public enum CacheKeys
        {
            /// <summary>
            /// 模块菜单
            /// </summary>
            MODULE
        }
    }
}
