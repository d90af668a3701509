/*
 * Plain record for one list entry pushed by the server, carrying its type, Guid, raw arguments and
 * parameter table, with no behaviour.
 */
using System;
using System.Collections.Specialized;

namespace LiveSupport
{
    /// <summary>
    /// 服务器推送的列表项（客户或客服）。
    /// </summary>
    public class ChatItem
    {
        public string Type;
        public string Guid;
        public ItemArgs Args;
        public NameValueCollection Nvc;
        public bool Exists;
    }
}
