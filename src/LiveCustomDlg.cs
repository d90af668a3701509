/*
 * Reads per-user string settings from a registry key named after the application's product name,
 * and falls back to a caller-supplied default.
 */
using System;
using Microsoft.Win32;

namespace LiveSupport
{
    /// <summary>
    /// 自定义设置：从注册表 HKEY_CURRENT_USER\Software\<程序名> 读取。
    /// </summary>
    public static class LiveCustomDlg
    {
        static readonly string RegPath = "HKEY_CURRENT_USER\\Software\\" + System.Windows.Forms.Application.ProductName;

        /// <summary>
        /// 读取一个值；主键或值不存在、值为空或读取失败时返回 defaultValue。
        /// </summary>
        public static string ReadRegValue(string name, string defaultValue)
        {
            try
            {
                // A null default is passed, so a missing key and a missing value both yield null
                // here. Exceptions such as denied access fall through to the catch.
                object value = Registry.GetValue(RegPath, name, null);
                if (value == null)
                {
                    return defaultValue;
                }
                string text = value.ToString();
                return text.Length == 0 ? defaultValue : text;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
