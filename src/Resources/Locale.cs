// MainForm's "using Resources; using Resources.Texts;" name these two namespaces. They sit at the
// global level, not under LiveSupport, so that a bare "Resources.X" inside namespace LiveSupport
// still finds the Properties.Resources class that the file imports inside its namespace block.
namespace Resources
{
    /// <summary>
    /// 界面文字查找，转给 Localizer。
    /// </summary>
    public static class Locale
    {
        /// <summary>
        /// 当前语言的文字表。
        /// </summary>
        public static LiveSupport.Localizer Strings
        {
            get { return LiveSupport.Localizer.Instance; }
        }
    }
}

namespace Resources.Texts
{
    /// <summary>
    /// 文字键与私有属性名。
    /// </summary>
    public static class StringsConstants
    {
        /// <summary>
        /// i18n 键：隐藏到托盘时气泡的标题（与 Localizer 给 MainForm.NotifyTitle 的是同一条）。
        /// </summary>
        public const string APP_BALLOON_TITLE = "MainForm.NotifyTitle";

        /// <summary>
        /// i18n 键：隐藏到托盘时气泡的内容（与 Localizer 给 MainForm.RunBackgroundMessage 的是同一条）。
        /// </summary>
        public const string APP_RUN_BACKGROUND = "MainForm.RunBackgroundMessage";

        /// <summary>
        /// 客服私有属性名：主窗口是否总在最前（"True"/"False"）。
        /// </summary>
        public const string APP_TV_AUTOS_TOPMOST = "p_topMost";
    }
}
