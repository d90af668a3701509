/*
 * Operator-side chat client that keeps a live session with the server by batching outgoing
 * commands and polling for incoming ones. Public command methods only format a string and queue it
 * in waitsend. SendMessages posts the whole queue as one request, and each Ok reply carries server
 * lines that _HandleChatMessage splits and HandleSTCMessage dispatches into the cached users,
 * customers, items, feedbacks and message queue, raising a chat event for each change. A single
 * timer, guarded by m_delaysend, drives both the polling loop while connected and the delayed
 * login retry after an invalid-token reply. Connect, Disconnect and the reply callbacks share the
 * flags m_isconnecting, m_isconnected, m_reconning and m_disconnectPending, and the order in which
 * they update them decides which late replies are acted on.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;

namespace LiveSupport
{
    public class ChatClient : ClientBase
    {
        /// <summary>
        /// Time at which a scheduled login retry is due. DateTime.MaxValue means no retry is
        /// waiting, which is how Disconnect tells a timer-pending retry from a login request still
        /// in flight.
        /// </summary>
        private DateTime m_reconntime;

        /// <summary>
        /// Set when Disconnect is called while a login is outstanding. The login reply then sends a
        /// logout instead of completing, and a transport failure raises no event.
        /// </summary>
        private bool m_disconnectPending;

        private bool m_asyncConnect;

        /// <summary>
        /// True from the moment a login request is sent until its success or failure callback
        /// clears it, and set again while an automatic retry is scheduled. Connect does nothing
        /// while it is set.
        /// </summary>
        private bool m_isconnecting;

        /// <summary>
        /// True only after an Ok login reply. SendMessages sends nothing while it is false, and
        /// Disconnect or a non-Ok batch reply clears it.
        /// </summary>
        private bool m_isconnected;

        /// <summary>
        /// Online status sent with each login. Connect takes it from the current user before
        /// clearing the caches, so a reconnect keeps the last known status.
        /// </summary>
        private string m_mystatus;

        /// <summary>
        /// True while the automatic retry after an invalid-token reply is scheduled or running. It
        /// makes the timer callback call Connect instead of polling, and keeps Connect from raising
        /// UserConnecting a second time.
        /// </summary>
        private bool m_reconning;

        #region 扩展数据
        /// <summary>
        /// 客服的客户列表
        /// </summary>
        private List<ChatCustomer> m_customers;

        /// <summary>
        /// 客户缓冲
        /// </summary>
        private Dictionary<string, ChatCustomer> m_customerCache;

        /// <summary>
        /// 留言反馈列表
        /// </summary>
        private List<SupportFeedback> m_feedbacks;

        /// <summary>
        /// 命令项缓冲
        /// </summary>
        private Dictionary<string, ChatItem> m_chatItemCache;

        /// <summary>
        /// 部门缓冲
        /// </summary>
        private string m_departmentCache;

        /// <summary>
        /// 消息缓冲
        /// </summary>
        private Queue<ChatMessage> m_messages;
        #endregion

        /// <summary>
        /// 当前登录用户信息
        /// </summary>
        private ChatUser m_user;

        /// <summary>
        /// 当前聊天室信息
        /// </summary>
        private ChatPlace m_place;

        /// <summary>
        /// 当前用户属性
        /// </summary>
        private NameValueCollection m_property;

        /// <summary>
        /// 发送回应时间
        /// </summary>
        private DateTime m_responseTime;

        /// <summary>
        /// 发送定时间隔
        /// </summary>
        private TimeSpan m_stamp;

        /// <summary>
        /// 值班员列表
        /// </summary>
        private List<ChatUser> m_userlist;

        /// <summary>
        /// 服务器人员缓冲
        /// </summary>
        private Dictionary<string, ChatUser> m_userCache;

        /// <summary>
        /// 聊天重试时间
        /// </summary> 
        private static int m_staytime = 1000;

        /// <summary>
        /// 访问类型变量
        /// 为true开启登录访问类型
        /// 为false禁用
        /// </summary>
        internal bool IncludeAppSession = true;

        /// <summary>
        /// Outgoing command strings waiting for the next SendMessages batch. SendMessages swaps in
        /// a new list, so commands pushed while a request is in flight go into the following batch;
        /// Connect empties it through _ClearChatCache.
        /// </summary>
        private ArrayList waitsend;

        /// <summary>
        /// Counts incoming group messages handled by HandleSTCMessage; this class never resets it.
        /// </summary>
        public int DebugMessageCount;

        /// <summary>
        /// 延缓数据发送标识
        /// </summary>
        private bool m_delaysend;

        /// <summary>
        /// Context returned by SendRequest for the batch in flight. SendMessages checks its IsDelay
        /// flag to decide whether a new batch may replace it.
        /// </summary>
        private ISendContext m_sendingctx;
        /// <summary>
        /// True while a batch request is outstanding. _sendSucessed ignores a reply once this has
        /// been cleared, for example by Disconnect.
        /// </summary>
        private bool m_sending;
        /// <summary>
        /// The batch last handed to SendRequest. When it was non-empty, _sendSucessed sends again
        /// at once rather than waiting for the timer.
        /// </summary>
        private string[] m_sendMessages;

        /// <summary>
        /// 刷新计数
        /// </summary>
        private int m_refreshCount;

        /// <summary>
        /// When SendMessages last added a refresh command. Together with m_typeDelay it limits
        /// refreshes to one per four seconds while the operator is typing.
        /// </summary>
        private DateTime m_refreshTime;

        /// <summary>
        /// Last time SetIsTyping was called.
        /// </summary>
        private DateTime m_typeDelay;

        /// <summary>
        /// Raised after an Ok login reply, right after the Login chat event.
        /// </summary>
        public event EventHandler Connected;

        /// <summary>
        /// waitsend must exist before _ClearChatCache runs, because _ClearChatCache calls
        /// waitsend.Clear. m_messages and m_property are created only here, so they are kept across
        /// later reconnects.
        /// </summary>
        public ChatClient(string url, string clientType)
            : base(url, clientType)
        {
            waitsend = new ArrayList();
            m_messages = new Queue<ChatMessage>();
            m_property = new NameValueCollection();
            _ClearChatCache();
        }

        /// <summary>
        /// Raised when a connected session ends, either through Disconnect or through a non-Ok
        /// reply to a batch.
        /// </summary>
        public event EventHandler Disconected;

        /// <summary>
        /// Sends the online-ask command with no arguments. now true passes false as SendRequest's
        /// fourth argument, the value Connect(true) uses for a blocking login; now false passes
        /// true.
        /// </summary>
        private void _SendOnlineAskMessage(bool now)
        {
            if (now)
            {
                SendRequest(ChatCommands.OnlineAskMessage, null, null, false, null, null);
            }
            else
            {
                SendRequest(ChatCommands.OnlineAskMessage, null, null, true, null, null);
            }
        }

        /// <summary>
        /// 接受客户对话
        /// </summary>
        public void AcceptCustomer(string custuserid)
        {
            // Like every command method, this only queues the command. It reaches the server with
            // the next batch, and only while connected; any result comes back later as server
            // messages.
            PushCTSMessage(
                ChatCommands.CTS_SUPPORT_ACCEPT,
                null,
                "custuserid",
                custuserid);
        }

        /// <summary>
        /// 添加客服人员
        /// </summary>
        public void AddAgent(string department, string agentname)
        {
            PushCTSMessage(
                ChatCommands.CTS_SUPPORT_ADDAGENT,
                null,
                "department",
                department,
                agentname);
        }

        /// <summary>
        /// Replaces the sender and target with the matching entries of the operator list when
        /// found, so stored messages share the ChatUser objects returned by Users. Unknown ids keep
        /// the objects parsed from the message.
        /// </summary>
        private void _AppendMessage(ChatMessage msg)
        {
            if (msg.Sender != null)
            {
                ChatUser user = this.FindUser(msg.Sender.UserId);
                if (user != null)
                {
                    msg.Sender = user;
                }
            }
            if (msg.Target != null)
            {
                ChatUser user = this.FindUser(msg.Target.UserId);
                if (user != null)
                {
                    msg.Target = user;
                }
            }
            m_messages.Enqueue(msg);
            // The queue is trimmed in steps. When it reaches 201 entries the 50 oldest are
            // dropped, leaving 151, so trimming happens once per 50 new messages rather than on
            // every append.
            if (m_messages.Count > 200)
            {
                for (int i = 0; i < 50; i++)
                {
                    m_messages.Dequeue();
                }
            }
        }

        /// <summary>
        /// Answers a session request identified by guid, sending the ChatParams true or false
        /// string for accept.
        /// </summary>
        public void AnswerGoSession(string guid, bool accept)
        {
            PushCTSMessage(
                ChatCommands.CTS_SUPPORT_ANSWERGOSESSION,
                null,
                "guid", guid,
                accept ? ChatParams.ParamsTrue : ChatParams.ParamsFalse);
        }

        /// <summary>
        /// 改变状态到离线
        /// </summary>
        public void ChangeToOffline(string userid)
        {
            PushCTSMessage(
                ChatCommands.CTS_SUPPORT_CHANGEOFFLINE,
                null,
                "userid", userid);
        }

        /// <summary>
        /// Non-blocking login. Because waiting is true, m_asyncConnect is set and an invalid-token
        /// reply schedules no retry.
        /// </summary>
        public void Connect()
        {
            Connect(false);
        }

        /// <summary>
        /// Starts a login only when neither connected nor connecting; otherwise the call is
        /// ignored. With now true the request is sent blocking, and the base class's _err is thrown
        /// if the login has not succeeded by the time SendRequest returns. With now false the
        /// outcome is left to _connectSuccessed or _connectDisconected.
        /// </summary>
        public void Connect(bool now)
        {
            bool waiting = !now;
            // Cancels any scheduled retry marker before a new login, so Disconnect no longer
            // treats a retry as pending.
            m_reconntime = DateTime.MaxValue;
            if (!m_isconnected && !m_isconnecting)
            {
                m_responseTime = DateTime.Now;
                m_isconnecting = true;
                m_disconnectPending = false;
                // m_asyncConnect holds the waiting flag. Only a call with now true (m_asyncConnect
                // false) schedules an automatic retry on an invalid-token reply.
                m_asyncConnect = waiting;
                if (this.m_user != null)
                {
                    // Read before _ClearChatCache sets m_user to null. When no user is known, the
                    // previous m_mystatus is kept.
                    m_mystatus = this.m_user.OnlineStatus;
                }
                // This also drops any commands queued while disconnected. It resets users,
                // customers, items and feedbacks so the server can resend them after login.
                _ClearChatCache();
                NameValueCollection args = new NameValueCollection();

                // The operator login type is added only when IncludeAppSession is true; the online
                // status is always sent.
                if (this.IncludeAppSession)
                {
                    args[ChatParams.LoginType] = ChatParams.LoginTypes.Operator;
                }
                args[ChatParams.OnlineStatus] = m_mystatus;

                SendRequest(ChatCommands.LoginMessage,
                    null,
                    args,
                    waiting,
                    new EventHandler(_connectSuccessed),
                    new EventHandler(_connectDisconected));

                // During an automatic retry, the first attempt has already raised UserConnecting.
                if (!this.m_reconning)
                {
                    _InvokeChatEvent(ChatEvents.UserConnecting, "", null, null);
                }

                // Example: with Connect(true), an invalid-token reply schedules a retry and leaves
                // m_isconnected false, so the error is still thrown here even though a retry is
                // pending.
                if (!waiting && !this.m_isconnected)
                {
                    throw this._err;
                }
            }
        }

        /// <summary>
        /// Handles the login reply held in the base class's _res. A reply that arrives when no
        /// login is pending is ignored. The flags are reset to the failed state first, so each
        /// branch only sets what differs from it.
        /// </summary>
        private void _connectSuccessed(object sender, EventArgs e)
        {
            if (this.m_isconnecting)
            {
                m_responseTime = DateTime.Now;
                m_isconnecting = false;
                m_isconnected = false;
                m_reconning = false;
                // Disconnect was called while this login was in flight, so the server session is
                // closed with a logout request instead of being used.
                if (m_disconnectPending)
                {
                    m_disconnectPending = false;
                    SendRequest(ChatCommands.ChatLogoutMessage, null, null, false, null, null);
                }
                else
                {
                    switch (_res.ReturnCode)
                    {
                        case ChatResults.Ok:
                            {
                                if (_res.Cookie != null)
                                {
                                    chatcookie = _res.Cookie;
                                }
                                // Marks the session connected and arms the polling timer before
                                // raising events. Handlers that queue commands therefore find the
                                // connection already up, and SendMessages will send their
                                // commands.
                                m_isconnected = true;
                                _OfflineTimer();
                                this._InvokeChatEvent(
                                    ChatEvents.Login,
                                    _res.ReturnCode,
                                    null,
                                    null
                                );

                                if (this.Connected != null)
                                {
                                    this.Connected(this, EventArgs.Empty);
                                }
                                break;
                            }
                        // Trace: a blocking Connect gets this reply and schedules one retry. The
                        // retry calls Connect(), which is non-blocking, so m_asyncConnect becomes
                        // true. A second invalid-token reply then raises LoginFailed without
                        // scheduling another retry, which gives at most one automatic retry per
                        // blocking Connect.
                        case ChatResults.InvaildToken:
                            {
                                if (_res.Cookie != null)
                                {
                                    chatcookie = _res.Cookie;
                                }
                                // The retry sets m_isconnecting and m_reconning again and arms the
                                // timer for the polling interval (m_stamp). When the timer fires,
                                // _OfflineTimer_TimesUp calls Connect again.
                                if (!this.m_asyncConnect)
                                {
                                    this.m_isconnecting = true;
                                    this.m_reconning = true;
                                    // m_reconntime only marks the retry as pending for Disconnect.
                                    // The delay actually used is the timer interval from
                                    // GetTimeoutInterval.
                                    this.m_reconntime = DateTime.Now.AddMilliseconds(m_staytime);
                                    // Arms nothing if a tick is already pending (m_delaysend
                                    // true); that pending tick then performs the retry.
                                    _OfflineTimer();
                                }
                                this._InvokeChatEvent(
                                    ChatEvents.LoginFailed,
                                    _res.ReturnCode,
                                    null,
                                    null);
                                OnError(new Exception("login failed. code=" + _res.ReturnCode));
                                break;
                            }

                        // These codes and any code not listed are handled alike. LoginFailed
                        // carries the server message, the error goes to OnError, and no retry is
                        // scheduled.
                        case ChatResults.InvaildIdentity:
                        case ChatResults.InvaildOperator:
                        case ChatResults.InvaildCustomer:
                        case ChatResults.InvaildPlace:
                        case ChatResults.NeedJoinPlace:
                        case ChatResults.PlaceNotOpen:
                        case ChatResults.SessionTimeout:
                        case ChatResults.NeedRelogin:
                        case ChatResults.ReloginError:
                        case ChatResults.NotSignIn:
                            {
                                this._InvokeChatEvent(
                                   ChatEvents.LoginFailed,
                                   _res.ReturnCode,
                                   _res.ServerMessage,
                                   null);
                                OnError(new Exception("login failed. code=" + _res.ReturnCode + " ; serverMsg:" + _res.ServerMessage));
                                break;
                            }
                        default:
                            {
                                this._InvokeChatEvent(
                                    ChatEvents.LoginFailed,
                                    _res.ReturnCode,
                                    _res.ServerMessage,
                                    null);
                                OnError(new Exception("login failed. code=" + _res.ReturnCode + " ; serverMsg:" + _res.ServerMessage));
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Called when the login request fails at transport level; the sender is the exception when
        /// one is available. All connection flags are cleared, so a later Connect can start again.
        /// </summary>
        private void _connectDisconected(object sender, EventArgs e)
        {
            m_responseTime = DateTime.Now;
            m_isconnecting = false;
            m_isconnected = false;
            m_reconning = false;
            // A transport failure after Disconnect raises no event; the pending disconnect flag is
            // just cleared.
            if (m_disconnectPending)
            {
                m_disconnectPending = false;
            }
            else
            {
                // With an exception, its text goes to the LoginFailed event and is appended to
                // operator.error in the application start-up folder. The StreamWriter opens in
                // append mode, so it creates the file when missing.
                Exception ex = sender as Exception;
                if (ex != null)
                {
                    this._InvokeChatEvent(
                        ChatEvents.LoginFailed,
                        "",
                        ex.ToString(),
                        null);

                    // 捕获login时候的错误信息，写入log
                    string msg = ex.ToString();
                    StreamWriter writer = new StreamWriter(Application.StartupPath + "//operator.error", true);
                    writer.WriteLine(msg);
                    writer.Close();
                }
                else
                {
                    this._InvokeChatEvent(
                        ChatEvents.LoginFailed,
                        "",
                        null,
                        null);
                }
            }
        }

        /// <summary>
        /// Queues a department deletion; the department list itself is refreshed only by later
        /// IncomingDepartmentInformation messages.
        /// </summary>
        public void DeleteDepartment(string department)
        {
            PushCTSMessage(
                ChatCommands.CTS_SUPPORT_DELETEDEPARTMENT,
                null,
                "department", department);
        }
        
        /// <summary>
        /// 删除留言反馈
        /// </summary>
        /// <param name="feedbackid">id</param>
        public void DeleteFeedback(int feedbackid)
        {
            // The feedback id is sent as its decimal string. The local list changes only when the
            // server answers with IncomingFeedbackDelete.
            PushCTSMessage(
                ChatCommands.CTS_SUPPORT_DELETEFEEDBACK,
                null,
                "feedbackid", feedbackid.ToString());
        }

        /// <summary>
        /// Clears m_sending first, so a batch reply still in flight is ignored. The order of checks
        /// matters: a timer-pending retry is dropped first, so the m_isconnecting test that follows
        /// does not mistake it for a login in flight and set m_disconnectPending.
        /// </summary>
        public void Disconnect(bool now)
        {
            m_sending = false;
            // An invalid-token retry still waiting on the timer has no login outstanding: it is
            // dropped, so that a later Connect logs in again.
            if (m_reconning && m_reconntime != DateTime.MaxValue)
            {
                m_isconnecting = false;
                m_reconning = false;
            }
            m_reconntime = DateTime.MaxValue;
            if (m_isconnecting)
            {
                m_disconnectPending = true;
                m_reconning = false;
            }
            // Only an established session raises Disconected and UserDisconnect and sends the
            // online-ask command. now is forwarded to choose how that request is sent.
            if (m_isconnected)
            {
                m_isconnected = false;
                if (Disconected != null)
                {
                    Disconected(this, EventArgs.Empty);
                }
                this._InvokeChatEvent(
                    ChatEvents.UserDisconnect,
                    "",
                    null,
                    null);

                _SendOnlineAskMessage(now);
            }
        }

        /// <summary>
        /// 根据客户端ID查找客户
        /// </summary>
        public ChatCustomer FindCustomer(string custid)
        {
            // Linear search of the current customer list, ignoring case. Returns null when no id
            // matches, including after Connect has emptied the list.
            foreach (ChatCustomer item in m_customers)
            {
                if (StringComparer.InvariantCultureIgnoreCase.Equals(item.UserId, custid))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// 根据客服ID查找客服
        /// </summary>
        public ChatUser FindUser(string userid)
        {
            // Linear search of the operator list, ignoring case. _AppendMessage and
            // SendWhisperMessage use it to resolve ids to the shared ChatUser objects.
            foreach (ChatUser item in m_userlist)
            {
                if (StringComparer.InvariantCultureIgnoreCase.Equals(item.UserId, userid))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取属性
        /// </summary>
        public string GetProperty(string name)
        {
            // Returns null for names the server never set. Values come from IncomingSetProperty
            // messages and are kept across reconnects.
            return m_property[name];
        }

        /// <summary>
        /// 返回客服数
        /// </summary>
        public int GetUserCount()
        {
            // Counts the operators currently in the list, including any added before the last
            // reply was handled.
            return m_userlist.Count;
        }

        /// <summary>
        /// Keeps m_customerCache and m_customers in step. The cache always takes the new object,
        /// keyed by user id ignoring case, and the previously cached object, if any, is passed as
        /// the old value of CustomerChanged. Only msgid equal to IncomingUnregisterSession removes
        /// an entry; any other id adds a customer or replaces the one with the same id.
        /// </summary>
        private void _HandleCustomerInformation(string msgid, ItemArgs args, ChatItem chatitem)
        {
            ChatCustomer newcustomer = new ChatCustomer();
            newcustomer.FromItemArgs(args);
            ChatCustomer olduser = null;
            m_customerCache.TryGetValue(newcustomer.UserId, out olduser);
            m_customerCache[newcustomer.UserId] = newcustomer;
            int index = m_customers.FindIndex(
                delegate(ChatCustomer listitem)
                {
                    return StringComparer.InvariantCultureIgnoreCase.Equals(
                        listitem.UserId,
                        newcustomer.UserId);
                });
            // Removing an id that is not in the list raises no event, but the cache still holds
            // the new object.
            if (msgid == ChatMessageTypes.IncomingUnregisterSession)
            {
                if (index != -1)
                {
                    m_customers.RemoveAt(index);
                    this._InvokeChatEvent(
                        ChatEvents.CustomerChanged,
                        ChatActions.Removed,
                        newcustomer,
                        olduser);
                }
            }
            else
            {
                if (index == -1)
                {
                    m_customers.Add(newcustomer);
                    this._InvokeChatEvent(
                        ChatEvents.CustomerChanged,
                        ChatActions.Added,
                        newcustomer,
                        olduser);
                }
                else
                {
                    m_customers[index] = newcustomer;
                    this._InvokeChatEvent(
                        ChatEvents.CustomerChanged,
                        ChatActions.Changed,
                        newcustomer,
                        olduser);
                }
            }
        }

        /// <summary>
        /// args[0] is the item type and args[1] its guid. Every item is cached by guid, removed
        /// ones too with Exists false. ItemChanged is raised before the type-specific handlers run,
        /// so its handlers see the user and customer lists not yet updated. Other item types stop
        /// after ItemChanged.
        /// </summary>
        private void _HandleChatItem(string msgtype, ItemArgs args, NameValueCollection nvc)
        {
            string itemtype = args[0];
            string guid = args[1];
            ChatItem item = new ChatItem();
            item.Type = itemtype;
            item.Guid = guid;
            item.Args = args;
            item.Nvc = nvc;
            item.Exists = true;
            if (msgtype == ChatMessageTypes.IncomingItemRemove)
            {
                item.Exists = false;
            }
            ChatItem olditem = null;
            m_chatItemCache.TryGetValue(guid, out olditem);
            m_chatItemCache[guid] = item;
            this._InvokeChatEvent(
                ChatEvents.ItemChanged,
                msgtype,
                item,
                olditem);
            switch (itemtype)
            {
                case ChatItemTypes.CustomerType:
                    {
                        _HandleCustomerInformation(msgtype, args, item);
                        break;
                    }
                case ChatItemTypes.OperatorType:
                    {
                        _HandleUserInformation(msgtype, args, item);
                        break;
                    }
            }
        }

        /// <summary>
        /// 处理Chat消息
        /// </summary>
        private void _HandleChatMessage(string message)
        {
            // Splits one raw server line into id, named values and positional args. Two events are
            // raised before dispatch: IncomingMessage with the raw text, and an event with an
            // empty name whose second argument is the message id, so listeners see every message,
            // including ids HandleSTCMessage does not handle.
            string msgid;
            string[] args;
            NameValueCollection nvc;

            ChatUtility.SplitMsg(
                message,
                out msgid,
                out nvc,
                out args);

            _InvokeChatEvent(
                ChatEvents.IncomingMessage,
                "",
                message,
                null);

            _InvokeChatEvent(
                "",
                msgid,
                args,
                nvc);

            HandleSTCMessage(msgid, new ItemArgs(args, nvc), nvc, message);
        }

        /// <summary>
        /// Dispatches one server message by id. Because it is virtual, a subclass can handle extra
        /// ids or change the handling and call this method for the rest. Ids not listed are ignored
        /// here.
        /// </summary>
        protected virtual void HandleSTCMessage(string msgid, ItemArgs args, NameValueCollection nvc, string rawmsg)
        {
            switch (msgid)
            {
                // Replaces the chat place. PlaceChanged receives the new and old place; the old
                // one is null after a fresh Connect.
                case ChatMessageTypes.IncomingLogin:
                    {
                        ChatPlace newplace = new ChatPlace();
                        newplace.FromArgs(args);
                        ChatPlace oldplace = m_place;
                        m_place = newplace;
                        this._InvokeChatEvent(
                            ChatEvents.PlaceChanged,
                            "",
                            newplace,
                            oldplace);
                        break;
                    }
                // Replaces the current user, which also changes the status that the next Connect
                // sends.
                case ChatMessageTypes.IncomingUserInformation:
                    {
                        ChatUser user = new ChatUser();
                        user.FromItemArgs(args);
                        ChatUser olduser = m_user;
                        m_user = user;
                        this._InvokeChatEvent(
                            ChatEvents.UserInformationChanged,
                            "",
                            user,
                            olduser);
                        break;
                    }
                case ChatMessageTypes.IncomingItemInforMation:
                case ChatMessageTypes.IncomingItemRemove:
                case ChatMessageTypes.IncomingItemClear:
                    {
                        this._HandleChatItem(msgid, args, nvc);
                        break;
                    }
                // Group messages are counted, resolved against the operator list and kept in the
                // bounded message queue before NewMessage is raised.
                case ChatMessageTypes.IncomingGroupMessage:
                    {
                        this.DebugMessageCount++;
                        ChatMessage msg = new ChatMessage();
                        msg.Type = ChatMessageTypes.IncomingGroupMessage;
                        msg.FromArgs(args);
                        this._AppendMessage(msg);
                        this._InvokeChatEvent(
                            ChatEvents.NewMessage,
                            "",
                            msg,
                            null);
                        break;
                    }
                case ChatMessageTypes.IncomingClearChat:
                    {
                        // Users returns a copy, so handlers may change the user list during this
                        // loop. The inner break stops at the first operator whose Guid equals
                        // args[0], and the outer break ends the case; when nothing matches, no
                        // event is raised.
                        foreach (ChatUser user in this.Users)
                        {
                            if (user.Guid == args[0])
                            {
                                this._InvokeChatEvent(
                                    ChatEvents.UserSpeak,
                                    "",
                                    user,
                                    null
                                    );
                                break;
                            }
                        }
                        break;
                    }
                case ChatMessageTypes.IncomingKick:
                    {
                        this._InvokeChatEvent(
                            ChatEvents.GotMsg,
                            "",
                            args[0],
                            args[1]);
                        break;
                    }
                case ChatMessageTypes.IncomingInfoMessage:
                    {
                        this._InvokeChatEvent(
                            ChatEvents.GotErr,
                            "",
                            args[0],
                            args[1]);
                        break;
                    }
                // Returning here has the same effect as the break of the other cases, because
                // nothing follows the switch.
                case ChatMessageTypes.IncomingStaticText:
                    {
                        return;
                    }
                case ChatMessageTypes.IncomingBroadcast:
                    {
                        this._InvokeChatEvent(
                            ChatEvents.GotBroadcast,
                            "",
                            args[0],
                            args[1]);
                        break;
                    }
                case ChatMessageTypes.IncomingDepartmentInformation:
                    {
                        // Only the latest department text is kept; LastDepartmentXml returns it.
                        m_departmentCache = args[0];
                        break;
                    }
                case ChatMessageTypes.IncomingFeedbackFull:
                    {
                        SupportFeedback fb = new SupportFeedback();
                        fb.FromArgs(args);

                        // A full-feedback message appends; the list is emptied when a full list
                        // begins (IncomingFeedbackBegin), so a reload does not repeat entries.
                        m_feedbacks.Add(fb);

                        this._InvokeChatEvent(
                            ChatEvents.FeedbackAdded,
                            "",
                            fb,
                            null);

                        break;
                    }
                case ChatMessageTypes.IncomingFeedbackUpdate:
                    {
                        SupportFeedback fb = new SupportFeedback();
                        fb.FromArgs(args);

                        // The break right after the replacement leaves the foreach before its
                        // enumerator advances; advancing after the list has changed would throw
                        // InvalidOperationException. When no feedback has the id, the list is
                        // unchanged but FeedbackUpdated is still raised.
                        foreach (SupportFeedback item in m_feedbacks)
                        {
                            if (item.FeedbackId == fb.FeedbackId)
                            {
                                m_feedbacks[m_feedbacks.IndexOf(item)] = fb;
                                break;
                            }
                        }

                        this._InvokeChatEvent(
                            ChatEvents.FeedbackUpdated,
                            "",
                            fb,
                            null);

                        break;
                    }

                // A newly received feedback is appended like a full-list entry but raises
                // FeedbackReceived instead of FeedbackAdded.
                case ChatMessageTypes.IncomingFeedbackAdd:
                    {
                        SupportFeedback fb = new SupportFeedback();
                        fb.FromArgs(args);
                        m_feedbacks.Add(fb);

                        this._InvokeChatEvent(
                            ChatEvents.FeedbackReceived,
                            "",
                            fb,
                            null);
                        break;
                    }

                case ChatMessageTypes.IncomingFeedbackBegin:
                    {
                        m_feedbacks.Clear();
                        this._InvokeChatEvent(
                            ChatEvents.FeedbackCleared,
                            "",
                            null,
                            null);
                        break;
                    }

                case ChatMessageTypes.IncomingFeedbackEnd:
                    {
                        this._InvokeChatEvent(
                            ChatEvents.FeedbackEnded,
                            "",
                            null,
                            null);
                        break;
                    }

                case ChatMessageTypes.IncomingFeedbackDelete:
                    {
                        SupportFeedback fb = new SupportFeedback();
                        fb.FromArgs(args);
                        // RemoveAll drops every entry with that id, duplicates included. Only the
                        // id of the parsed feedback is used for matching.
                        m_feedbacks.RemoveAll(item => item.FeedbackId == fb.FeedbackId);

                        this._InvokeChatEvent(
                            ChatEvents.FeedbackDeleted,
                            "",
                            fb,
                            null);

                        break;
                    }

                // Session reports are not cached here. Each one is parsed and passed straight to
                // the history events, so listeners must keep their own list between Begin and End.
                case ChatMessageTypes.IncomingSessionReportFull:
                    {
                        this._InvokeChatEvent(
                            ChatEvents.HistorySessionReceived,
                            "",
                            null,
                            null);

                        break;
                    }

                case ChatMessageTypes.IncomingSessionReport:
                    {
                        SupportSession ss = new SupportSession();
                        ss.FromArgs(args);
                        this._InvokeChatEvent(
                            ChatEvents.HistorySessionAdded,
                            "",
                            ss,
                            null);

                        break;
                    }

                case ChatMessageTypes.IncomingSessionReportBegin:
                    {
                        this._InvokeChatEvent(
                            ChatEvents.HistorySessionCleared,
                            "",
                            null,
                            null);
                        break;
                    }

                case ChatMessageTypes.IncomingSessionReportEnd:
                    {
                        this._InvokeChatEvent(
                            ChatEvents.HistorySessionEnded,
                            "",
                            null,
                            null);
                        break;
                    }

                case ChatMessageTypes.IncomingSessionUpdate:
                    {
                        SupportSession ss = new SupportSession();
                        ss.FromArgs(args);
                        this._InvokeChatEvent(
                            ChatEvents.HistorySessionUpdated,
                            "",
                            ss,
                            null);

                        break;
                    }

                case ChatMessageTypes.IncomingSessionMessageClear:
                    {
                        this._InvokeChatEvent(
                            ChatEvents.SessionMessageCleared,
                            "",
                            null,
                            null);
                        break;
                    }

                case ChatMessageTypes.IncomingSessionMessageBegin:
                    {
                        this._InvokeChatEvent(
                            ChatEvents.SessionMessageBegined,
                            "",
                            null,
                            null);
                        break;
                    }

                // Session history messages get the group-message type, but unlike
                // IncomingGroupMessage they are not added to the message queue or counted.
                case ChatMessageTypes.IncomingSessionMessage:
                    {
                        ChatMessage msg = new ChatMessage();
                        msg.Type = ChatMessageTypes.IncomingGroupMessage;
                        msg.FromArgs(args);
                        this._InvokeChatEvent(
                            ChatEvents.SessionMessageAdded,
                            "",
                            msg,
                            null);
                        break;
                    }

                case ChatMessageTypes.IncomingSessionMessageEnd:
                    {
                        this._InvokeChatEvent(
                            ChatEvents.SessionMessageEnded,
                            "",
                            null,
                            null);
                        break;
                    }

                case ChatMessageTypes.IncomingDownLoadsFile:
                    {
                        // Only args[0] is passed on; any further arguments are not used by this
                        // case.
                        this._InvokeChatEvent(
                            ChatEvents.GotDownloadFile,
                            "",
                            args[0],
                            null);
                        break;
                    }
                case ChatMessageTypes.IncomingSetProperty:
                    {
                        // A later value for the same name replaces the earlier one.
                        this.m_property[args[0]] = args[1];
                        break;
                    }
            }
        }

        /// <summary>
        /// Mirrors _HandleCustomerInformation for operators, with two differences. The user is
        /// marked online unless the item was removed, in which case it becomes offline with the
        /// Leave status. Removal is triggered by IncomingItemRemove, and any other message type
        /// adds or replaces the operator with the same id.
        /// </summary>
        private void _HandleUserInformation(string msgtype, ItemArgs args, ChatItem chatitem)
        {
            ChatUser newuser = new ChatUser();
            newuser.FromItemArgs(args);
            newuser.IsOnline = true;
            if (!chatitem.Exists)
            {
                newuser.IsOnline = false;
                newuser.OnlineStatus = ChatUserStatusByServer.Leave;
            }
            ChatUser olduser = null;
            m_userCache.TryGetValue(newuser.UserId, out olduser);
            m_userCache[newuser.UserId] = newuser;
            int index = m_userlist.FindIndex(
                delegate(ChatUser listitem)
                {
                    return StringComparer.InvariantCultureIgnoreCase.Equals(
                        listitem.UserId,
                        newuser.UserId);
                });
            if (msgtype == ChatMessageTypes.IncomingItemRemove)
            {
                if (index != -1)
                {
                    m_userlist.RemoveAt(index);
                    this._InvokeChatEvent(
                        ChatEvents.UserChanged,
                        ChatActions.Removed,
                        newuser,
                        olduser);
                }
            }
            else
            {
                if (index == -1)
                {
                    m_userlist.Add(newuser);
                    this._InvokeChatEvent(
                        ChatEvents.UserChanged,
                        ChatActions.Added,
                        newuser,
                        olduser);
                }
                else
                {
                    m_userlist[index] = newuser;
                    this._InvokeChatEvent(
                        ChatEvents.UserChanged,
                        ChatActions.Changed,
                        newuser,
                        olduser);
                }
            }
        }

        /// <summary>
        /// Queues an invitation for the customer; acceptance arrives later through item and
        /// customer updates.
        /// </summary>
        public void InviteCustomer(string custuserid)
        {
            PushCTSMessage(
                ChatCommands.CTS_SUPPORT_INVITE,
                null,
                "custuserid",
                custuserid);
        }

        /// <summary>
        /// customerid goes as the named first argument and agentid as the next positional one.
        /// </summary>
        public void InviteToSession(string customerid, string agentid)
        {
            PushCTSMessage(
                ChatCommands.CTS_SUPPORT_INVITETOSESSION,
                null,
                "customerid",
                customerid,
                agentid);
        }

        /// <summary>
        /// Becomes true only in the Ok branch of the login reply.
        /// </summary>
        public bool IsConnected()
        {
            return m_isconnected;
        }

        /// <summary>
        /// Also true while an automatic retry waits on the timer.
        /// </summary>
        public bool IsConnecting()
        {
            return m_isconnecting;
        }

        /// <summary>
        /// Throws for null rather than returning false; the comparison uses the user id only.
        /// </summary>
        public bool IsMyInfo(ChatUser user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            return this.IsMyInfo(user.UserId);
        }

        /// <summary>
        /// Compares ids ignoring case. Returns false before any user is known, unless MyInfo has
        /// already stored its placeholder user.
        /// </summary>
        public bool IsMyInfo(string userid)
        {
            if (m_user == null)
            {
                return false;
            }
            return StringComparer.InvariantCultureIgnoreCase.Equals(m_user.UserId, userid);
        }

        /// <summary>
        /// 获取指定客服的所有会话
        /// </summary>
        public void LoadAgentSessions(string userid)
        {
            // Results arrive as IncomingSessionReport messages bracketed by Begin and End.
            PushCTSMessage(
                ChatCommands.CTS_SUPPORT_LOADAGENTSESSIONS,
                null,
                "userid",
                userid);
        }

        /// <summary>
        /// 获取指定客户的会话
        /// </summary>
        public void LoadCustomerSessions(string userid)
        {
            PushCTSMessage(
                ChatCommands.CTS_SUPPORT_LOADUSERSESSIONS,
                null,
                "userid",
                userid);
        }

        /// <summary>
        /// 请求反馈信息
        /// </summary>
        public void LoadFeedbackHistory()
        {
            // Sends an empty string as the only argument. The server reply starts with
            // IncomingFeedbackBegin, which empties the local list.
            PushCTSMessage(
               ChatCommands.CTS_SUPPORT_LOADFEEDBACK,
                null,
                "");
        }

        public void LoadServerStatus()
        {
            PushCTSMessage(
                ChatCommands.CTS_SUPPORT_SERVERSTATUS,
                null,
                "");
        }

        /// <summary>
        /// The session id is sent as its decimal string; messages come back through the
        /// SessionMessage events.
        /// </summary>
        public void LoadSessionMessages(int sessionid)
        {
            PushCTSMessage(
                ChatCommands.CTS_SUPPORT_LOADSESSIONMESSAGE,
                null,
                "session",
                sessionid.ToString());
        }

        public void LoadSetting(string name)
        {
            PushCTSMessage(
                ChatCommands.CTS_SUPPORT_LOADSETTING,
                null,
                "name",
                name);
        }

        public void NewDepartment(string newname)
        {
            PushCTSMessage(
                ChatCommands.CTS_SUPPORT_NEWDEPARTMENT,
                null,
                "newname",
                newname);
        }

        /// <summary>
        /// Timer callback. m_delaysend is cleared first so _OfflineTimer can arm the next tick.
        /// During a retry, m_isconnecting is cleared because Connect ignores calls while it is set.
        /// While connected, the timer is re-armed before SendMessages, so polling continues even if
        /// the batch fails. When neither holds, ticks stop until the next Ok login arms the timer.
        /// </summary>
        private void _OfflineTimer_TimesUp()
        {
            m_delaysend = false;
            if (m_reconning)
            {
                this.m_isconnecting = false;
                this.Connect();
            }
            else
            {
                if (this.m_isconnected)
                {
                    _OfflineTimer();
                    SendMessages();
                }
            }
        }

        /// <summary>
        /// 发送Operator文件
        /// </summary>
        /// <param name="filename"></param>
        public void OperatorSendFile(string filename)
        {
            // The whole file is read into memory and sent as Base64 text, which is a third larger:
            // a 3,000-byte file becomes 4,000 characters. Only the file name, not its folder, is
            // sent.
            byte[] bytecontent;
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                bytecontent = new byte[fs.Length];
                fs.Read(bytecontent, 0, bytecontent.Length);
            }
            string base64content = Convert.ToBase64String(bytecontent);
            PushCTSMessage(
                ChatCommands.CTS_SUPPORT_UPLOADFILE,
                null,
                "filename", Path.GetFileName(filename),
                base64content);
        }

        /// <summary>
        /// Queues a preformatted command and asks AsyncManager to run SendMessages. While
        /// disconnected that run sends nothing, so the command waits in waitsend until a batch goes
        /// out or the next Connect clears it.
        /// </summary>
        public void PushCTSMessage(string message)
        {
            this.waitsend.Add(message);
            AsyncManager.AddCallback(SendMessages);
        }

        /// <summary>
        /// Formats the command with ChatUtility.JoinToMsg, the same helper SendMessages uses for
        /// the refresh command.
        /// </summary>
        public void PushCTSMessage(string msgid, NameValueCollection nvc, params string[] args)
        {
            PushCTSMessage(
                ChatUtility.JoinToMsg(msgid, nvc, args)
                );
        }

        /// <summary>
        /// The department goes as the named first argument and userid as the next positional one.
        /// </summary>
        public void RemoveAgent(string department, string userid)
        {
            PushCTSMessage(
                ChatCommands.CTS_SUPPORT_REMOVEAGENT,
                null,
                "department", department,
                userid);
        }

        public void RenameDepartment(string department, string newname)
        {
            PushCTSMessage(
                ChatCommands.CTS_SUPPORT_RENAMEDEPARTMENT,
                null,
                "department", department,
                newname);
        }

        /// <summary>
        /// Replaces the caches with fresh containers instead of clearing them. The dictionaries
        /// ignore case, matching the case-insensitive list lookups. The message queue and property
        /// collection are not touched.
        /// </summary>
        private void _ClearChatCache()
        {
            this.waitsend.Clear();

            this.m_place = null;
            this.m_user = null;

            this.m_chatItemCache = new Dictionary<string, ChatItem>(StringComparer.InvariantCultureIgnoreCase);
            this.m_userCache = new Dictionary<string, ChatUser>(StringComparer.InvariantCultureIgnoreCase);
            this.m_userlist = new List<ChatUser>();

            this.m_customerCache = new Dictionary<string, ChatCustomer>(StringComparer.InvariantCultureIgnoreCase);
            this.m_customers = new List<ChatCustomer>();

            this.m_feedbacks = new List<SupportFeedback>();
            this.m_departmentCache = null;
        }

        /// <summary>
        /// 保存配置数据
        /// </summary>
        public void SaveSetting(string name, string data)
        {
            // data is sent unchanged after the name; the server's answer, if any, is not handled
            // by a dedicated case here.
            PushCTSMessage(
                ChatCommands.CTS_SUPPORT_SAVESETTING,
                null,
                "name", name,
                data);
        }

        public void SendAnnouncement(string text, string html)
        {
            // Both the plain text and the HTML form are sent, in that order, after the named first
            // argument.
            PushCTSMessage(
                ChatCommands.CTS_SUPPORT_SENDANNOUNCEMENT,
                null,
                "text",
                text,
                html);
        }

        public void SendEmotion(string emotion)
        {
            // The emotion name goes both into the named values and as the first positional
            // argument, followed by three nulls and "1", all passed as they stand.
            NameValueCollection nvc = new NameValueCollection();
            nvc[ChatParams.EmotionName] = emotion;
            PushCTSMessage(
                ChatCommands.CTS_SUPPORT_SEND_EMOTION,
                nvc,
                emotion,
                null,
                null,
                null,
                "1");
        }

        public bool SendMessage(string text, string html)
        {
            string userid = null;
            string username = null;
            // With a null target id and name, the command is a group message. It always returns
            // true because it only queues the command.
            string messagetype = ChatMessageTypes.OutgoingGroupMessage;
            PushCTSMessage(
                ChatCommands.CTS_SUBMIT_MESSAGE,
                null,
                text,
                html,
                userid,
                username,
                messagetype);
            return true;
        }

        public bool SendWhisperMessage(string userid, string text, string html)
        {
            ChatUser touser = this.FindUser(userid);
            // Returns false with nothing queued when the id is not in the operator list. Otherwise
            // it sends the stored user's id and display name, not the text the caller passed.
            if (touser == null)
            {
                return false;
            }
            string targetuserid = touser.UserId;
            string username = touser.DisplayName;
            string messagetype = ChatMessageTypes.OutgoingWhisperMessage;
            PushCTSMessage(
                ChatCommands.CTS_SUBMIT_MESSAGE,
                null,
                text,
                html,
                targetuserid,
                username,
                messagetype);
            return true;
        }

        /// <summary>
        /// 设置客服公开属性
        /// </summary>
        public void SetAgentPublicProperty(string agentid, string name, string strval)
        {
            // Unlike SetPublicProperty, no comparison with a current value is made, so every call
            // queues a command.
            PushCTSMessage(
                ChatCommands.CTS_SUPPORT_SET_AGENT_PUBLIC_PROPERTY,
                null,
                "agentid", agentid,
                name,
                strval);
        }

        /// <summary>
        /// 设置留言反馈回复
        /// </summary>
        /// <param name="feedbackid">id</param>
        /// <param name="comment">comment</param>
        public void SetFeedbackComment(int feedbackid, string comment)
        {
            // The feedback id is sent as its decimal string, followed by the comment.
            PushCTSMessage(
                ChatCommands.CTS_SUPPORT_SETFEEDBACKCOMMENT,
                null,
                "feedbackid", feedbackid.ToString(),
                comment);
        }

        /// <summary>
        /// 输入状态
        /// </summary>
        public void SetIsTyping()
        {
            // Only records the time. While this is under four seconds old, SendMessages adds a
            // refresh command at most once every four seconds.
            this.m_typeDelay = DateTime.Now;
        }

        public void SetOnlineStatus(string onlinestatus)
        {
            // The new status reaches m_user only when the server sends fresh user information.
            PushCTSMessage(
                ChatCommands.CTS_SUPPORT_SETUSERSTATUS,
                null,
                "onlineStatus",
                onlinestatus);
        }

        /// <summary>
        /// 设置私有属性
        /// </summary>
        public void SetPrivateProperty(string name, string strval)
        {
            // Compares with MyInfo's current value, so an unchanged value sends nothing. The local
            // value changes only when the server sends new user information.
            if (this.MyInfo.PrivateProperties[name] != strval)
            {
                PushCTSMessage(
                    ChatCommands.CTS_SUPPORT_SET_PRIVATE_PROPERTY,
                    null,
                    "name", name,
                    strval);
            }
        }

        /// <summary>
        /// 设置公开属性
        /// </summary>
        public void SetPublicProperty(string name, string strval)
        {
            // Same rule as SetPrivateProperty, using the public property collection.
            if (this.MyInfo.PublicProperties[name] != strval)
            {
                PushCTSMessage(
                    ChatCommands.CTS_SUPPORT_SET_PUBLIC_PROPERTY,
                    null,
                    "name", name,
                    strval);
            }
        }

        /// <summary>
        /// Arms one timer tick using the configured interval. m_delaysend keeps at most one tick
        /// pending, so calls from the login reply and from the tick itself do not stack.
        /// </summary>
        private void _OfflineTimer()
        {
            if (!m_delaysend)
            {
                m_delaysend = true;
                AsyncManager.SetTimeout(GetTimeoutInterval(), new Callback(_OfflineTimer_TimesUp));
            }
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        private void SendMessages()
        {
            // Sends all queued commands as one request, and only while connected. A batch in
            // flight blocks a new one unless its context reports IsDelay; then the old request is
            // told to Ignore and the new batch replaces it. The batch may be empty, which makes
            // the call a poll for server messages.
            if (this.m_isconnected)
            {
                if (m_sending)
                {
                    if (!this.m_sendingctx.IsDelay)
                    {
                        return;
                    }
                    this.m_sendingctx.Ignore();
                }
                // Example: typing at t=0 s, last refresh at t=-5 s, a call at t=2 s. Typing was 2
                // s ago, under 4, and the last refresh 7 s ago, over 4, so a refresh is queued and
                // m_refreshTime becomes t=2 s; a call at t=3 s adds none.
                if (DateTime.Now - m_typeDelay < TimeSpan.FromSeconds(4)
                    && DateTime.Now - m_refreshTime > TimeSpan.FromSeconds(4))
                {
                    m_refreshTime = DateTime.Now;
                    this.waitsend.Add(ChatUtility.JoinToMsg(ChatCommands.CTS_SUPPORT_REFRESH, null, null));
                }
                // The swap hands the current list to this batch and gives PushCTSMessage an empty
                // one for later commands.
                ArrayList ms = this.waitsend;
                this.waitsend = new ArrayList();
                this.m_sendMessages = (string[])ms.ToArray(typeof(string));
                this.m_sendingctx = SendRequest(
                    ChatCommands.CTS_SUPPORT_SENDING,
                    this.m_sendMessages,
                    null,
                    true,
                    new EventHandler(_sendSucessed),
                    new EventHandler(_sendFailed));
                this.m_sending = true;
            }
        }

        /// <summary>
        /// Ignored when disconnected or when no batch is outstanding. On Ok, the next batch goes
        /// out at once if the last one carried commands or new ones are waiting; otherwise the next
        /// timer tick polls. The returned messages are handled after that request is sent, each on
        /// its own, and an exception from one goes to OnError without stopping the rest.
        /// </summary>
        private void _sendSucessed(object sender, EventArgs e)
        {
            if (!this.m_isconnected)
            {
                return;
            }
            if (!this.m_sending)
            {
                return;
            }
            this.m_sending = false;
            this.m_responseTime = DateTime.Now;
            if (_res.ReturnCode == ChatResults.Ok)
            {
                if (_res.Cookie != null)
                {
                    chatcookie = this._res.Cookie;
                }
                if ((this.m_sendMessages.Length > 0) || (this.waitsend.Count > 0))
                {
                    SendMessages();
                }
                this.m_refreshCount++;
                foreach (string message in this._res.Messages)
                {
                    try
                    {
                        this._HandleChatMessage(message);
                    }
                    catch (Exception ex)
                    {
                        OnError(ex);
                    }
                }
            }
            else
            {
                // Any other code ends the session. Clearing m_isconnected also stops the timer
                // from re-arming, and the online-ask command is sent non-blocking before
                // UserDisconnect and Disconected are raised.
                this.m_isconnected = false;
                _SendOnlineAskMessage(false);
                this._InvokeChatEvent(
                    ChatEvents.UserDisconnect,
                    _res.ReturnCode,
                    _res.ServerMessage,
                    null);
                if (this.Disconected != null)
                {
                    this.Disconected(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// A transport failure leaves the session marked connected. m_sending is cleared so the
        /// next timer tick can send a new batch; the commands of this batch are not put back into
        /// waitsend.
        /// </summary>
        private void _sendFailed(object sender, EventArgs e)
        {
            this.m_sending = false;
            this.m_responseTime = DateTime.Now;
            this.OnError(this._err);
        }

        public void TransferToSession(string customerid, string agentid)
        {
            // customerid goes as the named first argument and agentid as the next positional one.
            PushCTSMessage(
                ChatCommands.CTS_SUPPORT_TRANSTOSESSION,
                null,
                "customerid",
                customerid,
                agentid);
        }

        /// <summary>
        /// True when both are the same reference or both are null; otherwise both must be non-null
        /// with ids equal ignoring case, for example "Op1" and "op1".
        /// </summary>
        public static bool UserEquals(ChatUser user1, ChatUser user2)
        {
            return user1 == user2 ||
                (user1 != null &&
                user2 != null &&
                StringComparer.InvariantCultureIgnoreCase.Equals(user1.UserId, user2.UserId));
        }

        public ChatCustomer[] Customers
        {
            // Returns a copy, so callers can change it without affecting the cached list.
            get { return this.m_customers.ToArray(); }
        }

        public SupportFeedback[] Feedbacks
        {
            get
            {
                // A copy in arrival order, which HandleSTCMessage may change through later
                // feedback messages.
                return this.m_feedbacks.ToArray();
            }
        }

        /// <summary>
        /// 返回部门信息
        /// </summary>
        public string LastDepartmentXml
        {
            get { return this.m_departmentCache; }
        }

        /// <summary>
        /// 消息队列
        /// </summary>
        public ChatMessage[] Messages
        {
            get
            {
                // A copy, oldest first, holding at most 200 messages because of the trimming in
                // _AppendMessage.
                return this.m_messages.ToArray();
            }
        }

        /// <summary>
        /// 当前用户信息
        /// </summary>
        public ChatUser MyInfo
        {
            get
            {
                // When no user information is known, a placeholder user with fixed values is
                // created and stored. Because it is stored, IsMyInfo and the status the next
                // Connect sends use it until the server sends user information or Connect clears
                // it.
                if (this.m_user == null)
                {
                    this.m_user = new ChatUser();
                    this.m_user.AppearOffline = false;
                    this.m_user.Description = "";
                    this.m_user.DisplayName = "zenvalor";
                    this.m_user.Guid = "zenvalor_id";
                    this.m_user.OnlineStatus = "online";
                }
                return this.m_user;
            }
        }

        /// <summary>
        /// 当前回话
        /// </summary>
        public ChatPlace Place
        {
            get { return this.m_place; }
        }

        /// <summary>
        /// 获取发送时间
        /// </summary>
        public DateTime ResponseTime
        {
            get { return this.m_responseTime; }
        }

        internal TimeSpan GetTimeoutInterval()
        {
            // The same interval times both polling while connected and the delay before an
            // automatic login retry. A change applies from the next time the timer is armed.
            return this.m_stamp;
        }

        internal void SetTimeoutInterval(TimeSpan value)
        {
            this.m_stamp = value;
        }

        /// <summary>
        /// 用户列表
        /// </summary>
        public ChatUser[] Users
        {
            get
            {
                // Returns a copy, so HandleSTCMessage and event handlers can iterate it while the
                // list changes.
                return this.m_userlist.ToArray();
            }
        }
    }
}
