/*
 * Runs the desktop support client and holds its shared state in static fields. Run loads
 * localization and app settings, builds the base URL, cookies and an optional proxy, and sets up
 * the SupportService web service proxy. It then loops over a login dialog: after each successful
 * login it connects a ChatClient, shows the main form and tray icon, and blocks in Application.Run
 * until the main form closes. Because the client, service, main form, tray manager and clock
 * offset are all set inside Run, the accessors and helpers return useful values only after a login
 * has passed. The other members wrap message boxes, a prompt dialog, one-instance-per-type forms
 * and tray balloons; the balloons share a click handler and a counter so that only the newest
 * balloon's timer hides it.
 */
using System;
using System.Collections.Generic;

using System.Net;
using System.Windows.Forms;
using System.Configuration;
using System.IO;
using System.Drawing;

using LiveSupport.ZalroRioService;
using System.Threading;
using LiveSupport.Controls;

namespace LiveSupport
{
    /// <summary>
    /// 应用程序类。
    /// </summary>
    public class MyApp
    {
        /// <summary>
        /// Created anew on each successful login in Run and disconnected when the main form's
        /// message loop ends; null before the first login.
        /// </summary>
        private static ChatClient client;
        private static CookieContainer cookie;
        /// <summary>
        /// Local clock reading taken right after the server time is fetched; the difference
        /// serverTime - clientTime is the offset used by GetServerNow and ToClientTime.
        /// </summary>
        private static DateTime clientTime;
        private static DebugForm debugForm;
        private static MainForm form;
        /// <summary>
        /// Maps a form type to its single open instance for ShowSingletonForm; an entry is removed
        /// when its form is disposed.
        /// </summary>
        private static Dictionary<Type, Form> forms;
        private static NotifyIconManager nm;
        /// <summary>
        /// Handler for the balloon's extra button, stored by SetBalloonButton and called by
        /// OnBalloonButtonClicked.
        /// </summary>
        private static EventHandler nButtonHandler;
        /// <summary>
        /// Click handler for the current balloon; the Show* helpers set it, or clear it so that
        /// OnBalloonClicked falls back to showing the main form.
        /// </summary>
        private static EventHandler bHandler;
        /// <summary>
        /// Base URL ending in '/', built as siteUrl + webUrl; service URLs are formed by appending
        /// relative paths such as ServiceFileName.
        /// </summary>
        private static String nUrl;
        private static String webUrl;
        /// <summary>
        /// Left null unless the proxyMode setting is Manual, Config or Default; while it is null
        /// the service keeps its own proxy setting.
        /// </summary>
        private static IWebProxy proxy;
        private static DateTime serverTime;
        private static ZalroRioService.SupportService service;
        private static string siteUrl;

        /// <summary>
        /// 获取整个程序综合标签组。
        /// </summary>
        public static MyChatTabGroup ChatTabGroup;

        /// <summary>
        /// 获取或设置 MessageConfirm 的实现。
        /// </summary>
        public static IConfirmProvider ConfirmProvider;

        // 用来判断 BalloonTipTimeout 的 Completed 事件触发的次数。
        private static int nMessageCount;

        /// <summary>
        /// 获取或设置系统默认的提示气泡出现的时间，范围在 1000 和 30000 之间。
        /// </summary>
        public static Int32 Default_Balloon_Timeout;

        /// <summary>
        /// 所有信息表示客户端程序需要注销信息。
        /// </summary>
        public static Boolean Logoff = false;

        /// <summary>
        /// 服务器设置名：共享的常用语（SnippetsForm 导出/导入），也是导入回应 "data" 事件的名称。
        /// </summary>
        public const string SETKEY_EXPSNIPPETS = "expsnippets";

        /// <summary>
        /// 导出常用语后服务器确认的 "data" 事件名称（服务器回应 "data.&lt;设置名&gt;.saved"）。
        /// </summary>
        public const string SETKEY_SAVESNIPPETS = SETKEY_EXPSNIPPETS + ".saved";

        /// <summary>
        /// Both clock fields start from DateTime.Now, so before login the server offset is only the
        /// tiny gap between the two readings and the time conversions are close to the identity.
        /// </summary>
        static MyApp()
        {
            clientTime = DateTime.Now;
            forms = new Dictionary<Type, Form>();
            serverTime = DateTime.Now;

            nMessageCount = 0;
            // 15000 ms lies inside the 1000–30000 range that ShowBalloon enforces, so the Show*
            // helpers pass it through unchanged.
            Default_Balloon_Timeout = 15000;

            MyApp.Logoff = false;
        }

