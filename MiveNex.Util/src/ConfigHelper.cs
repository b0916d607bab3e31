/*
 * Reads single appSettings values of the running application's configuration file through
 * ConfigurationManager.
 */
using System.Configuration;

namespace MiveNex.Util
{
    /// <summary>
    /// 配置文件读取
    /// </summary>
    public class ConfigHelper
    {
        /// <summary>
        /// 读取appSettings中key的值，没有时返回null
        /// </summary>
        public static string GetValue(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
