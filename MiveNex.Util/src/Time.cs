using System;

namespace MiveNex.Util
{
    /// <summary>
    /// 时间操作类
    /// </summary>
    public class Time
    {
        /// <summary>
        /// 当前本地时间
        /// </summary>
        public static DateTime Now
        {
            get { return DateTime.Now; }
        }
    }
}