        /// <summary>
        /// 显示调试窗体。
        /// </summary>
        private static void RecreateDebugForm(object sender, EventArgs e)
        {
            // Each replacement subscribes this same method to its own Disposed event, so closing
            // the debug form always leaves a new, hidden instance ready for ShowDebugForm.
            debugForm = new DebugForm();
            debugForm.Disposed += RecreateDebugForm;
            // Show followed straight by Hide creates the window without leaving it on screen.
            debugForm.Show();
            debugForm.Hide();
        }

        private static void OnBalloonButtonClicked(object sender, EventArgs e)
        {
            // Does nothing if SetBalloonButton has not supplied a handler.
            if (nButtonHandler != null)
            {
                nButtonHandler(sender, e);
            }
        }

        /// <summary>
        /// 显示一个提示对话框，通常为错误提示。
        /// </summary>
        /// <param name="message">提示信息。</param>
        /// <param name="title">提示标题。</param>
        public static void Alert(String message, String title)
        {
            Alert(null, message, title);
        }

        /// <summary>
        /// 显示一个提示对话框，通常为错误提示。
        /// </summary>
        /// <param name="ctrl">对话框父窗口控件。</param>
        /// <param name="message">提示信息。</param>
        /// <param name="title">提示标题。</param>
        public static void Alert(Control ctrl, String message, String title)
        {
            // An owner that is not visible is dropped, and the message box is then shown without
            // an owner window.
            if (ctrl != null && !ctrl.Visible)
            {
                ctrl = null;
            }
            MessageBox.Show(ctrl, message, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// 显示一个确认对话框。
        /// </summary>
        /// <param name="message">确认对话框提示信息。</param>
        /// <param name="handler">对话框结果处理</param>
        public static void AsyncConfirm(string message, Action<bool> handler)
        {
            // Both arguments are checked at once on the caller's thread, before anything is
            // queued, so a null is reported to the caller and not inside the deferred callback.
            if (message == null)
                throw new ArgumentNullException("message");
            if (handler == null)
                throw new ArgumentNullException("handler");

            // The dialog runs later through AsyncManager, so this method returns before the user
            // answers and the answer arrives only through handler.
            AsyncManager.AddCallback(() =>
                                     {
                                         if (ConfirmProvider != null)
                                         {
                                             ConfirmProvider.Confirm(message, handler);
                                         }
                                         else
                                         {
                                             // Without a ConfirmProvider this falls back to a
                                             // modal box over the main form with OK as the default
                                             // button, and the handler gets its result.
                                             bool result = Confirm(MainForm, message, "TText_Dailog_Confirm", true);
                                             handler(result);
                                         }
                                     });
        }

        /// <summary>
        /// 检查是否可以处理更多的顾客。
        /// </summary>
        public static Boolean CanHandleMoreCustomer()
        {
            int maxCount;
            // A missing, non-numeric or negative MaxCustomers value becomes 99999, which in
            // practice removes the limit; a value of 0 makes this method always return false,
            // because count >= 0.
            if (!Int32.TryParse(AppClient.MyInfo.PublicProperties["MaxCustomers"], out maxCount)) maxCount = 99999;
            if (maxCount < 0) maxCount = 99999;
            string cuid = AppClient.MyInfo.UserId;
            int count = 0;
            foreach (ChatCustomer c in AppClient.Customers)
            {
                // Counts only customers this agent has accepted: the status must be exactly
                // "Accepted", while the agent id is compared ignoring case. Example: with
                // MaxCustomers "3" and three such customers, 3 >= 3 and the method returns false.
                if (c.Status == "Accepted" && string.Equals(c.AgentUserId, cuid, StringComparison.OrdinalIgnoreCase))
                {
                    count += 1;
                }
            }
            if (count >= maxCount)
            {
                return false;
            }
            return true;
        }

        static String gAppDirectory;
        /// <summary>
        /// 返回应用程序目录和子目录或文件的组合相对于应用程序的相对路径。
        /// </summary>
        public static String CombineBaseDir(String suffix)
        {
            if (gAppDirectory == null)
            {
                // Computed once and cached: the folder of this assembly, with a single '/'
                // appended.
                gAppDirectory = Path.GetDirectoryName(typeof(MyApp).Assembly.Location).TrimEnd('/', '\\') + "/";
            }
            // Path.Combine returns suffix unchanged if suffix is a rooted path, so only relative
            // suffixes land under the application folder.
            return Path.Combine(gAppDirectory, suffix);
        }

        /// <summary>
        /// 显示一个确认对话框。
        /// </summary>
        /// <param name="ctrl">对话框父窗口控件。</param>
        /// <param name="message">确认对话框提示信息。</param>
        /// <param name="title">对话框标题。</param>
        /// <returns>表示用户点击了确认按钮。</returns>
        public static bool Confirm(Control ctrl, string message, string title)
        {
            if (ctrl != null && !ctrl.Visible)
            {
                ctrl = null;
            }
            // Cancel (Button2) is the default button here, so pressing Enter declines; the method
            // returns true only for OK.
            return DialogResult.OK == MessageBox.Show(ctrl, message, title, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
        }

        /// <summary>
        /// 显示一个确认对话框。
        /// </summary>
        /// <param name="ctrl">对话框父窗口控件。</param>
        /// <param name="message">确认对话框提示信息。</param>
        /// <param name="title">对话框标题。</param>
        /// <param name="defaultIsOK">决定 ok 是否是默认按钮</param>
        /// <returns>表示用户点击了确认按钮。</returns>
        public static bool Confirm(System.Windows.Forms.Control ctrl, string message, string title, bool defaultIsOK)
        {
            if (ctrl != null && !ctrl.Visible)
            {
                ctrl = null;
            }
            // Same as the overload above, except that defaultIsOK chooses which button takes the
            // Enter key.
            return DialogResult.OK == MessageBox.Show(ctrl, message, title, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, defaultIsOK ? MessageBoxDefaultButton.Button1 : MessageBoxDefaultButton.Button2);
        }

        /// <summary>
        /// 执行接受一个顾客处理。
        /// </summary>
        /// <param name="custid">要处理的顾客编号。</param>
        public static void DoAcceptCustomer(String custid)
        {
            // The limit check runs on the client before the request is sent; when it fails, the
            // alert shows the configured MaxCustomers value between two localization keys.
            if (!CanHandleMoreCustomer())
            {
                MyApp.Alert("TText_Message_AlReadyHandle_Max_Customers" + AppClient.MyInfo.PublicProperties["MaxCustomers"] + "TText_Message_Customers_Cant_Contnue_To_Accept", "TText_Error");
                return;
            }
            AppClient.AcceptCustomer(custid);
        }

        /// <summary>
        /// 执行邀请顾客聊天处理，服务器可能不允许邀请，因为顾客还没有输入服务器对话信息。
        /// </summary>
        /// <param name="custid">要邀请的顾客编号。</param>
        public static void DoInviteCustomer(String custid)
        {
            // Uses the same client-side limit as DoAcceptCustomer, so an agent at the limit can
            // neither accept nor invite.
            if (!CanHandleMoreCustomer())
            {
                MyApp.Alert("TText_Message_AlReadyHandle_Max_Customers" + AppClient.MyInfo.PublicProperties["MaxCustomers"] + "TText_Message_Customers_Cant_Contnue_To_Invite", "TText_Error");
                return;
            }
            AppClient.InviteCustomer(custid);
        }

        /// <summary>
        /// 获取用于连接到服务器的代理信息。
        /// </summary>
        public static IWebProxy GetProxy()
        {
            return proxy;
        }

        /// <summary>
        /// 获取服务器时间。
        /// </summary>
        public static DateTime GetServerNow()
        {
            // Adds the login-time offset to the local clock. Example: the server said 10:00:05
            // when the local clock read 10:00:00, an offset of +5 s, so at a local 10:30:00 this
            // returns 10:30:05.
            return DateTime.Now + (serverTime - clientTime);
        }

        /// <summary>
        /// 气泡点击默认处理是显示窗口。
        /// </summary>
        private static void OnBalloonClicked(object sender, EventArgs e)
        {
            // A handler set by a Show* call or SetBalloonHandler takes precedence; with none set,
            // a click brings the main form up.
            if (bHandler != null)
            {
                bHandler(sender, e);
            }
            else
            {
                MainForm.Show();
            }
        }

        /// <summary>
        /// 发出声音，如果客户端程序设置不播放声音，本方法将忽略播出请求。
        /// </summary>
        /// <param name="sound"></param>
        public static void PlaySound(String sound)
        {
            // Sound plays unless MuteAudio is "true" (in any case) with a logged-in agent. Before
            // login, when MyInfo is null, it always plays.
            if (AppClient.MyInfo == null || !"true".Equals(AppClient.MyInfo.PrivateProperties["MuteAudio"], StringComparison.OrdinalIgnoreCase))
            {
                MyUtility.PlaySound(sound);
            }
        }
        /// <summary>
        /// Shortcut with no preset value and no suggestion items.
        /// </summary>
        public static String Prompt(Control ctrl, String message, String title) { return Prompt(ctrl, message, title, null); }
        public static String Prompt(Control ctrl, String message, String title, String defaultVal, params String[] defaultValues)
        {
            // The using block disposes the dialog on every path, including the early return on
            // cancel.
            using (LiveSupport.Forms.PromptForm dlg = new LiveSupport.Forms.PromptForm())
            {
                dlg.Text = title;
                dlg.Message = message;
                if (defaultVal != null) dlg.Value = defaultVal;
                // A caller can pass null explicitly for the params array, so it is checked before
                // the loop.
                if (defaultValues != null)
                {
                    foreach (String s in defaultValues)
                    {
                        dlg.Items.Add(s);
                    }
                }
                // Any result other than OK returns null, so callers can tell a cancel from an
                // empty answer.
                if (dlg.ShowDialog(ctrl) != DialogResult.OK) return null;
                return dlg.Value;
            }
        }

        /// <summary>
        /// 启动客户端程序界面。
        /// </summary>
        public static void Run()
        {
            // Localization is set up before any form or message is shown, so every later text can
            // be localized.
            Localizer.Instance.ChangeLanguage(Thread.CurrentThread.CurrentUICulture);
            Localizer.Instance.LoadDirectory(CombineBaseDir("i18n"));

            //  加载配置文件中的数据到
            siteUrl = ConfigurationManager.AppSettings["siteurl"];
            if (String.IsNullOrEmpty(siteUrl))
            {
                siteUrl = "";
            }
            else
            {
                siteUrl = siteUrl.TrimEnd('/', '\\') + "/";
            }
            webUrl = ConfigurationManager.AppSettings["weburl"];
            if (String.IsNullOrEmpty(webUrl))
            {
                webUrl = "webclient.aspx";
            }
            else
            {
                webUrl = webUrl.TrimStart('/', '\\');
                webUrl = webUrl.TrimEnd('/', '\\') + "/";
            }
            nUrl = siteUrl + webUrl;
            cookie = new CookieContainer();
            foreach (String key in ConfigurationManager.AppSettings.AllKeys)
            {
                // Every setting named cookie_<name> becomes a cookie <name> with path "/" on the
                // site's host; for example cookie_lang becomes the cookie "lang".
                if (key.StartsWith("cookie_"))
                {
                    String name = key.Remove(0, "cookie_".Length);
                    String val = ConfigurationManager.AppSettings[key];
                    // new Uri(siteUrl) requires siteUrl to be an absolute URL whenever any cookie_
                    // setting is present.
                    cookie.Add(new Cookie(name, val, "/", new Uri(siteUrl).Host));
                }
            }
            String proxyMode = ConfigurationManager.AppSettings["proxyMode"];
            // Manual and Config both build an explicit WebProxy from the settings, Default uses
            // the system proxy, and any other value, or no value, leaves proxy null.
            switch (proxyMode)
            {
                case "Manual":
                case "Config":
                    WebProxy p = new WebProxy();

                    String pstr = ConfigurationManager.AppSettings["proxyAddress"];
                    if (!String.IsNullOrEmpty(pstr))
                    {
                        p.Address = new Uri(pstr);
                    }

                    pstr = ConfigurationManager.AppSettings["byPassList"];
                    if (!String.IsNullOrEmpty(pstr))
                    {
                        // The bypass list may be separated by commas, pipes or semicolons.
                        p.BypassList = pstr.Split(new Char[] { ',', '|', ';' });
                    }

                    pstr = ConfigurationManager.AppSettings["byPassOnLocal"];
                    if (!String.IsNullOrEmpty(pstr))
                    {
                        // Boolean.Parse accepts only "true" or "false" (case-insensitive) and
                        // throws on anything else.
                        p.BypassProxyOnLocal = Boolean.Parse(pstr);
                    }

                    pstr = ConfigurationManager.AppSettings["userName"];
                    if (!String.IsNullOrEmpty(pstr))
                    {
                        NetworkCredential credential = new NetworkCredential();
                        credential.UserName = pstr;
                        credential.Password = ConfigurationManager.AppSettings["password"];
                        p.Credentials = credential;
                    }
                    else
                    {
                        // With no userName setting, the proxy authenticates with the current
                        // Windows user's credentials.
                        p.Credentials = CredentialCache.DefaultCredentials;
                    }

                    proxy = p;

                    break;

                case "Default":
                    proxy = WebRequest.DefaultWebProxy;
                    break;
            }

            service = new ZalroRioService.SupportService();
            service.CookieContainer = cookie;
            service.Url = nUrl + ServiceFileName;
            service.Credentials = CredentialCache.DefaultCredentials;
            service.UseDefaultCredentials = true;
            if (proxy != null)
            {
                service.Proxy = proxy;
            }

            // This local LoginForm hides the static form field, which is why the main form is
            // assigned below through MyApp.form. It is also created once and reused on every retry
            // and after each log-off, so its entered values carry over.
            LoginForm form = null;
            while (true)
            {
                if (form == null)
                {
                    form = new LoginForm();
                }
                // Any result other than OK skips the block and reaches the break below, which ends
                // Run and the application.
                if (DialogResult.OK == form.ShowDialog())
                {
                    // 验证登录
                    if (!service.SupportIsLogon())
                    {
                        // If the service says there is no logged-on session, the user goes back to
                        // the login dialog.
                        MyApp.Alert("会话超时，请重新登录此系统再试。", "重新登录");
                        continue;
                    }

                    // 初始化客户端聊天工具
                    serverTime = service.GetServerTime();
                    // The local time is read right after the server call returns, so the request
                    // latency sits in the offset that GetServerNow applies.
                    clientTime = DateTime.Now;

                    // The chat client shares the cookie container, so it sends the same session
                    // cookies as the SupportService calls.
                    client = new ChatClient(nUrl + "Services/JsonChat.asmx", "ClientType");
                    client.IncludeAppSession = form.AppearOffline;
                    client.SetCookie(AppCookie);
                    client.SetTimeoutInterval(TimeSpan.FromMilliseconds(500));
                    try
                    {
                        client.Connect(true);
                    }
                    catch (Exception ex)
                    {
                        // Only the exception text is inspected: a message containing
                        // "ConnectFailure" gets a short alert, anything else shows the full
                        // exception; in both cases the login dialog appears again.
                        if (ex.Message.Contains("ConnectFailure"))
                        {
                            Alert("登录工单系统失败，当前登录的帐号可能已经连线服务器，请稍候再试或使用其他工号登录。", "登录失败");
                        }
                        else
                        {
                            Alert("登录工单系统时出错，错误信息：" + ex.ToString(), "登录失败");
                        }
                        continue;		// 重新登录
                    }

                    // Holding Shift at the moment the connection succeeds also opens the debug
                    // window.
                    if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                    {
                        ShowDebugForm();
                    }

                    // 展示用户界面
                    MyApp.form = new MainForm();

                    MainForm.Show();

                    // The tray manager is created only after the main form exists, and a new one
                    // is created on each login pass.
                    nm = new NotifyIconManager();
                    nm.InitIcon();

                    // The balloon event handlers are attached about 300 ms after startup, and the
                    // welcome balloon is shown about 300 ms after that, followed by a refocus of
                    // the main form.
                    AsyncManager.SetTimeout(TimeSpan.FromMilliseconds(300), () =>
                                                                            {
                                                                                //气泡事件
                                                                                nm.BalloonTipClicked += OnBalloonClicked;

                                                                                //button 事件
                                                                                nm.BalloonTipButtonClicked += OnBalloonButtonClicked;

                                                                                AsyncManager.SetTimeout(TimeSpan.FromMilliseconds(300), ()=>
                                                                                {
                                                                                  ShowBalloonInfo("悦·客服", "欢迎使用悦·客服"); 

                                                                                  MainForm.Focus();
                                                                                });
                                                                            });

                    // Reset before the message loop, so a log-off from the previous pass does not
                    // trigger another login loop unless it is set again during this session.
                    Logoff = false;
                    // Blocks until the main form closes; the cleanup below then runs in order:
                    // disconnect, then release the tray icon.
                    Application.Run(MainForm);
                    client.Disconnect(true);
                    nm.NotifyIcon.Dispose();
                    nm.Dispose();
                    if (Logoff)
                    {
                        // 如果用户点击了注销链接，则重新登录。
                        Application.DoEvents();
                        // DoEvents processes pending messages before the login dialog reappears
                        // for another pass.
                        continue;
                    }
                }
                break;
            }
        }

        /// <summary>
        /// 展示并设置气泡按钮内容与响应事件。
        /// </summary>
        /// <param name="text">按钮上显示的文本。</param>
        /// <param name="buttonhandler">按钮事件。</param>
        public static void SetBalloonButton(String text, EventHandler buttonhandler)
        {
            // Shows the button text through the tray manager and records the handler that
            // OnBalloonButtonClicked will call; a later call replaces the earlier handler.
            NotifyIconManager.ShowButton(text);
            nButtonHandler = buttonhandler;
        }

        /// <summary>
        /// 设置气泡响应事件，用于点击时执行。
        /// </summary>
        public static void SetBalloonHandler(EventHandler notifyhandler)
        {
            // Replaces any earlier handler; the Show* overloads also overwrite this field.
            bHandler = notifyhandler;
        }

        /// <summary>
        /// 设置系统站点绝对路径。
        /// </summary>
        /// <param name="url">系统站点绝对路径。</param>
        public static void SetSiteUrl(String url)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }
            // Only nUrl and the service URL are rebuilt; siteUrl keeps its configured value, and a
            // ChatClient that is already connected keeps the URL it was created with.
            url = url.TrimEnd('/', '\\') + "/";
            String src = (url + webUrl).TrimEnd('/', '\\') + "/";
            service.Url = src + ServiceFileName;
            nUrl = src;
        }

        /// <summary>
        /// 在托盘图标上弹出提示气泡。
        /// </summary>
        /// <param name="timeout">提示弹出的毫秒数，大于 30000 按 30000 计算，小于 1000按 1000 计算。</param>
        /// <param name="title">气泡提示的标题。</param>
        /// <param name="text">气泡提示的内容。</param>
        /// <param name="icon">显示于气泡提示标题旁边的各图标之一。</param>
        /// <remarks>在 Windows XP 及更早版本中，提示标题和文本显示在气泡提示里。
        /// 在 Windows Vista 中，提示标题和文本显示在弹出的气泡提示旁边的信息中心区域中。 
        /// </remarks>
        public static void ShowBalloon(Int32 timeout, String title, String text, ToolTipIcon icon)
        {
            // Clamped to 1000–30000 ms; for example 500 becomes 1000 and 60000 becomes 30000.
            if (timeout < 1000)
            {
                timeout = 1000;
            }

            if (timeout > 30000)
            {
                timeout = 30000;
            }

            // 对气泡文本的检查
            if (title == null || title == "")
            {
                title = "お知らせ";
            }
            if (text == null || text == "")
            {
                text = "未知";
            }

            NotifyIcon.BalloonTipTitle = title;
            NotifyIcon.BalloonTipText = text;
            NotifyIcon.BalloonTipIcon = icon;

            NotifyIconManager.ShowBalloonTip(timeout);

            // Each balloon takes a new sequence number, and the timer below hides the balloon only
            // if no newer one has appeared. Example: balloon A (number 1) at 0 ms and balloon B
            // (number 2) at 5000 ms, both with a 15000 ms timeout; A's timer fires at 15000 ms,
            // sees 1 ≠ 2 and leaves B up, and B's timer hides it at 20000 ms.
            nMessageCount++;
            int messageCount = nMessageCount;


            AsyncManager.SetTimeout(TimeSpan.FromMilliseconds(timeout), () =>
                                                                        {
                                                                            if (messageCount == nMessageCount)
                                                                            {
                                                                                NotifyIconManager.HideBalloonTip();
                                                                            }
                                                                        });
        }

        /// <summary>
        /// 显示一个气泡错误通知。
        /// </summary>
        /// <param name="title">信息标题。</param>
        /// <param name="text">信息内容。</param>
        public static void ShowBalloonError(String title, String text)
        {
            // The overloads without a handler clear bHandler, so clicking this balloon shows the
            // main form and does not run a handler left from an earlier balloon.
            bHandler = null;
            ShowBalloon(Default_Balloon_Timeout, title, text, ToolTipIcon.Error);
        }

        /// <summary>
        /// 显示一个气泡错误通知。
        /// </summary>
        /// <param name="title">信息标题。</param>
        /// <param name="text">信息内容。</param>
        /// <param name="notifyhandler">信息显示后点击时回调的函数。</param>
        public static void ShowBalloonError(String title, String text, EventHandler notifyhandler)
        {
            // The handler is stored before the balloon appears, so a click on this balloon goes to
            // notifyhandler through OnBalloonClicked.
            bHandler = notifyhandler;
            ShowBalloon(Default_Balloon_Timeout, title, text, ToolTipIcon.Error);
        }

        /// <summary>
        /// 显示一个气泡提示信息。
        /// </summary>
        /// <param name="title">信息标题。</param>
        /// <param name="text">信息内容。</param>
        public static void ShowBalloonInfo(String title, String text)
        {
            // Clears any earlier click handler, as ShowBalloonError does.
            bHandler = null;
            ShowBalloon(Default_Balloon_Timeout, title, text, ToolTipIcon.Info);
        }

        /// <summary>
        /// 显示一个气泡提示信息。
        /// </summary>
        /// <param name="title">信息标题。</param>
        /// <param name="text">信息内容。</param>
        /// <param name="notifyhandler">信息显示后点击时回调的函数。</param>
        public static void ShowBalloonInfo(String title, String text, EventHandler notifyhandler)
        {
            bHandler = notifyhandler;
            ShowBalloon(Default_Balloon_Timeout, title, text, ToolTipIcon.Info);
        }

        /// <summary>
        /// 显示一个普通气泡信息。
        /// </summary>
        /// <param name="title">信息标题。</param>
        /// <param name="text">信息内容。</param>
        public static void ShowBalloonTip(String title, String text)
        {
            // ToolTipIcon.None shows the balloon with no icon.
            bHandler = null;
            ShowBalloon(Default_Balloon_Timeout, title, text, ToolTipIcon.None);
        }

        /// <summary>
        /// 显示一个普通气泡信息。
        /// </summary>
        /// <param name="title">信息标题。</param>
        /// <param name="text">信息内容。</param>
        /// <param name="notifyhandler">信息显示后点击时回调的函数。</param>
        public static void ShowBalloonTip(String title, String text, EventHandler notifyhandler)
        {
            bHandler = notifyhandler;
            ShowBalloon(Default_Balloon_Timeout, title, text, ToolTipIcon.None);
        }

        /// <summary>
        /// 显示一个气泡警告信息。
        /// </summary>
        /// <param name="title">信息标题。</param>
        /// <param name="text">信息内容。</param>
        public static void ShowBalloonWarning(String title, String text)
        {
            bHandler = null;
            ShowBalloon(Default_Balloon_Timeout, title, text, ToolTipIcon.Warning);
        }

        /// <summary>
        /// 显示一个气泡警告信息。
        /// </summary>
        /// <param name="title">信息标题。</param>
        /// <param name="text">信息内容。</param>
        /// <param name="notifyhandler">信息显示后点击时回调的函数。</param>
        public static void ShowBalloonWarning(String title, String text, EventHandler notifyhandler)
        {
            bHandler = notifyhandler;
            ShowBalloon(Default_Balloon_Timeout, title, text, ToolTipIcon.Warning);
        }

        /// <summary>
        /// 显示调试窗口。
        /// </summary>
        public static void ShowDebugForm()
        {
            // Only the first call creates a form here; after that RecreateDebugForm keeps
            // debugForm pointing at a live instance.
            if (debugForm == null)
            {
                debugForm = new DebugForm();
                // Each new debug form is recreated on disposal through RecreateDebugForm, so
                // later calls to this method always have an instance to show.
                debugForm.Disposed += RecreateDebugForm;
            }
            debugForm.Show();
        }

        /// <summary>
        /// 使用属性表监视器显示一个对象。
        /// </summary>
        public static void ShowPropertyGrid(string name, Object obj)
        {
            if (obj == null)
            {
                Alert("无对象", name);
            }
            else if (obj.GetType().IsPrimitive)
            {
                Alert(obj.ToString(), name);
            }
            else
            {
            	// The window is modeless and opens centered on the screen, holding a property grid
            	// that fills it and a caption label docked at the top.
            	Form dlg = new Form{Text = name, Width = 480, Height = 480};
            	PropertyGrid grid = new PropertyGrid{Dock = DockStyle.Fill};
            	dlg.Controls.Add(grid);
                grid.SelectedObject = obj.ToPropertyBag();
                Label title = new Label() { TextAlign = ContentAlignment.MiddleCenter, Text = "属性表窗口", Dock = DockStyle.Top };
                dlg.Controls.Add(title);
                dlg.StartPosition = FormStartPosition.CenterScreen;
                dlg.Show();
            }
        }

        /// <summary>
        /// 显示并聚焦指定的窗体，如果该窗体已经创建它将被激活，未创建时将创建并展示它。该窗体关闭时将自动释放。
        /// </summary>
        /// <typeparam name="T">指定的窗体类型。</typeparam>
        public static T ShowSingletonForm<T>() where T : Form, new()
        {
            Form frm;
            // Only one form per type is kept: an existing one is restored from minimized, shown
            // and focused, and a missing one is created, registered and shown.
            if (forms.TryGetValue(typeof(T), out frm))
            {
                if (frm.WindowState == FormWindowState.Minimized)
                {
                    frm.WindowState = FormWindowState.Normal;
                }
                frm.Show();
                frm.Focus();
                return (T)frm;
            }
            else
            {
                frm = new T();
                // Requires MainForm to exist already, so this is meant for use after login.
                frm.Owner = MainForm;
                frm.StartPosition = FormStartPosition.CenterScreen;
                // When the form is disposed it removes its own registry entry, so the next call
                // creates a new instance, and focus returns to the main form.
                frm.Disposed += delegate(Object sender, EventArgs e)
                                {
                                    forms.Remove(typeof(T));
                                    MainForm.Focus();
                                };
                forms.Add(typeof(T), frm);
                frm.Show();
                return (T)frm;
            }
        }

        /// <summary>
        /// 转换服务器时间到客户端时间。
        /// </summary>
        public static DateTime ToClientTime(DateTime serverTime)
        {
            // The inverse of GetServerNow: subtracts the offset. Example: with a +5 s offset, a
            // server time of 10:30:05 becomes a local 10:30:00.
            return serverTime - (MyApp.serverTime - clientTime);
        }



        /// <summary>
        /// 获取唯一的(单例)聊天客户端。通过此属性获取的对象已经初始化并且可以运行。
        /// </summary>
        public static ChatClient AppClient {
            // Null until the first successful login in Run; after each login it refers to the
            // newly connected client.
            get { return client; }
        }

        /// <summary>
        /// 获取唯一的(单例)Cookie 容器，通过此属性获取的容器已经包含登录所需的身份信息，可以直接读取。
        /// </summary>
        public static CookieContainer AppCookie {
            get { return cookie; }
        }

        /// <summary>
        /// 获取唯一的(单例)SupportService 服务对象。通过此属性获取的对象已经初始化并且可以运行。
        /// </summary>
        public static ZalroRioService.SupportService AppService {
            get { return service; }
        }

        /// <summary>
        /// 获取唯一的(单例)MainForm 主窗体对象。通过此属性获取的对象已经初始化并且可以运行。
        /// </summary>
        public static MainForm MainForm {
            get { return form; }
        }

        /// <summary>
        /// 获取唯一的(单例)NotifyIcon 任务栏图标。
        /// </summary>
        public static System.Windows.Forms.NotifyIcon NotifyIcon {
            // Goes through the tray manager, so it can be used only after Run has created that
            // manager.
            get { return NotifyIconManager.NotifyIcon; }
        }

        /// <summary>
        /// 获取唯一的(单例)NotifyIconManager 任务栏图标管理对象。通过此属性获取的对象已经初始化并且可以运行。
        /// </summary>
        public static NotifyIconManager NotifyIconManager {
            get { return nm; }
        }

        /// <summary>
        /// 获取唯一的(单例)站点地址。
        /// </summary>
        public static String BaseUrl {
            // The normalized base URL, which SetSiteUrl can change after startup.
            get { return nUrl; }
        }

        /// <summary>
        /// 获取服务器端服务文件相对地址。
        /// </summary>
        public static String ServiceFileName {
            // A relative path appended to the base URL to form the service endpoint.
            get { return "Services/SupportService.asmx"; }
        }

        /// <summary>
        /// 获取系统站点绝对路径。
        /// </summary>
        public static String SiteUrl {
            // Returns the value loaded from configuration, normalized to end in '/' or empty if
            // unset; SetSiteUrl does not change it.
            get { return siteUrl; }
        }
    }
}
