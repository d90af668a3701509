/*
 * Shared string constants for the chat client: command names, parameter names and values, server
 * return codes, event keys for AttachChatEvent, list actions, message types and status values.
 * Many entries alias others, so one wire string can appear under several names.
 * ClientBase._InvokeChatEvent splits dotted event values of the form "Type.Name" at the first dot,
 * and they reach handlers attached under "Type" and under "Type.Name". Incoming data must be
 * matched against the string values, which often differ from the constant names.
 */
using System;

namespace LiveSupport
{
    /// <summary>
    /// 客户端发往服务器的命令。
    /// </summary>
    public static class ChatCommands
    {
        /// <summary>
        /// The first three commands use short wire names; the rest repeat the constant name as
        /// their value. SendRequest compares the command against LoginMessage to raise the
        /// ("NetworkChange", "Connecting") event before posting.
        /// </summary>
        public const string LoginMessage = "LOGIN";
        public const string OnlineAskMessage = "ONLINEASK";
        public const string ChatLogoutMessage = "LOGOUT";
        public const string CTS_SUPPORT_SENDING = "CTS_SUPPORT_SENDING";
        public const string CTS_SUPPORT_REFRESH = "CTS_SUPPORT_REFRESH";
        public const string CTS_SUPPORT_ACCEPT = "CTS_SUPPORT_ACCEPT";
        public const string CTS_SUPPORT_ADDAGENT = "CTS_SUPPORT_ADDAGENT";
        public const string CTS_SUPPORT_ANSWERGOSESSION = "CTS_SUPPORT_ANSWERGOSESSION";
        public const string CTS_SUPPORT_CHANGEOFFLINE = "CTS_SUPPORT_CHANGEOFFLINE";
        public const string CTS_SUPPORT_DELETEDEPARTMENT = "CTS_SUPPORT_DELETEDEPARTMENT";
        public const string CTS_SUPPORT_DELETEFEEDBACK = "CTS_SUPPORT_DELETEFEEDBACK";
        public const string CTS_SUPPORT_INVITE = "CTS_SUPPORT_INVITE";
        public const string CTS_SUPPORT_INVITETOSESSION = "CTS_SUPPORT_INVITETOSESSION";
        public const string CTS_SUPPORT_LOADAGENTSESSIONS = "CTS_SUPPORT_LOADAGENTSESSIONS";
        public const string CTS_SUPPORT_LOADUSERSESSIONS = "CTS_SUPPORT_LOADUSERSESSIONS";
        public const string CTS_SUPPORT_LOADFEEDBACK = "CTS_SUPPORT_LOADFEEDBACK";
        public const string CTS_SUPPORT_SERVERSTATUS = "CTS_SUPPORT_SERVERSTATUS";
        public const string CTS_SUPPORT_LOADSESSIONMESSAGE = "CTS_SUPPORT_LOADSESSIONMESSAGE";
        public const string CTS_SUPPORT_LOADSETTING = "CTS_SUPPORT_LOADSETTING";
        public const string CTS_SUPPORT_SAVESETTING = "CTS_SUPPORT_SAVESETTING";
        public const string CTS_SUPPORT_NEWDEPARTMENT = "CTS_SUPPORT_NEWDEPARTMENT";
        public const string CTS_SUPPORT_RENAMEDEPARTMENT = "CTS_SUPPORT_RENAMEDEPARTMENT";
        public const string CTS_SUPPORT_REMOVEAGENT = "CTS_SUPPORT_REMOVEAGENT";
        public const string CTS_SUPPORT_UPLOADFILE = "CTS_SUPPORT_UPLOADFILE";
        public const string CTS_SUPPORT_SENDANNOUNCEMENT = "CTS_SUPPORT_SENDANNOUNCEMENT";
        public const string CTS_SUPPORT_SEND_EMOTION = "CTS_SUPPORT_SEND_EMOTION";
        public const string CTS_SUBMIT_MESSAGE = "CTS_SUBMIT_MESSAGE";
        public const string CTS_SUPPORT_SET_AGENT_PUBLIC_PROPERTY = "CTS_SUPPORT_SET_AGENT_PUBLIC_PROPERTY";
        public const string CTS_SUPPORT_SETFEEDBACKCOMMENT = "CTS_SUPPORT_SETFEEDBACKCOMMENT";
        public const string CTS_SUPPORT_SETUSERSTATUS = "CTS_SUPPORT_SETUSERSTATUS";
        public const string CTS_SUPPORT_SET_PRIVATE_PROPERTY = "CTS_SUPPORT_SET_PRIVATE_PROPERTY";
        public const string CTS_SUPPORT_SET_PUBLIC_PROPERTY = "CTS_SUPPORT_SET_PUBLIC_PROPERTY";
        public const string CTS_SUPPORT_TRANSTOSESSION = "CTS_SUPPORT_TRANSTOSESSION";
    }

