// Stand-in for the support site's server: Services/JsonChat.asmx (the protocol of the program's
// ClientBase and ChatClient) and the visitors' side, both working on the in-memory Store.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Web.Script.Serialization;

namespace LiveSupport.ChatServer
{
    public class ChatService
    {
        /// <summary>
        /// The place name the program's own client logs into (MyApp: "ClientType").
        /// </summary>
        public const string AgentsPlace = "ClientType";

        /// <summary>
        /// A connection that has not polled for this long is ended as if it had sent ONLINEASK.
        /// </summary>
        private static readonly TimeSpan ConnectionTimeout = TimeSpan.FromSeconds(120);

        private readonly Store m_store;
        private readonly string m_baseUrl;

        public ChatService(Store store, string baseUrl)
        {
            m_store = store;
            m_baseUrl = baseUrl;
        }

        private static JavaScriptSerializer NewSerializer()
        {
            JavaScriptSerializer js = new JavaScriptSerializer();
            js.MaxJsonLength = int.MaxValue;
            return js;
        }

        #region JSON requests

        /// <summary>
        /// One request: {command, messages, args, chatcookie, clientType}. Returns the reply
        /// {ReturnCode, Cookie, ServerMessage, Messages}.
        /// </summary>
        public string Handle(string body, string soapSession)
        {
            Dictionary<string, object> request = NewSerializer().Deserialize<Dictionary<string, object>>(body);
            string command = GetString(request, "command");
            string token = GetString(request, "chatcookie");
            string clientType = GetString(request, "clientType");
            NameValueCollection args = new NameValueCollection();
            object value;
            if (request.TryGetValue("args", out value) && value is IDictionary<string, object>)
            {
                foreach (KeyValuePair<string, object> pair in (IDictionary<string, object>)value)
                {
                    args[pair.Key] = pair.Value as string;
                }
            }
            List<string> messages = new List<string>();
            if (request.TryGetValue("messages", out value) && value is IEnumerable && !(value is string))
            {
                foreach (object item in (IEnumerable)value)
                {
                    messages.Add(item as string);
                }
            }

            lock (m_store)
            {
                switch (command)
                {
                    case ChatCommands.LoginMessage:
                        return Login(soapSession, clientType, args);
                    case ChatCommands.CTS_SUPPORT_SENDING:
                        return Sending(token, messages);
                    case ChatCommands.OnlineAskMessage:
                    case ChatCommands.ChatLogoutMessage:
                        {
                            Connection conn;
                            if (token != null && m_store.Connections.TryGetValue(token, out conn))
                            {
                                EndConnection(conn);
                            }
                            return Reply(ChatResults.Ok, null, null, null);
                        }
                    default:
                        return Reply(ChatResults.InvaildIdentity, null, "unknown command " + command, null);
                }
            }
        }

        private static string GetString(Dictionary<string, object> d, string key)
        {
            object value;
            return d.TryGetValue(key, out value) ? value as string : null;
        }

        private static string Reply(string code, string cookie, string serverMessage, List<string> messages)
        {
            Dictionary<string, object> reply = new Dictionary<string, object>();
            reply["ReturnCode"] = code;
            reply["Cookie"] = cookie;
            reply["ServerMessage"] = serverMessage;
            reply["Messages"] = messages != null ? messages.ToArray() : new string[0];
            return NewSerializer().Serialize(reply);
        }

