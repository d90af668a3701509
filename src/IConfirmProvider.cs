using System;

namespace LiveSupport
{
    /// <summary>
    /// 替代 MyApp.AsyncConfirm 默认确认框的实现；实现者负责调用 handler。
    /// </summary>
    public interface IConfirmProvider
    {
        void Confirm(string message, Action<bool> handler);
    }
}
