using System;

namespace SimpleUpdater
{
    /// <summary>
    /// 显示设置。
    /// </summary>
    public static class Configuration
    {
        /// <summary>
        /// 日期时间的显示格式。
        /// </summary>
        public static string DateTimeFormat = "yyyy-MM-dd HH:mm";
    }
}