        /// <summary>
        /// LOGIN into the agents' place ("ClientType") or into a visitor's session (its UserId).
        /// The messages for the new connection are queued and go out with its first SENDING.
        /// </summary>
        private string Login(string soapSession, string clientType, NameValueCollection args)
        {
            Account account = null;
            if (soapSession == null || !m_store.SoapSessions.TryGetValue(soapSession, out account))
            {
                return Reply(ChatResults.NotSignIn, null, "not signed in", null);
            }
            if (account.Disabled || !account.IsAgent)
            {
                return Reply(ChatResults.InvaildOperator, null, "agent disabled", null);
            }
            Connection conn = new Connection();
            conn.Account = account;
            if (string.IsNullOrEmpty(clientType) || clientType == AgentsPlace)
            {
                account.Status = NormalStatus(args[ChatParams.OnlineStatus]) ?? OnlineStatus.Online;
                m_store.Connections[conn.Token] = conn;
                conn.Push(ChatMessageTypes.IncomingLogin, null, m_store.PlaceGuid, AgentsPlace, "客服", "", ChatParams.ParamsFalse, ChatParams.ParamsFalse);
                PushMyInfo(conn);
                foreach (Account a in m_store.Accounts)
                {
                    if (m_store.IsOnline(a))
                    {
                        PushUserItem(conn, ChatMessageTypes.IncomingItemInforMation, a);
                    }
                }
                foreach (Visitor v in m_store.Visitors)
                {
                    conn.Push(ChatMessageTypes.IncomingItemInforMation, null, m_store.CustomerArgs(v));
                }
                conn.Push(ChatMessageTypes.IncomingDepartmentInformation, null, m_store.DepartmentXml());
                PushFeedbackList(conn);
                foreach (Connection other in m_store.ConnectionsIn(null))
                {
                    if (other != conn)
                    {
                        PushUserItem(other, ChatMessageTypes.IncomingItemInforMation, account);
                    }
                }
                Console.WriteLine("chat login: {0} into the agents' place ({1})", account.UserId, account.Status);
            }
            else
            {
                Visitor visitor = m_store.FindVisitor(clientType);
                SessionRecord session = SessionFor(clientType);
                if (visitor == null && session == null)
                {
                    return Reply(ChatResults.InvaildCustomer, null, "no such visitor", null);
                }
                conn.Place = visitor != null ? visitor.UserId : session.CustomerId;
                conn.Joined = args[ChatParams.LoginType] == ChatParams.LoginTypes.Operator;
                bool wasParticipant = m_store.Participants(conn.Place).Contains(account);
                m_store.Connections[conn.Token] = conn;
                if (visitor != null)
                {
                    conn.Push(ChatMessageTypes.IncomingLogin, null, visitor.Guid, visitor.UserId, visitor.DisplayName, visitor.Url ?? "", ChatParams.ParamsFalse, ChatParams.ParamsTrue);
                }
                else
                {
                    conn.Push(ChatMessageTypes.IncomingLogin, null, session.CustomerId, session.CustomerId, session.DisplayName, session.Url ?? "", ChatParams.ParamsTrue, ChatParams.ParamsTrue);
                }
                PushMyInfo(conn);
                if (visitor != null)
                {
                    conn.Push(ChatMessageTypes.IncomingItemInforMation, null, Store.VisitorUserArgs(visitor));
                }
                foreach (Account a in m_store.Participants(conn.Place))
                {
                    PushUserItem(conn, ChatMessageTypes.IncomingItemInforMation, a);
                }
                foreach (MessageRecord m in session.Messages)
                {
                    if (string.IsNullOrEmpty(m.SenderId))
                    {
                        // A note has no sender: it goes as a notice.
                        conn.Push(ChatMessageTypes.IncomingInfoMessage, null, m.Text, m.Html);
                    }
                    else if (!m.Whisper || m.SenderId == account.UserId || m.TargetId == account.UserId)
                    {
                        conn.Push(ChatMessageTypes.IncomingGroupMessage, null, Store.MessageArgs(m));
                    }
                }
                if (conn.Joined && !wasParticipant)
                {
                    foreach (Connection other in m_store.ConnectionsIn(conn.Place))
                    {
                        if (other != conn)
                        {
                            PushUserItem(other, ChatMessageTypes.IncomingItemInforMation, account);
                        }
                    }
                    AddNote(session, account.DisplayName + " 加入了会话");
                }
                Console.WriteLine("chat login: {0} into the session of {1} ({2})", account.UserId, conn.Place, conn.Joined ? "joins" : "watches");
            }
            return Reply(ChatResults.Ok, conn.Token, null, null);
        }

        /// <summary>
        /// CTS_SUPPORT_SENDING: handles the queued commands, then replies with everything queued
        /// for this connection.
        /// </summary>
        private string Sending(string token, List<string> messages)
        {
            Connection conn;
            if (token == null || !m_store.Connections.TryGetValue(token, out conn))
            {
                return Reply(ChatResults.InvaildToken, null, "no such connection", null);
            }
            if (conn.Account.Disabled)
            {
                EndConnection(conn);
                return Reply(ChatResults.InvaildOperator, null, "agent disabled", null);
            }
            conn.LastSeen = DateTime.UtcNow;
            foreach (string message in messages)
            {
                string msgid;
                NameValueCollection nvc;
                string[] args;
                try
                {
                    ChatUtility.SplitMsg(message, out msgid, out nvc, out args);
                    HandleCommand(conn, msgid, nvc, args);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("command failed: " + message + ": " + ex.Message);
                    conn.Push(ChatMessageTypes.IncomingInfoMessage, null, "命令出错：" + ex.Message, "");
                }
            }
            List<string> queued = conn.Queue;
            conn.Queue = new List<string>();
            return Reply(ChatResults.Ok, conn.Token, null, queued);
        }

        /// <summary>
        /// Ends a connection (ONLINEASK, LOGOUT, a disabled agent or a timeout). An agent without
        /// a connection to the agents' place goes offline; an agent leaving a session is announced.
        /// </summary>
        private void EndConnection(Connection conn)
        {
            m_store.Connections.Remove(conn.Token);
            Account account = conn.Account;
            if (conn.IsAgentsPlace)
            {
                if (!m_store.IsOnline(account))
                {
                    account.Status = OnlineStatus.Offline;
                    foreach (Connection other in m_store.ConnectionsIn(null))
                    {
                        PushUserItem(other, ChatMessageTypes.IncomingItemRemove, account);
                    }
                }
                Console.WriteLine("chat logout: {0} from the agents' place", account.UserId);
            }
            else
            {
                if (conn.Joined && !m_store.Participants(conn.Place).Contains(account))
                {
                    foreach (Connection other in m_store.ConnectionsIn(conn.Place))
                    {
                        PushUserItem(other, ChatMessageTypes.IncomingItemRemove, account);
                    }
                    SessionRecord session = SessionFor(conn.Place);
                    if (session != null)
                    {
                        AddNote(session, account.DisplayName + " 离开了会话");
                    }
                }
                Console.WriteLine("chat logout: {0} from the session of {1}", account.UserId, conn.Place);
            }
        }

