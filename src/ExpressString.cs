namespace LiveSupport
{
    /// <summary>
    /// 登录窗口的提示文字。
    /// </summary>
    public static class ExpressString
    {
        /// <summary>
        /// 启动时检查服务状态出错的提示前缀，后接错误内容。
        /// </summary>
        public static string ServiceStatusError = "检查服务状态时出错：";
    }
}