    /// <summary>
    /// 请求参数名与取值。
    /// </summary>
    public static class ChatParams
    {
        /// <summary>
        /// Keys for the args table that BuildRequest copies into the request JSON; the values in
        /// that table are sent as strings.
        /// </summary>
        public const string LoginType = "LoginType";
        public const string OnlineStatus = "OnlineStatus";
        public const string EmotionName = "EmotionName";
        /// <summary>
        /// Boolean parameter text. "True" is the exact, case-sensitive value that ChatCustomer and
        /// ChatUser compare item arguments against, so other spellings such as "true" read as false
        /// there.
        /// </summary>
        public const string ParamsTrue = "True";
        public const string ParamsFalse = "False";

        public static class LoginTypes
        {
            /// <summary>
            /// Same value as ChatItemTypes.OperatorType.
            /// </summary>
            public const string Operator = "Operator";
        }
    }

    /// <summary>
    /// 服务器返回码。Ok 与 ChannelMsg 的 "Connection"/"Connected" 一致。
    /// </summary>
    public static class ChatResults
    {
        /// <summary>
        /// Return codes are compared as strings, and several values differ from their names: Ok is
        /// "Connected", InvaildOperator is "NotEnable", PlaceNotOpen is "Locked" and NotSignIn is
        /// "NotLogin". A check written against the name text instead of the constant will not
        /// match.
        /// </summary>
        public const string Ok = "Connected";
        public const string InvaildToken = "InvaildToken";
        public const string InvaildIdentity = "InvaildIdentity";
        public const string InvaildOperator = "NotEnable";
        public const string InvaildCustomer = "InvaildCustomer";
        public const string InvaildPlace = "InvaildPlace";
        public const string NeedJoinPlace = "NeedJoinPlace";
        public const string PlaceNotOpen = "Locked";
        public const string SessionTimeout = "SessionTimeout";
        public const string NeedRelogin = "NeedRelogin";
        public const string ReloginError = "ReloginError";
        public const string NotSignIn = "NotLogin";
    }

    /// <summary>
    /// ChatClient 触发的事件。形如 "类型.名称" 的值在名称为空时按 (类型, 名称) 送达。
    /// </summary>
    public static class ChatEvents
    {
        /// <summary>
        /// Dotted keys are split at the first dot: UserConnecting becomes type "Connection" with
        /// name "Connecting", so it reaches handlers attached to "Connection" and to
        /// "Connection.Connecting". ClientBase's handler table ignores case.
        /// </summary>
        public const string UserConnecting = "Connection.Connecting";
        public const string Login = "Connection";
        /// <summary>
        /// Login and LoginFailed share the value "Connection", as do ChatEvent.TYPE_CONNECTED and
        /// both ChatClientOpCodes entries. A handler attached under any of them receives all of
        /// them, so success and failure must be told apart by the event name or arguments.
        /// </summary>
        public const string LoginFailed = "Connection";
        public const string UserDisconnect = "Connection.Disconnect";
        public const string CustomerChanged = "Customer";
        public const string UserChanged = "User";
        public const string ItemChanged = "Item";
        public const string IncomingMessage = "Incoming";
        public const string PlaceChanged = "Place";
        public const string UserInformationChanged = "MyInfo";
        /// <summary>
        /// For example, NewMessage is delivered as ("Message", "Receive"), so a handler on
        /// "Message" sees it along with every other "Message.*" event.
        /// </summary>
        public const string NewMessage = "Message.Receive";
        public const string UserSpeak = "User.Typing";
        public const string GotMsg = "Notice.Notice";
        public const string GotErr = "Notice.System";
        public const string GotBroadcast = "Notice.Broadcast";
        /// <summary>
        /// The SupportFeedback and SupportFeedbackList prefixes match ChatEvent.SupportFeedback and
        /// ChatEvent.SupportFeedbackList. The name parts Load, Save, Delete, New and ClearAll match
        /// ChatEventAction, so subscribers can attach by type and switch on the name.
        /// </summary>
        public const string FeedbackAdded = "SupportFeedback.Load";
        public const string FeedbackUpdated = "SupportFeedback.Save";
        public const string FeedbackDeleted = "SupportFeedback.Delete";
        public const string FeedbackReceived = "SupportFeedbackList.New";
        public const string FeedbackCleared = "SupportFeedbackList.ClearAll";
        public const string FeedbackEnded = "SupportFeedbackList.End";
        public const string HistorySessionReceived = "Session.Received";
        public const string HistorySessionAdded = "Session.AddSession";
        public const string HistorySessionCleared = "Session.Clear";
        public const string HistorySessionEnded = "Session.End";
        public const string HistorySessionUpdated = "Session.Update";
        public const string SessionMessageCleared = "Chat.Clear";
        public const string SessionMessageBegined = "Chat.Begin";
        public const string SessionMessageAdded = "Chat.AddMessage";
        public const string SessionMessageEnded = "Chat.End";
        public const string GotDownloadFile = "File.Download";
    }

