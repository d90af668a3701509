/*
 * Runs the program end to end through MyApp.Run with Ui.Drive, against the local chat server that
 * StandIn starts, and checks the login window, the main window, online status, connection control,
 * remembered logins, localization and the login that a session the site already holds allows. Each
 * test passes Ui.Drive a list of steps: a step that returns false is tried again on the next tick,
 * and one that throws or stays false past Ui.StepTimeout fails the test. The tests share MyApp's
 * static state (MainForm, AppClient, Logoff) and the process configuration, so each one closes the
 * program with CloseAndExit, an exit item or a cancelled login before the next one runs.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using LiveSupport;
using LiveSupport.Controls;
using Microsoft.Win32;
using Xunit;

namespace LiveSupport.Tests
{
    /// <summary>
    /// The start, the login window, the main window and the connection, run through
    /// MyApp.Run against the stand-in server.
    /// </summary>
    public class StartAndLoginTests
    {
        [Fact]
        public void Start_OpensLoginWithConfiguredSite_AndLoginOpensTheMainWindow()
        {
            // The server process is started once per test run; later calls return at once.
            StandIn.EnsureStarted();
            Ui.Drive(MyApp.Run,
                () =>
                {
                    // Polls until the login window exists and is shown; returning false only makes
                    // the driver try again on the next tick.
                    LoginForm login = Ui.Find<LoginForm>();
                    if (login == null || !login.Visible) return false;
                    Assert.Equal("http://127.0.0.1:" + StandIn.Port + "/", Ui.Field<Control>(login, "cbDomain").Text);
                    return true;
                },
                () => Ui.Login("agent", "agent123", false),
                () => MyApp.MainForm != null && MyApp.MainForm.Visible && MyApp.ChatTabGroup != null
                    && MyApp.AppClient.MyInfo.DisplayName == "客服小王",
                () =>
                {
                    // The login window may still exist after a successful login, so the check is
                    // that no visible login window is left, not that none exists.
                    Assert.Null(Ui.Find<LoginForm>() is Form f && f.Visible ? f : null);
                    Form main = MyApp.MainForm;
                    Assert.NotNull(Ui.Child<MyMainMenu>(main));
                    MyMainStatus status = Ui.Child<MyMainStatus>(main);
                    Assert.Equal("客服小王", Ui.Field<ToolStripItem>(status, "myInfo").Text);
                    Assert.NotNull(Ui.Child<MyAgentTree>(main));
                    Assert.NotNull(Ui.Child<MyVisitorQueue>(main));
                    Assert.NotNull(Ui.Child<MyCustomerList>(main));
                    Assert.NotNull(Ui.Child<MyChatTabGroup>(main));
                    return true;
                },
                () =>
                {
                    // After login a notify balloon window should appear, with the tray icon's
                    // balloon text set to something non-empty.
                    NotifyForm balloon = Ui.Find<NotifyForm>();
                    return balloon != null && balloon.Visible && !string.IsNullOrEmpty(MyApp.NotifyIcon.BalloonTipText);
                },
                () => { MyApp.MainForm.CloseAndExit(); return true; });
        }

        /// <summary>
        /// Seven wrong logins in one run of the program, each needing its own message box text,
        /// while the login window stays open and the main window never appears.
        /// </summary>
        [Fact]
        public void Login_Mistakes_EachGiveTheirOwnMessage_AndTheWindowStays()
        {
            StandIn.EnsureStarted();
            // Collected in the order the boxes appear, so messages[0] to messages[6] match the
            // seven attempts below.
            List<string> messages = new List<string>();
            LoginForm login = null;
            // Builds three steps for one attempt: fill in and submit, read and dismiss the message
            // box, then confirm that the login window is still up and the main window is not.
            Func<string, string, string, Func<bool>[]> attempt = (site, user, password) => new Func<bool>[]
            {
                () =>
                {
                    login = Ui.Find<LoginForm>();
                    // Waits until the previous attempt's message box has closed before typing
                    // again.
                    if (login == null || !login.Visible || Ui.MessageBoxText() != null) return false;
                    Ui.Field<Control>(login, "cbDomain").Text = site;
                    return Ui.Login(user, password, false);
                },
                () =>
                {
                    // The server reply arrives asynchronously, so this step returns false until a
                    // message box is open.
                    string text = Ui.MessageBoxText();
                    if (text == null) return false;
                    messages.Add(text);
                    Ui.AnswerMessageBox(DialogResult.OK);
                    return true;
                },
                () => Ui.MessageBoxText() == null && login.Visible && (MyApp.MainForm == null || !MyApp.MainForm.Visible),
            };
            // Attempts in order: empty name, empty password, unknown name, wrong password, an
            // account that is not an agent, a disabled account, and port 1 where no server
            // listens.
            string good = "http://127.0.0.1:" + StandIn.Port + "/";
            List<Func<bool>> steps = new List<Func<bool>>();
            steps.AddRange(attempt(good, "", "agent123"));
            steps.AddRange(attempt(good, "agent", ""));
            steps.AddRange(attempt(good, "nobody", "x"));
            steps.AddRange(attempt(good, "agent", "wrong"));
            steps.AddRange(attempt(good, "user", "user123"));
            steps.AddRange(attempt(good, "disabled", "disabled123"));
            steps.AddRange(attempt("http://127.0.0.1:1/", "agent", "agent123"));
            // Cancelling the login window is the last step; if the program ended earlier, Drive
            // would fail with "the program ended before step".
            steps.Add(() => { login.DialogResult = DialogResult.Cancel; return true; });
            Ui.Drive(MyApp.Run, steps.ToArray());

            // An empty name gives the PleaseLogin resource text, read from the program's own
            // resources and not from a LoginForm property.
            Assert.Equal(new System.Resources.ResourceManager("LiveSupport.Properties.Resources", typeof(MyApp).Assembly).GetString("PleaseLogin"), messages[0]);
            Assert.Equal(login.RequirePassword, messages[1]);
            Assert.Equal(login.InvalidUsername, messages[2]);
            Assert.Equal(login.InvalidPassword, messages[3]);
            Assert.Equal(login.InvalidNotAgent, messages[4]);
            Assert.Equal(login.InvalidPermission, messages[5]);
            // ServerSideError has a format placeholder filled with the error detail, so only the
            // text before the first '{' is compared.
            Assert.StartsWith(login.ServerSideError.Split('{')[0], messages[6]);
            // A repeated message would make the set smaller than the list, so this proves the
            // seven texts are all different.
            Assert.Equal(messages.Count, new HashSet<string>(messages).Count);
            Assert.DoesNotContain(messages, string.IsNullOrEmpty);
        }

        /// <summary>
        /// Logs in twice in one run: first with "remember" ticked, then, after logging off, with it
        /// unticked, and checks the registry values the login window keeps.
        /// </summary>
        [Fact]
        public void RememberPassword_BringsNameAndPasswordBack_AndUntickedClearsThem()
        {
            StandIn.EnsureStarted();
            string regpath = null;
            Ui.Drive(MyApp.Run,
                () =>
                {
                    LoginForm login = Ui.Find<LoginForm>();
                    // The registry key path is read from the login window so the checks after the
                    // run look at the same key.
                    regpath = login == null ? null : Ui.Field<string>(login, "regpath");
                    return Ui.Login("agent", "agent123", true);
                },
                () => MyApp.MainForm != null && MyApp.MainForm.Visible,
                () =>
                {
                    // A new LoginForm, never shown, is enough to see what the login window reads
                    // back from the registry.
                    using (LoginForm next = new LoginForm())
                    {
                        Assert.True(Ui.Field<CheckBox>(next, "cbSaveLogin").Checked);
                        Assert.Equal("agent", Ui.Field<Control>(next, "cbLogonName").Text);
                        Assert.Equal("agent123", Ui.Field<TextBox>(next, "tbLogonPassword").Text);
                    }
                    // With Logoff set, closing the main window brings back a login window, which
                    // the next step waits for.
                    MyApp.Logoff = true;
                    MyApp.MainForm.CloseAndExit();
                    return true;
                },
                () => Ui.Login("agent", "agent123", false),
                () => MyApp.MainForm != null && MyApp.MainForm.Visible && MyApp.AppClient.IsConnected(),
                () => { MyApp.MainForm.CloseAndExit(); return true; });

            // The second, unticked login stores empty strings for Host and LogonName; it does not
            // delete the values.
            Assert.Equal("", (string)Registry.GetValue(regpath, "Host", null));
            Assert.Equal("", (string)Registry.GetValue(regpath, "LogonName", null));
            using (LoginForm next = new LoginForm())
            {
                Assert.False(Ui.Field<CheckBox>(next, "cbSaveLogin").Checked);
            }
        }

        /// <summary>
        /// Each status change is clicked through the menu, and the next step waits until the
        /// server's answer has updated MyInfo and the status strip.
        /// </summary>
        [Fact]
        public void Status_FromTheMenuAndTheStatusStrip_ComesBackFromTheServer()
        {
            MyMainMenu menu = null;
            Ui.RunLoggedIn("agent", "agent123",
                () =>
                {
                    menu = Ui.Child<MyMainMenu>(MyApp.MainForm);
                    // The member-status strip is hidden while online and shown for Away; switching
                    // back to Online hides it again.
                    Assert.False(Ui.Field<ToolStrip>(menu, "toolMemberStatus").Visible);
                    Ui.Click(menu, "isAwayToolStripMenuItem");
                    return true;
                },
                () => MyApp.AppClient.MyInfo.OnlineStatus == OnlineStatus.Away
                    && Ui.Field<ToolStripItem>(menu, "toolbtnMemberStatus").Text == "不在线"
                    && Ui.Field<ToolStrip>(menu, "toolMemberStatus").Visible,
                () => { Ui.Click(menu, "isBlockedToolStripMenuItem_TSMenuItem4"); return true; },
                () => MyApp.AppClient.MyInfo.OnlineStatus == OnlineStatus.Busy
                    && Ui.Field<ToolStripItem>(menu, "toolbtnMemberStatus").Text == "不接受会话",
                () => { Ui.Click(menu, "isOnlineToolStripMenuItem_TSMenuItem4"); return true; },
                () => MyApp.AppClient.MyInfo.OnlineStatus == OnlineStatus.Online
                    && !Ui.Field<ToolStrip>(menu, "toolMemberStatus").Visible);
        }

        /// <summary>
        /// Disconnects and reconnects through the menu and the status strip, logs off to the login
        /// window, logs in again on the same main window and exits through the menu.
        /// </summary>
        [Fact]
        public void Connection_DisconnectReconnect_LogOffAndExit()
        {
            StandIn.EnsureStarted();
            MyMainMenu menu = null;
            MyMainStatus status = null;
            Ui.Drive(MyApp.Run,
                () => Ui.Login("agent", "agent123", false),
                () => MyApp.MainForm != null && MyApp.MainForm.Visible && MyApp.AppClient.IsConnected(),
                () =>
                {
                    menu = Ui.Child<MyMainMenu>(MyApp.MainForm);
                    status = Ui.Child<MyMainStatus>(MyApp.MainForm);
                    // Ui.Click runs the click later from the message loop, so the following step
                    // polls until the client reports that it is disconnected.
                    Ui.Click(menu, "disConnectToolStripMenuItem");
                    return true;
                },
                () => !MyApp.AppClient.IsConnected(),
                () => { Ui.Click(menu, "setOnlineToolStripMenuItem_TSMenuItem1"); return true; },
                () => MyApp.AppClient.IsConnected(),
                () => { Ui.Click(status, "connect"); return true; },
                () =>
                {
                    // Clicking connect while connected opens a message box; after it is answered
                    // OK, the next step expects the client to be disconnected.
                    if (Ui.MessageBoxText() == null) return false;
                    Ui.AnswerMessageBox(DialogResult.OK);
                    return true;
                },
                () => !MyApp.AppClient.IsConnected(),
                () => { Ui.Click(status, "connect"); return true; },
                () => MyApp.AppClient.IsConnected(),
                () => { Ui.Click(menu, "membersToolStripMenuItem"); return true; },
                () => !MyApp.MainForm.Visible && Ui.Find<LoginForm>() != null && Ui.Find<LoginForm>().Visible,
                () => Ui.Login("agent", "agent123", false),
                () => MyApp.MainForm.Visible && MyApp.AppClient.IsConnected(),
                () => { Ui.Click(Ui.Child<MyMainMenu>(MyApp.MainForm), "exitToolStripMenuItem"); return true; });
        }

        [Fact]
        public void Localizer_ACultureTakesItsLocaleFile_AndAValueNoMemberTakesIsPassedOver()
        {
            // The start localizes every window from the i18n folder: Common, then the culture's Locale file.
            string dir = Path.Combine(Path.GetTempPath(), "LiveSupport.Tests.i18n." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // Common sets both Text and TextAlign. The zh-CN locale file then overrides Text,
                // while "Middle" matches no ContentAlignment member, so TextAlign keeps the Label
                // default of TopLeft.
                File.WriteAllText(Path.Combine(dir, "Common.xml"), "<Items><Item Name=\"Label.Text\">common</Item><Item Name=\"Label.TextAlign\">Middle</Item></Items>");
                File.WriteAllText(Path.Combine(dir, "Locale.zh-CN.xml"), "<Items><Item Name=\"Label.Text\">中文</Item></Items>");
                Localizer localizer = new Localizer(new CultureInfo("zh-CN"));
                localizer.LoadDirectory(dir);
                using (Label label = new Label())
                {
                    localizer.Register(label);
                    Assert.Equal("中文", label.Text);
                    Assert.Equal(System.Drawing.ContentAlignment.TopLeft, label.TextAlign);
                }
            }
            finally
            {
                // The folder name contains a new Guid, so runs cannot collide; it is removed even
                // when an assertion fails.
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ServiceCheck_AnExistingSessionOpensTheMainWindow_EvenForAWindowNotShownYet()
        {
            StandIn.EnsureStarted();
            // The harness keeps the tests' configuration before the SOAP proxy below is made.
            Ui.Drive(delegate { });
            // A session that the site already holds (a login made elsewhere), sent as a configured cookie.
            string site = ConfigurationManager.AppSettings["siteurl"];
            CookieContainer jar = new CookieContainer();
            using (LiveSupport.ZalroRioService.SupportService service = new LiveSupport.ZalroRioService.SupportService())
            {
                service.CookieContainer = jar;
                service.Url = site + ConfigurationManager.AppSettings["weburl"] + MyApp.ServiceFileName;
                // SupportLogin returns 0 for success; the session cookie stays in the jar.
                Assert.Equal(0, service.SupportLogin("agent", "agent123"));
            }
            // The settings that the program reads, in the configuration that Mono keeps for the process.
            object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            // The collection is reached by reflection so that keys can be added at run time to the
            // same configuration the program reads.
            KeyValueConfigurationCollection settings = ((System.Configuration.Configuration)system.GetType()
                .GetProperty("Configuration", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(system, null)).AppSettings.Settings;
            settings.Add("verifyservicestatus", "1");
            // Passes the existing ASP.NET session id to the program, which with
            // verifyservicestatus set checks the session instead of asking for a login.
            settings.Add("cookie_ASP.NET_SessionId", jar.GetCookies(new Uri(site))["ASP.NET_SessionId"].Value);
            LoginForm early = null;
            try
            {
                // The first step expects the main window with no login step, so the session cookie
                // alone must log the agent in.
                Ui.Drive(MyApp.Run,
                    () => MyApp.MainForm != null && MyApp.MainForm.Visible && MyApp.AppClient.IsConnected()
                        && MyApp.AppClient.MyInfo.UserId == "agent",
                    // A login window whose check ends before it is shown gets its answer as well.
                    () => { early = new LoginForm(); return true; },
                    () => early.DialogResult == DialogResult.OK && Ui.Field<Control>(early, "borderPanel").Enabled,
                    () => { early.Dispose(); MyApp.MainForm.CloseAndExit(); return true; });
            }
            finally
            {
                // Removed in finally, so later tests in the process start at the login window
                // again.
                settings.Remove("verifyservicestatus");
                settings.Remove("cookie_ASP.NET_SessionId");
            }
        }
    }
}
