using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using LiveSupport;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LiveSupport.Tests
{
    /// <summary>
    /// The stand-in server (stubs/ChatServer), started once as its own process on the port that the
    /// tests' App.config names, and its visitor commands.
    /// </summary>
    public static class StandIn
    {
        /// <summary>
        /// The port of the site address in the tests' App.config.
        /// </summary>
        public static readonly int Port = new Uri(System.Configuration.ConfigurationManager.AppSettings["siteurl"]).Port;
        private static Process server;

        public static void EnsureStarted()
        {
            if (server != null)
            {
                return;
            }
            // CHATSERVER_EXE names another build of the stand-in (e.g. one made with --artifacts-path).
            string exe = Environment.GetEnvironmentVariable("CHATSERVER_EXE");
            if (string.IsNullOrEmpty(exe))
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!Directory.Exists(Path.Combine(dir, "stubs")))
                {
                    dir = Path.GetDirectoryName(dir);
                }
                exe = Path.Combine(dir, "stubs", "ChatServer", "bin", "Debug", "net48", "ChatServer.exe");
            }
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + Port);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            // A stand-in that an earlier run started and left (the test host may end without its exit
            // handlers) still holds the port: that process, by the id the run kept, is stopped first.
            string pidFile = Path.Combine(Path.GetTempPath(), "LiveSupport.Tests.ChatServer." + Port + ".pid");
            if (File.Exists(pidFile))
            {
                try
                {
                    Process left = Process.GetProcessById(int.Parse(File.ReadAllText(pidFile)));
                    left.Kill();
                    left.WaitForExit();
                }
                catch (ArgumentException)
                {
                    // It has ended already.
                }
                File.Delete(pidFile);
            }
            for (int tries = 0; ; tries++)
            {
                server = Process.Start(info);
                string line = server.StandardOutput.ReadLine();
                if (line != null && line.Contains("listening"))
                {
                    break;
                }
                server.WaitForExit();
                if (tries == 20)
                {
                    throw new InvalidOperationException("the stand-in server did not start: " + server.StandardError.ReadToEnd());
                }
                System.Threading.Thread.Sleep(500);
            }
            File.WriteAllText(pidFile, server.Id.ToString());
            AppDomain.CurrentDomain.ProcessExit += delegate
            {
                try { server.Kill(); } catch { }
                File.Delete(pidFile);
            };
        }

        /// <summary>
        /// Another agent, logged in as the program logs in, into the agents' place.
        /// </summary>
        public static ChatClient OtherAgent(string user, string password)
        {
            CookieContainer jar = new CookieContainer();
            using (LiveSupport.ZalroRioService.SupportService service = new LiveSupport.ZalroRioService.SupportService())
            {
                service.CookieContainer = jar;
                service.Url = MyApp.BaseUrl + MyApp.ServiceFileName;
                Assert.Equal(0, service.SupportLogin(user, password));
            }
            ChatClient client = new ChatClient(MyApp.BaseUrl + "Services/JsonChat.asmx", "ClientType");
            client.SetCookie(jar);
            typeof(ChatClient).GetMethod("SetTimeoutInterval", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(client, new object[] { TimeSpan.FromMilliseconds(500) });
            client.Connect(true);
            return client;
        }

        /// <summary>
        /// Sends one of the stand-in's visitor commands (e.g. "/visitor/join?name=a") and returns its reply.
        /// </summary>
        public static string Get(string pathAndQuery)
        {
            EnsureStarted();
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                return client.DownloadString("http://127.0.0.1:" + Port + pathAndQuery).Trim();
            }
        }
    }

    /// <summary>
    /// Drives the program on the test's thread: the program's own AsyncManager pump runs, and each
    /// step is tried on a timer tick until it returns true. A step that does not succeed in time, an
    /// exception thrown anywhere in the program's message loop, or a program that ends before the
    /// last step fails the test; every open window is then closed so that the program returns.
    /// </summary>
    public static class Ui
    {
        private static bool initialized;
        private static Control marshal;
        private static Exception error;

        public static readonly TimeSpan StepTimeout = TimeSpan.FromSeconds(20);

        public static void Drive(Action body, params Func<bool>[] steps)
        {
            if (!initialized)
            {
                AsyncManager.Initialize();
                KeepTestConfiguration();
                initialized = true;
            }
            marshal = new Control();
            marshal.CreateControl();
            Timer pump = Program.StartPump();
            int index = 0;
            error = null;
            // Without a handler Mono ends the message loop quietly on an exception; with it, the
            // exception fails the test.
            System.Threading.ThreadExceptionEventHandler thrown = (sender, e) => Fail(e.Exception);
            Application.ThreadException += thrown;
            DateTime deadline = DateTime.Now + StepTimeout;
            Timer driver = new Timer();
            driver.Interval = 100;
            driver.Tick += delegate
            {
                if (index >= steps.Length)
                {
                    return;
                }
                try
                {
                    if (steps[index]())
                    {
                        index++;
                        deadline = DateTime.Now + StepTimeout;
                    }
                    else if (DateTime.Now > deadline)
                    {
                        throw new TimeoutException("step " + index + " did not succeed");
                    }
                }
                catch (Exception ex)
                {
                    index = steps.Length;
                    Fail(ex);
                }
            };
            driver.Start();
            try
            {
                body();
                if (error == null && index < steps.Length)
                {
                    error = new InvalidOperationException("the program ended before step " + index);
                }
            }
            finally
            {
                Application.ThreadException -= thrown;
                driver.Stop();
                driver.Dispose();
                pump.Stop();
                pump.Dispose();
                marshal.Dispose();
            }
            if (error != null)
            {
                throw new Exception("UI step failed: " + error.Message, error);
            }
        }

        /// <summary>
        /// Keeps the first exception of the run and closes every window, so that the program returns.
        /// </summary>
        private static void Fail(Exception ex)
        {
            if (error == null)
            {
                error = ex;
            }
            CloseAll();
        }

        /// <summary>
        /// Under Mono, the first SOAP proxy made in a process without an entry assembly (the test
        /// host) swaps the configuration system for System.Web's, after which appSettings reads
        /// come back empty. The swap happens once; the original system is put back after it, so the
        /// program keeps reading the tests' App.config as it reads its own.
        /// </summary>
        private static void KeepTestConfiguration()
        {
            FieldInfo system = typeof(System.Configuration.ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            object original = system.GetValue(null);
            new LiveSupport.ZalroRioService.SupportService().Dispose();
            system.SetValue(null, original);
        }

        /// <summary>
        /// Runs the action from the message loop, after the current step: a click that opens a modal
        /// box must not run inside the driver's tick, or the driver could not go on while it is open.
        /// </summary>
        public static void Later(Action action)
        {
            // BeginInvoke keeps an exception for an EndInvoke that nobody calls: it is passed on here.
            marshal.BeginInvoke(new MethodInvoker(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Fail(ex);
                }
            }));
        }

        /// <summary>
        /// Clicks a menu item, tool-strip item or button that the owner keeps in a field.
        /// </summary>
        public static void Click(object owner, string field)
        {
            object item = Field<object>(owner, field);
            Later(() =>
            {
                if (item is ToolStripItem)
                {
                    ((ToolStripItem)item).PerformClick();
                }
                else
                {
                    ((Button)item).PerformClick();
                }
            });
        }

        /// <summary>
        /// Runs the program from its start (MyApp.Run, as Program.Main does), logs in with the given
        /// account through the login window, runs the steps in the main window and exits.
        /// </summary>
        public static void RunLoggedIn(string user, string password, params Func<bool>[] steps)
        {
            StandIn.EnsureStarted();
            List<Func<bool>> all = new List<Func<bool>>();
            all.Add(() => Login(user, password, false));
            all.Add(() => MyApp.MainForm != null && MyApp.MainForm.Visible && MyApp.AppClient.IsConnected()
                && MyApp.AppClient.MyInfo.UserId == user && MyApp.ChatTabGroup != null);
            all.AddRange(steps);
            all.Add(() => { MyApp.MainForm.CloseAndExit(); return true; });
            Drive(MyApp.Run, all.ToArray());
        }

        /// <summary>
        /// Fills the open login window and presses its login button.
        /// </summary>
        public static bool Login(string user, string password, bool remember)
        {
            LoginForm form = Find<LoginForm>();
            if (form == null || !form.Visible || MessageBoxText() != null)
            {
                return false;
            }
            Field<Control>(form, "cbLogonName").Text = user;
            Field<TextBox>(form, "tbLogonPassword").Text = password;
            Field<CheckBox>(form, "cbSaveLogin").Checked = remember;
            Click(form, "btnLogon");
            return true;
        }

        public static T Find<T>() where T : Form
        {
            foreach (Form form in OpenForms())
            {
                if (form is T)
                {
                    return (T)form;
                }
            }
            return null;
        }

        /// <summary>
        /// The text of the open message box, or null when none is open.
        /// </summary>
        public static string MessageBoxText()
        {
            foreach (Form form in OpenForms())
            {
                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                if (text != null)
                {
                    return (string)text.GetValue(form);
                }
            }
            return null;
        }

        /// <summary>
        /// Answers the open message box.
        /// </summary>
        public static void AnswerMessageBox(DialogResult result)
        {
            foreach (Form form in OpenForms())
            {
                if (form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic) != null)
                {
                    form.DialogResult = result;
                }
            }
        }

        public static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                {
                    return (T)field.GetValue(owner);
                }
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>
        /// The first control of type T under parent (depth first).
        /// </summary>
        public static T Child<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T)
                {
                    return (T)child;
                }
                T found = Child<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public static List<Form> OpenForms()
        {
            List<Form> forms = new List<Form>();
            foreach (Form form in Application.OpenForms)
            {
                forms.Add(form);
            }
            return forms;
        }

        private static void CloseAll()
        {
            foreach (Form form in OpenForms())
            {
                try
                {
                    if (form is MainForm)
                    {
                        ((MainForm)form).CloseAndExit();
                    }
                    else if (form.Modal)
                    {
                        form.DialogResult = DialogResult.Cancel;
                    }
                    else
                    {
                        form.Close();
                    }
                }
                catch
                {
                }
            }
        }
    }
}
