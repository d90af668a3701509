/*
 * Posts chat commands to one URL as JSON, turns the replies into Response objects and callbacks,
 * and routes chat events to subscribers. SendRequest builds the body and runs the HTTP exchange
 * inline or on a pool thread; Complete then stores the reply in _res or the error in _err and
 * calls onOk or onFail. Events go through _InvokeChatEvent, which splits dotted keys and calls
 * AllEvent, then the type handler, then the type.name handler. Dispose sets Closed, after which
 * finished requests raise nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace LiveSupport
{
    /// <summary>
    /// 聊天服务的传输层：把命令以 JSON POST 到服务地址，把回应交给 ChatClient，并分发聊天事件。
    /// 请求携带 command、messages、args、chatcookie 和客户端类型（要登录的场所）；
    /// 回应为 ReturnCode、Cookie、ServerMessage、Messages。
    /// </summary>
    public class ClientBase : IDisposable
    {
        /// <summary>
        /// 服务器的一次回应。
        /// </summary>
        public class Response
        {
            public string ReturnCode;
            public string Cookie;
            public string ServerMessage;
            /// <summary>
            /// Starts empty, and Run also replaces a null Messages from the JSON, so callers can
            /// iterate it without a null check.
            /// </summary>
            public string[] Messages = new string[0];
        }

        /// <summary>
        /// Per-request state returned to the caller: Run fills Result or Error, Complete reads
        /// them, and Ignore lets the caller drop the callbacks.
        /// </summary>
        private class SendContext : ISendContext
        {
            public DateTime Start = DateTime.Now;
            public bool Ignored;
            public Response Result;
            public Exception Error;

            public bool IsDelay
            {
                // True once more than DelayTime (15 s) has passed since this context was created
                // at the start of SendRequest.
                get { return DateTime.Now - Start > DelayTime; }
            }

            public void Ignore()
            {
                Ignored = true;
            }
        }

        /// <summary>
        /// 超过这个时间仍未回应的请求视为延迟。
        /// </summary>
        private static readonly TimeSpan DelayTime = TimeSpan.FromSeconds(15);

        private readonly string m_url;
        private readonly string m_clientType;
        /// <summary>
        /// Used by every request created after it is set; SetCookie swaps the container for later
        /// requests.
        /// </summary>
        private CookieContainer m_cookies = new CookieContainer();
        /// <summary>
        /// Keys ignore case, so handlers attached under "whisper" and "Whisper" share one entry.
        /// </summary>
        private Dictionary<string, ChatEventHandler> m_handlers = new Dictionary<string, ChatEventHandler>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Complete sets _res only on success and _err only on failure, so each keeps its value
        /// across requests of the other kind.
        /// </summary>
        protected Response _res = new Response();
        protected Exception _err;
        protected string chatcookie;

        public bool Closed;

        public event ChatEventHandler AllEvent;

        public ClientBase(string url, string clientType)
        {
            m_url = url;
            m_clientType = clientType;
        }

        public string Url
        {
            get { return m_url; }
        }

        public void SetCookie(CookieContainer cookies)
        {
            m_cookies = cookies;
        }

        public void AttachAllEvent(ChatEventHandler handler)
        {
            AllEvent += handler;
        }

        public void DetachAllEvent(ChatEventHandler handler)
        {
            AllEvent -= handler;
        }

        /// <summary>
        /// 订阅事件：key 为事件类型，或 "类型.名称"。
        /// </summary>
        public void AttachChatEvent(string key, ChatEventHandler handler)
        {
            ChatEventHandler old;
            // When the key is missing, old stays null, and null + handler is just handler, so
            // first and later attaches take the same path.
            m_handlers.TryGetValue(key, out old);
            m_handlers[key] = old + handler;
        }

        public void DetachChatEvent(string key, ChatEventHandler handler)
        {
            ChatEventHandler old;
            if (m_handlers.TryGetValue(key, out old))
            {
                // Removing the last handler leaves a null entry instead of deleting the key;
                // _InvokeChatEvent skips null entries.
                m_handlers[key] = old - handler;
            }
        }

        /// <summary>
        /// 触发事件。类型形如 "A.B" 时按 (A, B) 送达；原始消息事件 ("", "A.B") 同样按 (A, B) 送达。
        /// </summary>
        protected void _InvokeChatEvent(string type, string name, object p1, object p2)
        {
            // For example, ("Chat.AddMessage", x) becomes type "Chat", name "AddMessage", and the
            // part after the dot replaces any name passed in. Because the test is dot > 0, a
            // leading dot is not split. A raw message ("", "Server.GetDepartmentsResult") becomes
            // ("Server", "GetDepartmentsResult").
            int dot = type.IndexOf('.');
            if (dot > 0)
            {
                name = type.Substring(dot + 1);
                type = type.Substring(0, dot);
            }
            else if (type.Length == 0 && name != null && name.IndexOf('.') > 0)
            {
                dot = name.IndexOf('.');
                type = name.Substring(0, dot);
                name = name.Substring(dot + 1);
            }
            // The delegate is copied to a local so that a detach between the null check and the
            // call cannot null it out. AllEvent runs first, then the handler for the type, then
            // the one for type.name, so a handler attached under both keys runs twice.
            ChatEventHandler all = AllEvent;
            if (all != null)
            {
                all(type, name, p1, p2, null);
            }
            ChatEventHandler handler;
            if (m_handlers.TryGetValue(type, out handler) && handler != null)
            {
                handler(type, name, p1, p2, null);
            }
            // An empty name skips the type.name lookup, so only type-level handlers run.
            if (!string.IsNullOrEmpty(name) && m_handlers.TryGetValue(type + "." + name, out handler) && handler != null)
            {
                handler(type, name, p1, p2, null);
            }
        }

        protected virtual void OnError(Exception ex)
        {
            // Stores the exception and writes its message to standard error; a null exception just
            // clears _err.
            _err = ex;
            if (ex != null)
            {
                Console.Error.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// 发送一个请求。async 为 false 时在返回前完成并回调；为 true 时在后台线程发送，
        /// 回调经 AsyncManager 回到界面线程。失败时以异常作为 sender 调用 onFail。
        /// </summary>
        protected ISendContext SendRequest(string command, string[] messages, NameValueCollection args, bool async, EventHandler onOk, EventHandler onFail)
        {
            SendContext ctx = new SendContext();
            string body = BuildRequest(command, messages, args);
            // The connecting event fires on the caller's thread before any network activity, and
            // only for login.
            if (command == ChatCommands.LoginMessage)
            {
                _InvokeChatEvent("NetworkChange", "Connecting", m_url, null);
            }
            if (!async)
            {
                Run(ctx, body);
                Complete(ctx, onOk, onFail);
            }
            else
            {
                // Complete runs through the callback wrapped by AsyncManager.Wrap, which the pool
                // thread invokes with null once Run has filled the context.
                AsyncCallback done = AsyncManager.Wrap(delegate(IAsyncResult result)
                {
                    Complete(ctx, onOk, onFail);
                });
                ThreadPool.QueueUserWorkItem(delegate(object state)
                {
                    Run(ctx, body);
                    done(null);
                });
            }
            return ctx;
        }

        private string BuildRequest(string command, string[] messages, NameValueCollection args)
        {
            Dictionary<string, object> request = new Dictionary<string, object>();
            request["command"] = command;
            request["messages"] = messages ?? new string[0];
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (args != null)
            {
                foreach (string key in args.AllKeys)
                {
                    values[key] = args[key];
                }
            }
            request["args"] = values;
            // chatcookie is read when the body is built, so a change made after SendRequest does
            // not reach a request already queued.
            request["chatcookie"] = chatcookie;
            request["clientType"] = m_clientType;
            return new JavaScriptSerializer().Serialize(request);
        }

        /// <summary>
        /// 发出 HTTP 请求并读取回应（可在任何线程上运行）。
        /// </summary>
        private void Run(SendContext ctx, string body)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(m_url);
                request.Method = "POST";
                request.ContentType = "application/json; charset=utf-8";
                request.CookieContainer = m_cookies;
                // A 30 000 ms limit for getting the request stream and the response; expiry throws
                // WebException, which is caught below as the request's Error.
                request.Timeout = 30000;
                byte[] data = Encoding.UTF8.GetBytes(body);
                request.ContentLength = data.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
                string text;
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    text = reader.ReadToEnd();
                }
                // Failures land in ctx.Error, including non-success HTTP statuses that GetResponse
                // raises as WebException and replies that are not valid Response JSON.
                ctx.Result = new JavaScriptSerializer().Deserialize<Response>(text);
                if (ctx.Result.Messages == null)
                {
                    ctx.Result.Messages = new string[0];
                }
            }
            catch (Exception ex)
            {
                ctx.Error = ex;
            }
        }

        private void Complete(SendContext ctx, EventHandler onOk, EventHandler onFail)
        {
            // Ignored or closed requests leave _res, _err, events and callbacks untouched.
            if (ctx.Ignored || Closed)
            {
                return;
            }
            if (ctx.Error != null)
            {
                _err = ctx.Error;
                _InvokeChatEvent("Network", "ConnectError", ctx.Error, null);
                if (onFail != null)
                {
                    // onFail receives the exception as its sender, not this client.
                    onFail(ctx.Error, EventArgs.Empty);
                }
                return;
            }
            // _res is replaced before onOk runs, so the callback reads the new reply from _res.
            _res = ctx.Result;
            if (onOk != null)
            {
                onOk(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            // Requests already running still finish their HTTP exchange, but Closed makes Complete
            // discard them; all subscribers are released.
            Closed = true;
            AllEvent = null;
            m_handlers.Clear();
        }
    }
}