        /// <summary>
        /// Ends the connections that stopped polling.
        /// </summary>
        public void Reap()
        {
            lock (m_store)
            {
                foreach (Connection conn in new List<Connection>(m_store.Connections.Values))
                {
                    if (DateTime.UtcNow - conn.LastSeen > ConnectionTimeout)
                    {
                        EndConnection(conn);
                    }
                }
            }
        }

        #endregion

        #region Pushes

        private void PushMyInfo(Connection conn)
        {
            NameValueCollection nvc;
            string[] args = Store.UserArgs(conn.Account, true, out nvc);
            conn.Push(ChatMessageTypes.IncomingUserInformation, nvc, args);
        }

        private void PushMyInfoAll(Account account)
        {
            foreach (Connection conn in m_store.ConnectionsOf(account))
            {
                PushMyInfo(conn);
            }
        }

        private static void PushUserItem(Connection conn, string msgid, Account a)
        {
            NameValueCollection nvc;
            string[] args = Store.UserArgs(a, false, out nvc);
            conn.Push(msgid, nvc, args);
        }

        /// <summary>
        /// An agent changed (status, properties): its own information to its connections, its
        /// item to the agents' place and to the sessions it joined.
        /// </summary>
        private void PushAccountChanged(Account account)
        {
            PushMyInfoAll(account);
            List<string> places = new List<string>();
            foreach (Connection c in m_store.Connections.Values)
            {
                if (c.Account == account && c.Joined && !places.Contains(c.Place))
                {
                    places.Add(c.Place);
                }
            }
            if (m_store.IsOnline(account))
            {
                places.Add(null);
            }
            foreach (string place in places)
            {
                foreach (Connection conn in m_store.ConnectionsIn(place))
                {
                    PushUserItem(conn, ChatMessageTypes.IncomingItemInforMation, account);
                }
            }
        }

        private void PushAgents(string msgid, NameValueCollection nvc, params string[] args)
        {
            foreach (Connection conn in m_store.ConnectionsIn(null))
            {
                conn.Push(msgid, nvc, args);
            }
        }

        private void PushPlace(string place, string msgid, NameValueCollection nvc, params string[] args)
        {
            foreach (Connection conn in m_store.ConnectionsIn(place))
            {
                conn.Push(msgid, nvc, args);
            }
        }

        private void PushVisitorChanged(Visitor v)
        {
            PushAgents(ChatMessageTypes.IncomingItemInforMation, null, m_store.CustomerArgs(v));
        }

        private void PushDepartments()
        {
            PushAgents(ChatMessageTypes.IncomingDepartmentInformation, null, m_store.DepartmentXml());
        }

        private void PushFeedbackList(Connection conn)
        {
            conn.Push(ChatMessageTypes.IncomingFeedbackBegin, null);
            foreach (Feedback f in m_store.Feedbacks)
            {
                conn.Push(ChatMessageTypes.IncomingFeedbackFull, null, Store.FeedbackArgs(f));
            }
            conn.Push(ChatMessageTypes.IncomingFeedbackEnd, null);
        }

        /// <summary>
        /// The session of a place: the visitor's current one, or its last recorded one after it left.
        /// </summary>
        private SessionRecord SessionFor(string place)
        {
            Visitor v = m_store.FindVisitor(place);
            if (v != null)
            {
                return v.Session;
            }
            SessionRecord last = null;
            foreach (SessionRecord s in m_store.Sessions)
            {
                if (string.Equals(s.CustomerId, place, StringComparison.OrdinalIgnoreCase))
                {
                    last = s;
                }
            }
            return last;
        }

        /// <summary>
        /// A line of the session without a sender (joins, leaves, invitations), shown in the
        /// visitor's transcript and in the session history.
        /// </summary>
        private static void AddNote(SessionRecord session, string text)
        {
            MessageRecord m = new MessageRecord();
            m.SenderName = "系统";
            m.Text = text;
            m.Html = System.Web.HttpUtility.HtmlEncode(text);
            session.Messages.Add(m);
            session.ActiveTime = m.Time;
        }

        #endregion

        #region Commands

        private static string Arg(string[] args, int index)
        {
            return args != null && index < args.Length ? args[index] : null;
        }

        private bool RequireAdmin(Connection conn)
        {
            if (conn.Account.IsAdmin)
            {
                return true;
            }
            conn.Push(ChatMessageTypes.IncomingInfoMessage, null, "只有管理员可以执行此操作。", "");
            return false;
        }

