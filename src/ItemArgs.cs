/*
 * Wraps one server message's positional string arguments and its name-value collection. Null
 * inputs become empty, so indexing a message with no arguments throws IndexOutOfRangeException.
 */
using System;
using System.Collections.Specialized;

namespace LiveSupport
{
    /// <summary>
    /// 一条服务器消息的参数：按位置读取，越界抛出异常。
    /// </summary>
    public class ItemArgs
    {
        private string[] m_args;

        public NameValueCollection Nvc;

        public ItemArgs(string[] args, NameValueCollection nvc)
        {
            m_args = args ?? new string[0];
            Nvc = nvc ?? new NameValueCollection();
        }

        public string this[int index]
        {
            get { return m_args[index]; }
        }
    }
}