    /// <summary>
    /// 列表项变化的动作（ChannelMsg 的 "User" 事件名）。
    /// </summary>
    public static class ChatActions
    {
        /// <summary>
        /// Wire names of list-item actions. Removed ("Leave") is reused as
        /// SupportCommand.CustomerRemoved and ChatServerCommand.GoneCustomer.
        /// </summary>
        public const string Added = "Join";
        public const string Changed = "Update";
        public const string Removed = "Leave";
    }

    /// <summary>
    /// 服务器发往客户端的消息类型。形如 "类型.名称" 的消息按 (类型, 名称) 原样送达订阅者。
    /// </summary>
    public static class ChatMessageTypes
    {
        public const string IncomingLogin = "STC_LOGIN";
        public const string IncomingUserInformation = "STC_USERINFO";
        public const string IncomingItemInforMation = "STC_ITEM_INFO";
        public const string IncomingItemRemove = "STC_ITEM_REMOVE";
        public const string IncomingItemClear = "STC_ITEM_CLEAR";
        /// <summary>
        /// IncomingUnregisterSession is the same string as IncomingItemRemove, so the two cannot
        /// appear as separate case labels in one switch, because C# rejects duplicate constant
        /// labels.
        /// </summary>
        public const string IncomingUnregisterSession = IncomingItemRemove;
        /// <summary>
        /// Lower-case and without the STC_ prefix; plain string comparisons against it are
        /// case-sensitive, while the handler table in ClientBase is not.
        /// </summary>
        public const string IncomingGroupMessage = "whisper";
        public const string IncomingClearChat = "STC_CLEARCHAT";
        public const string IncomingKick = "STC_KICK";
        public const string IncomingInfoMessage = "STC_INFO";
        public const string IncomingStaticText = "STC_STATICTEXT";
        public const string IncomingBroadcast = "STC_BROADCAST";
        /// <summary>
        /// A dotted value. Passed as a raw message event ("", value), it is delivered as ("Server",
        /// "GetDepartmentsResult"), matching ChatCommand.Server and
        /// ChatServerCommand.GetDepartmentsResult.
        /// </summary>
        public const string IncomingDepartmentInformation = "Server.GetDepartmentsResult";
        public const string IncomingFeedbackFull = "STC_FEEDBACK_FULL";
        public const string IncomingFeedbackUpdate = "STC_FEEDBACK_UPDATE";
        public const string IncomingFeedbackAdd = "STC_FEEDBACK_ADD";
        public const string IncomingFeedbackBegin = "STC_FEEDBACK_BEGIN";
        public const string IncomingFeedbackEnd = "STC_FEEDBACK_END";
        public const string IncomingFeedbackDelete = "STC_FEEDBACK_DELETE";
        public const string IncomingSessionReportFull = "STC_SESSION_FULL";
        public const string IncomingSessionReport = "STC_SESSION";
        public const string IncomingSessionReportBegin = "STC_SESSION_BEGIN";
        public const string IncomingSessionReportEnd = "STC_SESSION_END";
        public const string IncomingSessionUpdate = "STC_SESSION_UPDATE";
        public const string IncomingSessionMessageClear = "STC_SESSIONMSG_CLEAR";
        public const string IncomingSessionMessageBegin = "STC_SESSIONMSG_BEGIN";
        public const string IncomingSessionMessage = "STC_SESSIONMSG";
        public const string IncomingSessionMessageEnd = "STC_SESSIONMSG_END";
        public const string IncomingDownLoadsFile = "STC_DOWNLOADFILE";
        public const string IncomingSetProperty = "STC_SETPROPERTY";
        public const string OutgoingGroupMessage = "GroupMessage";
        public const string OutgoingWhisperMessage = "WhisperMessage";
    }