        private void HandleCommand(Connection conn, string msgid, NameValueCollection nvc, string[] args)
        {
            Account me = conn.Account;
            switch (msgid)
            {
                case ChatCommands.CTS_SUPPORT_REFRESH:
                    foreach (Connection other in m_store.ConnectionsIn(conn.Place))
                    {
                        if (other.Account != me)
                        {
                            other.Push(ChatMessageTypes.IncomingClearChat, null, me.Guid);
                        }
                    }
                    break;

                case ChatCommands.CTS_SUPPORT_SETUSERSTATUS:
                    if (NormalStatus(Arg(args, 1)) != null)
                    {
                        me.Status = NormalStatus(Arg(args, 1));
                        PushAccountChanged(me);
                    }
                    break;

                case ChatCommands.CTS_SUPPORT_SET_PRIVATE_PROPERTY:
                    if (!string.IsNullOrEmpty(Arg(args, 1)) && Arg(args, 1) != "IsAdmin")
                    {
                        SetProperty(me.PrivateProperties, Arg(args, 1), Arg(args, 2));
                    }
                    PushMyInfoAll(me);
                    break;

                case ChatCommands.CTS_SUPPORT_SET_PUBLIC_PROPERTY:
                    if (!string.IsNullOrEmpty(Arg(args, 1)))
                    {
                        SetProperty(me.PublicProperties, Arg(args, 1), Arg(args, 2));
                    }
                    PushAccountChanged(me);
                    break;

                case ChatCommands.CTS_SUPPORT_SET_AGENT_PUBLIC_PROPERTY:
                    {
                        Account target = m_store.FindAccount(Arg(args, 1));
                        if (target != null && !string.IsNullOrEmpty(Arg(args, 2)) && (target == me || RequireAdmin(conn)))
                        {
                            SetProperty(target.PublicProperties, Arg(args, 2), Arg(args, 3));
                            PushAccountChanged(target);
                        }
                        break;
                    }

                case ChatCommands.CTS_SUPPORT_ACCEPT:
                    {
                        Visitor v = m_store.FindVisitor(Arg(args, 1));
                        if (v != null && v.Status != ChatStatus.SessionStart)
                        {
                            Accept(v, me);
                        }
                        break;
                    }

                case ChatCommands.CTS_SUPPORT_INVITE:
                    {
                        Visitor v = m_store.FindVisitor(Arg(args, 1));
                        if (v != null && v.Status != ChatStatus.SessionStart)
                        {
                            v.Status = "Inviting";
                            v.AgentUserId = me.UserId;
                            v.AgentUserName = me.DisplayName;
                            AddNote(v.Session, me.DisplayName + " 邀请您对话");
                            PushVisitorChanged(v);
                        }
                        break;
                    }

                case ChatCommands.CTS_SUPPORT_INVITETOSESSION:
                    {
                        Visitor v = m_store.FindVisitor(Arg(args, 1));
                        Account target = m_store.FindAccount(Arg(args, 2));
                        if (v != null && target != null)
                        {
                            string text = me.DisplayName + " 邀请您加入与 " + v.DisplayName + " 的会话";
                            foreach (Connection c in m_store.ConnectionsOf(target))
                            {
                                if (c.IsAgentsPlace)
                                {
                                    c.Push(ChatMessageTypes.IncomingInfoMessage, null, text, System.Web.HttpUtility.HtmlEncode(text));
                                }
                            }
                        }
                        break;
                    }

                case ChatCommands.CTS_SUPPORT_TRANSTOSESSION:
                    {
                        Visitor v = m_store.FindVisitor(Arg(args, 1));
                        Account target = m_store.FindAccount(Arg(args, 2));
                        if (v != null && target != null && target.IsAgent)
                        {
                            v.Status = ChatStatus.SessionStart;
                            v.AgentUserId = target.UserId;
                            v.AgentUserName = target.DisplayName;
                            v.Session.AgentUserId = target.UserId;
                            AddNote(v.Session, me.DisplayName + " 把会话转给了 " + target.DisplayName);
                            PushVisitorChanged(v);
                        }
                        break;
                    }

                case ChatCommands.CTS_SUPPORT_ADDAGENT:
                    {
                        if (!RequireAdmin(conn))
                        {
                            break;
                        }
                        Department d = m_store.FindDepartment(Arg(args, 1));
                        Account agent = m_store.FindAgentByName((Arg(args, 2) ?? "").Trim());
                        if (d == null || agent == null)
                        {
                            conn.Push(ChatCommand.Server + "." + ChatServerCommand.NewAgentResult, null, ChatResult.UserIdNotFound);
                            break;
                        }
                        if (!d.Members.Contains(agent.UserId))
                        {
                            d.Members.Add(agent.UserId);
                        }
                        conn.Push(ChatCommand.Server + "." + ChatServerCommand.NewAgentResult, null, ChatResults.Ok, agent.UserId);
                        PushDepartments();
                        break;
                    }

                case ChatCommands.CTS_SUPPORT_REMOVEAGENT:
                    {
                        Department d = m_store.FindDepartment(Arg(args, 1));
                        if (d != null && RequireAdmin(conn))
                        {
                            d.Members.RemoveAll(delegate(string id) { return string.Equals(id, Arg(args, 2), StringComparison.OrdinalIgnoreCase); });
                            PushDepartments();
                        }
                        break;
                    }

                case ChatCommands.CTS_SUPPORT_NEWDEPARTMENT:
                    {
                        string name = (Arg(args, 1) ?? "").Trim();
                        if (name.Length > 0 && RequireAdmin(conn))
                        {
                            Department d = new Department();
                            foreach (Department other in m_store.Departments)
                            {
                                d.Id = Math.Max(d.Id, other.Id);
                            }
                            d.Id++;
                            d.Name = name;
                            m_store.Departments.Add(d);
                            PushDepartments();
                        }
                        break;
                    }

                case ChatCommands.CTS_SUPPORT_RENAMEDEPARTMENT:
                    {
                        Department d = m_store.FindDepartment(Arg(args, 1));
                        string name = (Arg(args, 2) ?? "").Trim();
                        if (d != null && name.Length > 0 && RequireAdmin(conn))
                        {
                            d.Name = name;
                            PushDepartments();
                        }
                        break;
                    }

                case ChatCommands.CTS_SUPPORT_DELETEDEPARTMENT:
                    {
                        Department d = m_store.FindDepartment(Arg(args, 1));
                        if (d != null && RequireAdmin(conn))
                        {
                            m_store.Departments.Remove(d);
                            PushDepartments();
                        }
                        break;
                    }

                case ChatCommands.CTS_SUPPORT_CHANGEOFFLINE:
                    {
                        Account target = m_store.FindAccount(Arg(args, 1));
                        if (target != null && RequireAdmin(conn))
                        {
                            target.Disabled = true;
                            target.Status = OnlineStatus.Offline;
                            PushAccountChanged(target);
                            Console.WriteLine("agent disabled: " + target.UserId);
                        }
                        break;
                    }

                case ChatCommands.CTS_SUBMIT_MESSAGE:
                    {
                        MessageRecord m = NewMessage(me, Arg(args, 0), Arg(args, 1));
                        if (Arg(args, 4) == ChatMessageTypes.OutgoingWhisperMessage)
                        {
                            Account target = m_store.FindAccount(Arg(args, 2));
                            if (target == null)
                            {
                                break;
                            }
                            m.TargetId = target.UserId;
                            m.TargetName = target.DisplayName;
                            m.Whisper = true;
                        }
                        Relay(conn, m, null);
                        break;
                    }

                case ChatCommands.CTS_SUPPORT_SEND_EMOTION:
                    {
                        string emotion = nvc[ChatParams.EmotionName] ?? Arg(args, 0);
                        MessageRecord m = NewMessage(me, "[" + emotion + "]", "");
                        NameValueCollection pass = new NameValueCollection();
                        pass[ChatParams.EmotionName] = emotion;
                        Relay(conn, m, pass);
                        break;
                    }

                case ChatCommands.CTS_SUPPORT_UPLOADFILE:
                    {
                        UploadedFile file = new UploadedFile();
                        file.Id = m_store.Files.Count + 1;
                        file.Name = Arg(args, 1) ?? "file";
                        file.Data = Convert.FromBase64String(Arg(args, 2) ?? "");
                        m_store.Files.Add(file);
                        string url = m_baseUrl + "files/" + file.Id;
                        MessageRecord m = NewMessage(me,
                            "[文件] " + file.Name + " (" + file.Data.Length + " 字节) " + url,
                            "<a href='" + url + "' target='_blank'>" + System.Web.HttpUtility.HtmlEncode(file.Name) + "</a>");
                        Relay(conn, m, null);
                        break;
                    }

                case ChatCommands.CTS_SUPPORT_SENDANNOUNCEMENT:
                    foreach (Connection c in m_store.Connections.Values)
                    {
                        c.Push(ChatMessageTypes.IncomingBroadcast, null, Arg(args, 1) ?? "", Arg(args, 2) ?? "");
                    }
                    break;

                case ChatCommands.CTS_SUPPORT_SERVERSTATUS:
                    {
                        int agents = 0;
                        foreach (Account a in m_store.Accounts)
                        {
                            if (m_store.IsOnline(a))
                            {
                                agents++;
                            }
                        }
                        string text = string.Format("在线客服 {0} 人，访客 {1} 人，连接 {2} 个，已记录会话 {3} 个，留言 {4} 条",
                            agents, m_store.Visitors.Count, m_store.Connections.Count, m_store.Sessions.Count, m_store.Feedbacks.Count);
                        conn.Push(ChatMessageTypes.IncomingInfoMessage, null, text, System.Web.HttpUtility.HtmlEncode(text));
                        break;
                    }

                case ChatCommands.CTS_SUPPORT_LOADFEEDBACK:
                    PushFeedbackList(conn);
                    break;

                case ChatCommands.CTS_SUPPORT_SETFEEDBACKCOMMENT:
                    {
                        int id;
                        Feedback f = int.TryParse(Arg(args, 1), out id) ? m_store.FindFeedback(id) : null;
                        if (f != null)
                        {
                            f.Comment = Arg(args, 2) ?? "";
                            f.CommentBy = me.DisplayName;
                            PushAgents(ChatMessageTypes.IncomingFeedbackUpdate, null, Store.FeedbackArgs(f));
                        }
                        break;
                    }

                case ChatCommands.CTS_SUPPORT_DELETEFEEDBACK:
                    {
                        int id;
                        Feedback f = int.TryParse(Arg(args, 1), out id) ? m_store.FindFeedback(id) : null;
                        if (f != null && RequireAdmin(conn))
                        {
                            m_store.Feedbacks.Remove(f);
                            PushAgents(ChatMessageTypes.IncomingFeedbackDelete, null, Store.FeedbackArgs(f));
                        }
                        break;
                    }

                case ChatCommands.CTS_SUPPORT_LOADUSERSESSIONS:
                case ChatCommands.CTS_SUPPORT_LOADAGENTSESSIONS:
                    {
                        string userId = Arg(args, 1);
                        bool byAgent = msgid == ChatCommands.CTS_SUPPORT_LOADAGENTSESSIONS;
                        conn.Push(ChatMessageTypes.IncomingSessionReportBegin, null);
                        foreach (SessionRecord s in m_store.Sessions)
                        {
                            string owner = byAgent ? s.AgentUserId : s.CustomerId;
                            if (string.IsNullOrEmpty(userId) || string.Equals(owner, userId, StringComparison.OrdinalIgnoreCase))
                            {
                                conn.Push(ChatMessageTypes.IncomingSessionReport, null, Store.SessionArgs(s));
                            }
                        }
                        conn.Push(ChatMessageTypes.IncomingSessionReportEnd, null);
                        break;
                    }

                case ChatCommands.CTS_SUPPORT_LOADSESSIONMESSAGE:
                    {
                        int id;
                        SessionRecord s = int.TryParse(Arg(args, 1), out id) ? m_store.FindSession(id) : null;
                        conn.Push(ChatMessageTypes.IncomingSessionMessageClear, null);
                        conn.Push(ChatMessageTypes.IncomingSessionMessageBegin, null);
                        if (s != null)
                        {
                            foreach (MessageRecord m in s.Messages)
                            {
                                conn.Push(ChatMessageTypes.IncomingSessionMessage, null, Store.MessageArgs(m));
                            }
                        }
                        conn.Push(ChatMessageTypes.IncomingSessionMessageEnd, null);
                        break;
                    }

                case "CrmNote":
                    {
                        string act = Arg(args, 0);
                        string userId = Arg(args, 1);
                        if (string.IsNullOrEmpty(userId))
                        {
                            break;
                        }
                        if (act == "添加" && !string.IsNullOrEmpty((Arg(args, 2) ?? "").Trim()))
                        {
                            Note n = new Note();
                            n.Id = m_store.NextNote++;
                            n.UserId = userId;
                            n.Text = Arg(args, 2).Trim();
                            n.AgentUserId = me.UserId;
                            n.AgentName = me.DisplayName;
                            n.Time = DateTime.Now;
                            m_store.Notes.Add(n);
                        }
                        conn.Push("eCRM.CustomerNote", null, "Add", userId, m_store.NotesXml(userId));
                        break;
                    }

                case "SendEmail":
                    {
                        int i = args.Length >= 5 ? args.Length - 4 : 0;
                        Mail mail = new Mail();
                        mail.Time = DateTime.Now;
                        mail.Agent = i > 0 ? Arg(args, 0) : me.UserId;
                        mail.From = Arg(args, i);
                        mail.To = Arg(args, i + 1);
                        mail.Subject = Arg(args, i + 2);
                        mail.Content = Arg(args, i + 3);
                        m_store.Outbox.Add(mail);
                        Console.WriteLine("mail from {0} to {1}: {2}", mail.From, mail.To, mail.Subject);
                        break;
                    }

                case ChatCommands.CTS_SUPPORT_ANSWERGOSESSION:
                default:
                    Console.WriteLine("command not handled: " + msgid);
                    break;
            }
        }

