/*
 * Holds one agent or message sender parsed from a server list item. FromItemArgs reads fixed
 * argument positions and sorts prefixed entries of the item's parameter table into private and
 * public property collections, which IsAdmin then reads.
 */
using System;
using System.Collections.Specialized;

namespace LiveSupport
{
    /// <summary>
    /// 客服（或消息的发送者）。
    /// 列表项参数：[0]类型 [1]Guid [2]UserId [3]UserName [4]DisplayName [5]OnlineStatus [6]Description
    /// [7]AppearOffline [8]IsAgent [9]IsAnonymous；属性放在参数表中，键为 "private.名称" 与 "public.名称"。
    /// </summary>
    public class ChatUser
    {
        public const string PrivatePrefix = "private.";
        public const string PublicPrefix = "public.";

        public string Guid;
        public string UserId;
        public string UserName;
        public string DisplayName;
        public string OnlineStatus;
        public string Description;
        public bool AppearOffline;
        public bool IsOnline;
        public bool IsAgent;
        public bool IsAnonymous;
        public NameValueCollection PrivateProperties = new NameValueCollection();
        public NameValueCollection PublicProperties = new NameValueCollection();

        public bool IsAdmin
        {
            // Case-insensitive; a missing key gives null, which reads as false.
            get { return "True".Equals(PrivateProperties["IsAdmin"], StringComparison.OrdinalIgnoreCase); }
        }

        public void FromItemArgs(ItemArgs args)
        {
            Guid = args[1];
            UserId = args[2];
            UserName = args[3];
            DisplayName = args[4];
            OnlineStatus = args[5];
            Description = args[6];
            AppearOffline = args[7] == "True";
            IsAgent = args[8] == "True";
            IsAnonymous = args[9] == "True";
            // Properties are merged into the existing collections without clearing them, so a key
            // absent from a later item keeps its earlier value. Prefixes are stripped, so
            // "private.IsAdmin" is stored as PrivateProperties["IsAdmin"]; keys with neither
            // prefix are skipped.
            foreach (string key in args.Nvc.AllKeys)
            {
                if (key.StartsWith(PrivatePrefix))
                {
                    PrivateProperties[key.Substring(PrivatePrefix.Length)] = args.Nvc[key];
                }
                else if (key.StartsWith(PublicPrefix))
                {
                    PublicProperties[key.Substring(PublicPrefix.Length)] = args.Nvc[key];
                }
            }
        }
    }
}