    public static class ChatItemTypes
    {
        /// <summary>
        /// Item type values found at argument [0] of an item's ItemArgs, per the layouts documented
        /// on ChatCustomer and ChatUser.
        /// </summary>
        public const string CustomerType = "Customer";
        public const string OperatorType = "Operator";
    }

    public static class ChatUserStatusByServer
    {
        /// <summary>
        /// Resolves to "Offline"; C# allows a const to refer to OnlineStatus even though
        /// OnlineStatus is declared further down.
        /// </summary>
        public const string Leave = OnlineStatus.Offline;
    }

    /// <summary>
    /// 客服在线状态。
    /// </summary>
    public static class OnlineStatus
    {
        /// <summary>
        /// Status values. LCC.Data.ChatBuddy re-exports all four, exposing Busy as Status_Blocked.
        /// </summary>
        public const string Online = "Online";
        public const string Away = "Away";
        public const string Busy = "Busy";
        public const string Offline = "Offline";
    }

    /// <summary>
    /// 客户状态：已接入会话。
    /// </summary>
    public static class ChatStatus
    {
        public const string SessionStart = "Accepted";
    }

    /// <summary>
    /// 界面订阅的事件类型，与 ChatEvents 相同。
    /// </summary>
    public static class ChatEvent
    {
        public const string SupportFeedback = "SupportFeedback";
        public const string SupportFeedbackList = "SupportFeedbackList";
        /// <summary>
        /// These aliases resolve to "MyInfo", "Customer", "Connection" and "SupportFeedbackList" in
        /// turn, so TYPE_CONNECTED also catches LoginFailed events.
        /// </summary>
        public const string TYPE_USER_JOINED = ChatEvents.UserInformationChanged;
        public const string TYPE_CUSTOMER_JOINED = ChatEvents.CustomerChanged;
        public const string TYPE_CONNECTED = ChatEvents.Login;
        public const string TYPE_FEEDBACK = SupportFeedbackList;
    }

    public static class ChatEventAction
    {
        /// <summary>
        /// Event name parts that follow the type in dotted ChatEvents values such as
        /// "SupportFeedback.Save".
        /// </summary>
        public const string Load = "Load";
        public const string Save = "Save";
        public const string Delete = "Delete";
        public const string ClearAll = "ClearAll";
        public const string New = "New";
    }

    public static class SupportCommand
    {
        /// <summary>
        /// CustomerListChanged ("CustomerList") is the only value here not taken from another
        /// class; the rest alias "MyInfo", "Customer" and "Leave".
        /// </summary>
        public const string CustomerListChanged = "CustomerList";
        public const string MyInfoChanged = ChatEvents.UserInformationChanged;
        public const string CustomerChanged = ChatEvents.CustomerChanged;
        public const string CustomerRemoved = ChatActions.Removed;
    }

    public static class ChatCommand
    {
        public const string Server = "Server";
    }

    public static class ChatServerCommand
    {
        public const string GetDepartmentsResult = "GetDepartmentsResult";
        public const string NewAgentResult = "NewAgentResult";
        /// <summary>
        /// Aliases resolving to "User", "MyInfo", "Customer" and "Leave". Any handler keyed on
        /// these strings also receives the ChatEvents and ChatActions entries with the same text.
        /// </summary>
        public const string OnlineUpdate = ChatEvents.UserChanged;
        public const string OnlineUpdateOK = ChatEvents.UserInformationChanged;
        public const string RegisterCustomer = ChatEvents.CustomerChanged;
        public const string GoneCustomer = ChatActions.Removed;
    }

    public static class ChatResult
    {
        public const string UserIdNotFound = "UserIdNotFound";
    }

    public static class ChatClientOpCodes
    {
        /// <summary>
        /// Both op codes resolve to "Connection" and are equal to each other;
        /// ChatEvents.UserDisconnect is the dotted "Connection.Disconnect".
        /// </summary>
        public const string ev_Connected = ChatEvents.Login;
        public const string ev_Disconnected = ChatEvents.Login;
    }
}

namespace LCC.Data
{
    /// <summary>
    /// 客服状态（菜单使用）；Blocked 即不接受会话的忙碌状态。
    /// </summary>
    public static class ChatBuddy
    {
        /// <summary>
        /// Menu-facing aliases of OnlineStatus; Status_Blocked carries the "Busy" value.
        /// </summary>
        public const string Status_Online = LiveSupport.OnlineStatus.Online;
        public const string Status_Away = LiveSupport.OnlineStatus.Away;
        public const string Status_Blocked = LiveSupport.OnlineStatus.Busy;
        public const string Status_Offline = LiveSupport.OnlineStatus.Offline;
    }
}