        /// <summary>
        /// An agent status as one of Online/Away/Busy/Offline whatever its case (the client's
        /// default MyInfo says "online"); other words are kept as sent, null or "" gives null.
        /// </summary>
        private static string NormalStatus(string status)
        {
            if (string.IsNullOrEmpty(status))
            {
                return null;
            }
            foreach (string known in new string[] { OnlineStatus.Online, OnlineStatus.Away, OnlineStatus.Busy, OnlineStatus.Offline })
            {
                if (string.Equals(known, status, StringComparison.OrdinalIgnoreCase))
                {
                    return known;
                }
            }
            return status;
        }

        private static void SetProperty(NameValueCollection properties, string name, string value)
        {
            if (value == null)
            {
                properties.Remove(name);
            }
            else
            {
                properties[name] = value;
            }
        }

        private static MessageRecord NewMessage(Account sender, string text, string html)
        {
            MessageRecord m = new MessageRecord();
            m.SenderGuid = sender.Guid;
            m.SenderId = sender.UserId;
            m.SenderName = sender.DisplayName;
            m.Text = text ?? "";
            m.Html = html ?? "";
            return m;
        }

        /// <summary>
        /// A message in the sender's place: to everyone there (a whisper only to its target and
        /// the sender); in a visitor's session it is also recorded for the visitor.
        /// </summary>
        private void Relay(Connection conn, MessageRecord m, NameValueCollection nvc)
        {
            if (!conn.IsAgentsPlace)
            {
                SessionRecord session = SessionFor(conn.Place);
                if (session != null)
                {
                    session.Messages.Add(m);
                    session.ActiveTime = m.Time;
                }
            }
            foreach (Connection c in m_store.ConnectionsIn(conn.Place))
            {
                if (!m.Whisper || c.Account == conn.Account || string.Equals(c.Account.UserId, m.TargetId, StringComparison.OrdinalIgnoreCase))
                {
                    c.Push(ChatMessageTypes.IncomingGroupMessage, nvc, Store.MessageArgs(m));
                }
            }
        }

