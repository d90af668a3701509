/*
 * Holds one static, writable default message for when no e-mail address is found.
 */
using System;

namespace LiveSupport
{
    /// <summary>
    /// 预先翻译好的界面文字，作为各窗体字段的默认值（Localizer 可再覆盖）。
    /// </summary>
    public static class Pretranslated
    {
        public static string NoMailAddressFound = "没有找到电子邮件地址。";
    }
}
