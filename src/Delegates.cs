using System;

namespace LiveSupport
{
    /// <summary>
    /// 无参数回调，AsyncManager 在界面线程上执行。
    /// </summary>
    public delegate void Callback();

    /// <summary>
    /// 带返回值的回调（供 DelegateDispatcher 暴露给页面脚本）。
    /// </summary>
    public delegate object OneReturnFunction();

    /// <summary>
    /// 聊天事件：type、name 与两个事件参数；第五个参数保留。
    /// </summary>
    public delegate void ChatEventHandler(string type, string name, object p1, object p2, object p3);

    /// <summary>
    /// 决定异步回调如何执行。
    /// </summary>
    public interface ICallbackHandler
    {
        void Execute(Callback e);
    }

    /// <summary>
    /// 一次已发出的请求。
    /// </summary>
    public interface ISendContext
    {
        /// <summary>
        /// 请求等待回应已超过允许的时间。
        /// </summary>
        bool IsDelay { get; }

        /// <summary>
        /// 放弃这次请求：回应到达后不再回调。
        /// </summary>
        void Ignore();
    }
}