        private void Accept(Visitor v, Account agent)
        {
            v.Status = ChatStatus.SessionStart;
            v.AgentUserId = agent.UserId;
            v.AgentUserName = agent.DisplayName;
            v.Session.AgentUserId = agent.UserId;
            AddNote(v.Session, agent.DisplayName + " 接入了会话");
            PushVisitorChanged(v);
            Console.WriteLine("{0} accepted {1}", agent.UserId, v.UserId);
        }

        #endregion

        #region Visitors' side

        /// <summary>
        /// A visitor arrives (status Browsing). A returning visitor with the same e-mail, or one
        /// that gives its id, keeps its id.
        /// </summary>
        public string VisitorJoin(NameValueCollection q, string ip, string userAgent)
        {
            lock (m_store)
            {
                Visitor v = new Visitor();
                string email = (q["email"] ?? "").Trim();
                if (email.Length > 0)
                {
                    foreach (SessionRecord s in m_store.Sessions)
                    {
                        if (string.Equals(s.Email, email, StringComparison.OrdinalIgnoreCase) && m_store.FindVisitor(s.CustomerId) == null)
                        {
                            v.UserId = s.CustomerId;
                        }
                    }
                }
                string id = (q["id"] ?? "").Trim();
                if (id.Length > 0 && m_store.FindVisitor(id) == null)
                {
                    v.UserId = id;
                }
                int number = m_store.NextVisitor++;
                if (v.UserId == null)
                {
                    v.UserId = "v" + number;
                }
                string name = (q["name"] ?? "").Trim();
                v.IsAnonymous = name.Length == 0;
                v.UserName = v.IsAnonymous ? v.UserId : name;
                v.DisplayName = v.IsAnonymous ? "访客" + number : name;
                v.Email = email;
                v.Status = "Browsing";
                v.Question = q["question"] ?? "";
                Department d = m_store.FindDepartment((q["department"] ?? "").Trim());
                v.Department = d != null ? d.Name : (q["department"] ?? "").Trim();
                v.IPAddress = q["ip"] ?? (string.IsNullOrEmpty(ip) ? "127.0.0.1" : ip);
                v.Culture = q["culture"] ?? "zh-CN";
                v.Platform = q["platform"] ?? PlatformOf(userAgent);
                v.Browser = q["browser"] ?? BrowserOf(userAgent);
                v.Url = q["url"] ?? "";
                v.Referrer = q["referrer"] ?? "";
                v.CustomData = q["data"] ?? "";
                v.BeginTime = v.ActiveTime = DateTime.UtcNow;

                SessionRecord session = new SessionRecord();
                session.Id = m_store.NextSession++;
                session.CustomerId = v.UserId;
                session.DisplayName = v.DisplayName;
                session.Email = v.Email;
                session.IPAddress = v.IPAddress;
                session.Culture = v.Culture;
                session.Platform = v.Platform;
                session.Browser = v.Browser;
                session.DepartmentId = d != null ? d.Id : 0;
                session.Department = v.Department;
                session.Question = v.Question;
                session.Url = v.Url;
                session.Referrer = v.Referrer;
                session.BeginTime = session.ActiveTime = v.BeginTime;
                m_store.Sessions.Add(session);
                v.Session = session;

                m_store.Visitors.Add(v);
                PushVisitorChanged(v);
                Console.WriteLine("visitor joined: {0} {1}", v.UserId, v.DisplayName);
                return v.UserId;
            }
        }

