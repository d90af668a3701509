namespace LiveSupport
{
    /// <summary>
    /// DebugForm 编译运行的代码所实现的接口。
    /// </summary>
    public interface IDebugClass
    {
        void Run();
    }
}
