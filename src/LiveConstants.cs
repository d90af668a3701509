/*
 * Holds constant interface strings. ResStrings.PropGridTitle is the title text of the property
 * grid window.
 */
namespace LiveSupport
{
    /// <summary>
    /// 界面常量。
    /// </summary>
    public static class LiveConstants
    {
        public static class ResStrings
        {
            /// <summary>
            /// 属性表窗口（调试菜单“客户端用户列表”）的标题。
            /// </summary>
            public const string PropGridTitle = "客户端用户列表";
        }
    }
}