        private static string PlatformOf(string ua)
        {
            ua = ua ?? "";
            if (ua.Contains("Windows")) return "Windows";
            if (ua.Contains("Android")) return "Android";
            if (ua.Contains("iPhone") || ua.Contains("iPad")) return "iOS";
            if (ua.Contains("Mac OS")) return "Mac OS";
            if (ua.Contains("Linux")) return "Linux";
            return "Unknown";
        }

        private static string BrowserOf(string ua)
        {
            ua = ua ?? "";
            foreach (string name in new string[] { "Edge", "Chrome", "Firefox", "Safari", "MSIE", "Opera" })
            {
                if (ua.Contains(name)) return name;
            }
            if (ua.Length > 0)
            {
                return ua.Split(' ')[0];
            }
            return "Unknown";
        }

        /// <summary>
        /// Runs an action on a present visitor; returns an error text when there is none.
        /// </summary>
        private string WithVisitor(string id, Action<Visitor> action)
        {
            lock (m_store)
            {
                Visitor v = m_store.FindVisitor(id);
                if (v == null)
                {
                    return "error: no such visitor " + id;
                }
                action(v);
                return "ok";
            }
        }

        /// <summary>
        /// The visitor asks for help: Waiting. A visitor who was invited accepts the invitation
        /// and is in a chat with the inviting agent.
        /// </summary>
        public string VisitorAsk(string id, string question)
        {
            return WithVisitor(id, delegate(Visitor v)
            {
                if (!string.IsNullOrEmpty(question))
                {
                    v.Question = v.Session.Question = question;
                }
                v.ActiveTime = DateTime.UtcNow;
                if (v.Status == "Inviting" && m_store.FindAccount(v.AgentUserId) != null)
                {
                    Accept(v, m_store.FindAccount(v.AgentUserId));
                    return;
                }
                if (v.Status != ChatStatus.SessionStart)
                {
                    v.Status = "Waiting";
                }
                PushVisitorChanged(v);
            });
        }

        public string VisitorSay(string id, string text)
        {
            return WithVisitor(id, delegate(Visitor v)
            {
                MessageRecord m = new MessageRecord();
                m.SenderGuid = v.Guid;
                m.SenderId = v.UserId;
                m.SenderName = v.DisplayName;
                m.Text = text ?? "";
                m.Html = System.Web.HttpUtility.HtmlEncode(m.Text);
                v.Session.Messages.Add(m);
                v.Session.ActiveTime = v.ActiveTime = m.Time;
                PushPlace(v.UserId, ChatMessageTypes.IncomingGroupMessage, null, Store.MessageArgs(m));
                PushVisitorChanged(v);
            });
        }

        public string VisitorType(string id)
        {
            return WithVisitor(id, delegate(Visitor v)
            {
                PushPlace(v.UserId, ChatMessageTypes.IncomingClearChat, null, v.Guid);
            });
        }

        public string VisitorRate(string id, string grade)
        {
            int value;
            if (!int.TryParse(grade, out value) || value < 0 || value > 5)
            {
                return "error: grade is 0 to 5";
            }
            return WithVisitor(id, delegate(Visitor v)
            {
                v.Session.Rating = value.ToString();
                PushPlace(v.UserId, "Visitor.Grade", null, value.ToString());
            });
        }

        public string VisitorLeave(string id)
        {
            return WithVisitor(id, delegate(Visitor v)
            {
                m_store.Visitors.Remove(v);
                v.ActiveTime = DateTime.UtcNow;
                AddNote(v.Session, v.DisplayName + " 离开了");
                PushAgents(ChatMessageTypes.IncomingItemRemove, null, m_store.CustomerArgs(v));
                PushPlace(v.UserId, ChatMessageTypes.IncomingItemRemove, null, Store.VisitorUserArgs(v));
                Console.WriteLine("visitor left: " + v.UserId);
            });
        }

        public string VisitorFeedback(NameValueCollection q)
        {
            lock (m_store)
            {
                Feedback f = new Feedback();
                f.Id = m_store.NextFeedback++;
                f.Time = DateTime.UtcNow;
                f.CustomerId = q["id"] ?? "";
                Visitor v = m_store.FindVisitor(f.CustomerId);
                f.Name = q["name"] ?? (v != null ? v.UserName : "");
                f.DisplayName = v != null ? v.DisplayName : f.Name;
                f.Email = q["email"] ?? (v != null ? v.Email : "");
                f.Title = q["title"] ?? "";
                f.Content = q["content"] ?? "";
                f.Comment = "";
                f.CommentBy = "";
                m_store.Feedbacks.Add(f);
                PushAgents(ChatMessageTypes.IncomingFeedbackAdd, null, Store.FeedbackArgs(f));
                return f.Id.ToString();
            }
        }

        /// <summary>
        /// What the visitor sees of its session (the current one, or the last after leaving):
        /// one line per message, "time name: text"; whispers between agents are left out.
        /// </summary>
        public string VisitorRead(string id)
        {
            lock (m_store)
            {
                SessionRecord s = SessionFor(id);
                if (s == null)
                {
                    return "error: no such visitor " + id + "\n";
                }
                StringBuilder sb = new StringBuilder();
                foreach (MessageRecord m in s.Messages)
                {
                    if (!m.Whisper)
                    {
                        sb.AppendFormat("{0:yyyy-MM-dd HH:mm:ss} {1}: {2}\n", m.Time.ToLocalTime(), m.SenderName, m.Text);
                    }
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// The visitors present, one line each: id, status, agent, name.
        /// </summary>
        public string VisitorList()
        {
            lock (m_store)
            {
                StringBuilder sb = new StringBuilder();
                foreach (Visitor v in m_store.Visitors)
                {
                    sb.AppendFormat("{0}\t{1}\t{2}\t{3}\n", v.UserId, v.Status, v.AgentUserId ?? "", v.DisplayName);
                }
                return sb.ToString();
            }
        }

        public string OutboxText()
        {
            lock (m_store)
            {
                StringBuilder sb = new StringBuilder();
                foreach (Mail m in m_store.Outbox)
                {
                    sb.AppendFormat("Date: {0:yyyy-MM-dd HH:mm:ss}\nAgent: {1}\nFrom: {2}\nTo: {3}\nSubject: {4}\n\n{5}\n\n----\n",
                        m.Time, m.Agent, m.From, m.To, m.Subject, m.Content);
                }
                return sb.ToString();
            }
        }

        public UploadedFile GetFile(int id)
        {
            lock (m_store)
            {
                return id >= 1 && id <= m_store.Files.Count ? m_store.Files[id - 1] : null;
            }
        }

        #endregion
    }
}
