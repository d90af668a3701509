/*
 * xUnit tests that drive the LiveSupport client's chat screens by reaching into their private
 * controls with reflection, while visitors and a second agent are played over HTTP through
 * StandIn. Each test hands Ui.RunLoggedIn a sequence of Func<bool> steps, built from the helpers
 * here; a step returns false while what it waits for has not happened yet. Network requests run on
 * pool threads, and a step only checks whether its task has completed, so the UI thread never
 * blocks on a response. Every visitor a test creates is recorded in a shared list, and Dispose
 * tells each one to leave once the test ends.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using LiveSupport;
using LiveSupport.Controls;
using LiveSupport.Forms;
using Xunit;

namespace LiveSupport.Tests
{
    /// <summary>
    /// The conversation tabs, the chat window and its editor, the visitor panel, the
    /// agents' group chat and whispers, run through the program against the stand-in server.
    /// </summary>
    public class ChatTests : IDisposable
    {
        /// <summary>
        /// Reflection reaches both the protected On* methods of Control and the private fields of
        /// the program's controls and Mono's dialogs, so public and non-public instance members are
        /// both needed.
        /// </summary>
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>The visitors a test brought; they leave after it, so no later login finds their chats.</summary>
        private static readonly System.Collections.Generic.List<string> joined = new System.Collections.Generic.List<string>();

        /// <summary>
        /// xUnit disposes the test class instance after each test, so this runs once per test and
        /// empties the static list for the next test.
        /// </summary>
        public void Dispose()
        {
            foreach (string id in joined)
            {
                // A WebException is swallowed so that a visitor who has already gone, or a request
                // that fails, cannot turn a passed test into a failed teardown.
                try { StandIn.Get("/visitor/leave?id=" + id); } catch (WebException) { }
            }
            joined.Clear();
        }

        /// <summary>
        /// Sends a visitor command from a pool thread. The UI thread must not wait for the stand-in:
        /// the program's own downloads (the emoticon pictures) finish on the UI thread and hold the
        /// two connections Mono allows per host until then.
        /// </summary>
        private static Task<string> Send(string pathAndQuery)
        {
            // Task.Run moves the blocking request off the calling thread; callers check
            // IsCompleted instead of waiting on the result.
            return Task.Run(() => StandIn.Get(pathAndQuery));
        }

        /// <summary>
        /// A step that sends the command and succeeds once ok accepts the answer (sent again if not).
        /// </summary>
        private static Func<bool> Until(Func<string> pathAndQuery, Func<string, bool> ok)
        {
            // The in-flight request belongs to this one closure, so a step created by Until has
            // its own pending request and does not share it with other steps.
            Task<string> pending = null;
            return () =>
            {
                if (pending == null)
                {
                    // The path is built on the first call, not when the step is created, so an id
                    // set by an earlier step (for example id = v in Accepted) is already filled
                    // in.
                    pending = Send(pathAndQuery());
                }
                if (!pending.IsCompleted)
                {
                    // While the request is still running, the step reports not done and leaves the
                    // task in place to be checked again on the next call.
                    return false;
                }
                string answer = pending.Result;
                // Clearing the task before ok judges the answer means a rejected answer leads to a
                // fresh request next time; for example, Transcript keeps reading the transcript
                // until the text shows up.
                pending = null;
                return ok(answer);
            };
        }

        private static Func<bool> Visitor(Func<string> id, string command, string query = "")
        {
            // Visitor commands answer the bare text "ok" on success; any other answer makes the
            // step send the command again.
            return Until(() => "/visitor/" + command + "?id=" + id() + query, a => a == "ok");
        }

        private static Func<bool> Transcript(Func<string> id, string text)
        {
            // The step passes once the visitor's transcript contains the text anywhere, so the
            // same words said earlier in the chat would also satisfy it.
            return Until(() => "/visitor/read?id=" + id(), a => a.Contains(text));
        }

        private static string NewName()
        {
            // The GUID in "N" format is 32 hex digits; the name keeps six of them after a "v",
            // giving something like "v3fa9c1", so each test's visitor differs from visitors left
            // by earlier runs.
            return "v" + Guid.NewGuid().ToString("N").Substring(0, 6);
        }

        /// <summary>A step that brings a visitor (who asks for help, unless ask is false); its id goes to done.</summary>
        private static Func<bool> NewVisitor(string name, Action<string> done, bool ask = true)
        {
            // The join task is created only on the first call because of the ?? below; later calls
            // only check whether it has finished.
            Task<string> join = null;
            return () =>
            {
                join = join ?? Task.Run(() =>
                {
                    // Each visitor joins with an email built from its name, department 1 and a
                    // fixed page address; test E later expects these values in the visitor panel.
                    string id = StandIn.Get("/visitor/join?name=" + name + "&email=" + name + "@example.com&question=help&department=1&url=http://shop.example/cart");
                    // The list is static and this Add runs on a pool thread, so the lock guards it
                    // against other joins running at the same time.
                    lock (joined)
                    {
                        joined.Add(id);
                    }
                    if (ask)
                    {
                        // Asking is a separate request; with ask false the visitor is present but
                        // does not request help, which test B relies on.
                        StandIn.Get("/visitor/ask?id=" + id);
                    }
                    return id;
                });
                if (!join.IsCompleted)
                {
                    return false;
                }
                // done receives the id on the calling thread, and only after the join and the
                // optional ask have both returned.
                done(join.Result);
                return true;
            };
        }

        /// <summary>A visitor who asks and is accepted with the program's accept command.</summary>
        private static Func<bool>[] Accepted(string name, Action<string> done)
        {
            // The three steps share this id: the first sets it, and the second and third read it
            // after that.
            string id = null;
            return new Func<bool>[]
            {
                NewVisitor(name, v => id = v),
                () => { Ui.Later(() => MyApp.DoAcceptCustomer(id)); done(id); return true; },
                () => Tab(id) != null && Tab(id).Client.IsConnected(),
            };
        }

        /// <summary>Another agent, logged in as the program logs in, into the agents' place.</summary>

        private static ChannelMsg Tab(string name)
        {
            // The string indexer of TabPages looks the tab up by its Name and returns null when no
            // such tab exists, which the steps read as not yet open.
            TabPage page = MyApp.ChatTabGroup.TabPages[name];
            return page == null ? null : Ui.Child<ChannelMsg>(page);
        }

        /// <summary>What a text view of the program shows.</summary>
        private static string Shown(HtmlControl view)
        {
            // The HTML view keeps the text it shows in a private TextBox named textBox, so reading
            // that box gives the view's words without markup.
            return Ui.Field<TextBox>(view, "textBox").Text;
        }

        private static string Log(ChannelMsg channel)
        {
            // The conversation log is the HtmlControl kept in the channel's private Chat field.
            return Shown(Ui.Field<HtmlControl>(channel, "Chat"));
        }

        /// <summary>A chat line as the log shows it: its sender, its text, then its time; no "type:" prefix.</summary>
        private static bool ShowsLine(ChannelMsg channel, string sender, string text)
        {
            // The log is read once, so the prefix check and the pattern match below look at the
            // same text.
            string log = Log(channel);
            // The whole log must be free of the group-message type prefix, not only the line being
            // searched for.
            Assert.DoesNotContain(ChatMessageTypes.IncomingGroupMessage + ":", log);
            // The pattern needs the sender, the rest of that line, at most one extra line, the
            // text on a line of its own, and then an h:mm:ss or hh:mm:ss time; for example
            // "v3fa9c1 ...\r\nhello agent\r\n14:05:09" matches with sender v3fa9c1 and text "hello
            // agent".
            return System.Text.RegularExpressions.Regex.IsMatch(log, System.Text.RegularExpressions.Regex.Escape(sender) + ".*\\r?\\n"
                + "(.*\\r?\\n)?" + System.Text.RegularExpressions.Regex.Escape(text) + "\\r?\\n\\d{1,2}:\\d{2}:\\d{2}");
        }

        private static HtmlBox Box(ChannelMsg channel)
        {
            return Ui.Field<HtmlBox>(channel, "htmlBox");
        }

        private static TextBox Editor(ChannelMsg channel)
        {
            // The editor the agent types into is the TextBox inside the HtmlControl named
            // mBrowser, which sits inside the channel's HtmlBox.
            return Ui.Field<TextBox>(Ui.Field<HtmlControl>(Box(channel), "mBrowser"), "textBox");
        }

        /// <summary>A key going down and up in the control, as the keyboard sends it.</summary>
        private static KeyEventArgs Key(Control control, Keys key)
        {
            KeyEventArgs down = new KeyEventArgs(key);
            // OnKeyDown is protected, so it is invoked through reflection; the same args object is
            // returned so the caller can see whether a handler set SuppressKeyPress.
            typeof(Control).GetMethod("OnKeyDown", AnyInstance).Invoke(control, new object[] { down });
            // Key up gets new args, so the caller's result only shows what the handlers did on key
            // down.
            typeof(Control).GetMethod("OnKeyUp", AnyInstance).Invoke(control, new object[] { new KeyEventArgs(key) });
            return down;
        }

        /// <summary>Types text at the end of the editor, then presses Enter.</summary>
        private static void Say(ChannelMsg channel, string text)
        {
            TextBox editor = Editor(channel);
            // Putting the caret at the end with an empty selection means SelectedText is added
            // after what is already there.
            editor.Select(editor.TextLength, 0);
            editor.SelectedText = text;
            // Enter is what sends, so Say both writes the text and sends it.
            Key(editor, Keys.Enter);
        }

        /// <summary>The open common dialog of type T (Mono's dialog form keeps it as its owner).</summary>
        private static T Dialog<T>() where T : CommonDialog
        {
            // Mono shows a common dialog in a form of its own; only those forms have the private
            // owner field that points back to the dialog object.
            foreach (Form form in Ui.OpenForms())
            {
                FieldInfo owner = form.GetType().GetField("owner", AnyInstance);
                // Forms lacking the field give null and are skipped; hidden forms are skipped too,
                // so a dialog that has closed is not returned.
                if (owner != null && owner.GetValue(form) is T && form.Visible)
                {
                    return (T)owner.GetValue(form);
                }
            }
            return null;
        }

        /// <summary>Types a path into the open file dialog and presses its Open/Save button.</summary>
        private static bool AnswerFileDialog(string path)
        {
            FileDialog dialog = Dialog<FileDialog>();
            if (dialog == null)
            {
                return false;
            }
            // The file name is typed into the dialog's private combo box, just as a user would
            // type it.
            Ui.Field<ComboBox>(dialog, "fileNameComboBox").Text = path;
            // Clicking the dialog's own button accepts the path.
            Ui.Field<Button>(dialog, "openSaveButton").PerformClick();
            return true;
        }

        private static bool AnswerMessageBox()
        {
            // With no message box open the step reports not done, so it waits until the box
            // appears.
            if (Ui.MessageBoxText() == null)
            {
                return false;
            }
            Ui.AnswerMessageBox(DialogResult.OK);
            return true;
        }

        private static string LastHtml(ChannelMsg channel, string text)
        {
            // LastOrDefault picks the newest message whose text starts with the prefix; null means
            // no such message has been stored yet, and callers read that as keep waiting.
            ChatMessage message = channel.Client.Messages.LastOrDefault(m => m.Text.StartsWith(text));
            return message == null ? null : message.Html;
        }

        [Fact]
        public void A_AcceptedVisitor_OpensItsTab_AndMessagesGoBothWays()
        {
            string name = NewName();
            string id = null;
            ChannelMsg channel = null;
            // The three steps from Accepted come first, so id is set and the tab is open and
            // connected before the visitor speaks.
            Ui.RunLoggedIn("agent", "agent123", Accepted(name, v => id = v).Concat(new Func<bool>[]
            {
                Visitor(() => id, "say", "&text=hello+agent"),
                () => (channel = Tab(id)) != null && ShowsLine(channel, name, "hello agent"),
                () => Form.ActiveForm == MyApp.MainForm || MyApp.NotifyIcon.BalloonTipText == "hello agent",
                () =>
                {
                    TextBox editor = Editor(channel);
                    // Enter in an empty editor is still suppressed, so it sends rather than
                    // putting a line break in the box.
                    Assert.True(Key(editor, Keys.Enter).SuppressKeyPress);
                    editor.SelectedText = "first line";
                    // Shift+Enter is not suppressed, which lets the text box make its own line
                    // break.
                    Assert.False(Key(editor, Keys.Enter | Keys.Shift).SuppressKeyPress);
                    // The key that was not suppressed makes the text box's own line break.
                    editor.SelectedText = Environment.NewLine;
                    // Say adds "second line" after the line break and presses Enter, so a single
                    // message carries both lines.
                    Say(channel, "second line");
                    return true;
                },
                Transcript(() => id, "客服小王: first line\r\nsecond line"),
                () => Editor(channel).Text == "" && ShowsLine(channel, "客服小王", "first line" + Environment.NewLine + "second line"),
                () => { Ui.Click(channel, "btnSend"); return true; },
                () =>
                {
                    Editor(channel).SelectedText = "third";
                    // Only "third" is in the editor here, so this sends a second agent message.
                    Ui.Click(channel, "btnSend");
                    return true;
                },
                Until(() => "/visitor/read?id=" + id, a => a.Contains("客服小王: third") && a.Split('\n').Count(l => l.Contains(" 客服小王: ")) == 2),
            }).ToArray());
        }

        [Fact]
        public void B_WatchFromTheTree_JoinFromTheList_ClosingTheTabDisconnects()
        {
            string name = NewName();
            string id = null;
            ChatClient other = null;
            ChatClient watching = null;
            MyAgentTree tree = null;
            // Logged in as admin, so the visitor belongs to a different agent and this agent can
            // only watch or join.
            Ui.RunLoggedIn("admin", "admin123",
                () => { other = StandIn.OtherAgent("agent", "agent123"); return true; },
                // The other agent accepts the visitor before it asks, so this agent's queue does not.
                NewVisitor(name, v => id = v, false),
                () => { other.AcceptCustomer(id); return true; },
                () =>
                {
                    tree = Ui.Child<MyAgentTree>(MyApp.MainForm);
                    TreeView view = Ui.Child<TreeView>(tree);
                    // Visitor nodes carry a ChatCustomer in their Tag; All flattens the tree so
                    // nested department nodes are searched as well.
                    TreeNode node = All(view.Nodes).FirstOrDefault(n => n.Tag is ChatCustomer && ((ChatCustomer)n.Tag).UserId == id);
                    // The tree may not list the visitor yet, so the step waits.
                    if (node == null) return false;
                    // Only a visitor accepted by this agent opens a tab by itself.
                    Assert.Null(Tab(id));
                    view.SelectedNode = node;
                    Ui.Click(tree, "chatWithToolStripMenuItem");
                    return true;
                },
                () => Tab(id) != null && Tab(id).Client.IsConnected(),
                Visitor(() => id, "say", "&text=watched"),
                () => Log(Tab(id)).Contains("watched"),
                () =>
                {
                    watching = Tab(id).Client;
                    // Watching from the tree opens the chat without IncludeAppSession; joining
                    // from the list later sets it.
                    Assert.False(Ui.Field<bool>(watching, "IncludeAppSession"));
                    MyApp.ChatTabGroup.SelectedTab = MyApp.ChatTabGroup.TabPages[id];
                    // The close item acts on the selected tab, which is why this tab is selected
                    // first.
                    Ui.Click(MyApp.ChatTabGroup, "closeMenuItem");
                    return true;
                },
                () => MyApp.ChatTabGroup.TabPages[id] == null && !watching.IsConnected(),
                () =>
                {
                    MyCustomerList list = Ui.Child<MyCustomerList>(MyApp.MainForm);
                    // The visitor list is an HTML page, and each visitor row carries its id in a
                    // data-customerid attribute.
                    mshtml.HTMLDocumentClass doc = (mshtml.HTMLDocumentClass)Ui.Field<HtmlControl>(list, "m_wb").Document;
                    mshtml.IHTMLElementCollection rows = doc.getElementsByTagName("tr");
                    for (int i = 0; i < rows.length; i++)
                    {
                        mshtml.HTMLElementClass row = (mshtml.HTMLElementClass)rows.item(i);
                        if (id.Equals(row.getAttribute("data-customerid", 0)))
                        {
                            // setActive makes this row the active one, so the context-menu item
                            // applies to this visitor.
                            row.setActive();
                            ContextMenuStrip menu = Ui.Field<ContextMenuStrip>(list, "VisitorList_RightMenu");
                            // The menu is opened, used and closed through Ui.Later rather than in
                            // this step.
                            Ui.Later(() =>
                            {
                                menu.Show(list, Point.Empty);
                                Ui.Field<ToolStripItem>(list, "高级访问ToolStripMenuItem").PerformClick();
                                menu.Close();
                            });
                            return true;
                        }
                    }
                    // No row for the visitor yet, so the step waits.
                    return false;
                },
                () => Tab(id) != null && Ui.Field<bool>(Tab(id).Client, "IncludeAppSession") && Tab(id).Client.IsConnected(),
                Transcript(() => id, "管理员 加入了会话"),
                () => { MyApp.ChatTabGroup.CloseAgentsChat(); Ui.Click(MyApp.ChatTabGroup, "closeMenuItem"); return true; },
                Transcript(() => id, "管理员 离开了会话"),
                () => { other.Disconnect(true); other.Dispose(); return true; });
        }

        private static TreeNode[] All(TreeNodeCollection nodes)
        {
            // Depth-first and parent first: each node comes before all of its children, at every
            // depth.
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(All(n.Nodes))).ToArray();
        }

        /// <summary>Opens the whisper window to the agent from the departments tree; false while the tree or the client lacks the agent.</summary>
        private static bool WhisperFromTheTree(string userId)
        {
            MyAgentTree tree = Ui.Child<MyAgentTree>(MyApp.MainForm);
            TreeView view = Ui.Child<TreeView>(tree);
            // Agent nodes are told apart from visitor nodes by an XmlElement in their Tag whose
            // userid attribute names the agent.
            TreeNode node = All(view.Nodes).FirstOrDefault(n => n.Tag is System.Xml.XmlElement && ((System.Xml.XmlElement)n.Tag).GetAttribute("userid") == userId);
            // The tree can list an agent before the connected client knows the user, so both are
            // needed before the menu item is used.
            if (node == null || MyApp.AppClient.FindUser(userId) == null) return false;
            view.SelectedNode = node;
            Ui.Click(tree, "sendMessageToolStripMenuItem");
            return true;
        }

        [Fact]
        public void C_ChatOptions_StyleFileNudgeSaveStatusConnection_AndTyping()
        {
            string name = NewName();
            string id = null;
            ChannelMsg channel = null;
            // Both paths are made from the random visitor name, so runs do not share files in the
            // temp folder.
            string file = Path.Combine(Path.GetTempPath(), name + ".txt");
            string saved = Path.Combine(Path.GetTempPath(), name + ".html");
            // This text is 20 characters and WriteAllText writes it as UTF-8 by default, so the
            // file is 20 bytes; that is the size the visitor's transcript has to show.
            File.WriteAllText(file, "file for the visitor");
            Color colour = Color.Empty;
            Ui.RunLoggedIn("agent", "agent123", Accepted(name, v => id = v).Concat(new Func<bool>[]
            {
                () =>
                {
                    channel = Tab(id);
                    // Bold, italic and underline are menu toggles that apply to the agent's later
                    // messages, not to the text already typed.
                    Ui.Click(channel, "mnuBold");
                    Ui.Click(channel, "mnuItalic");
                    Ui.Click(channel, "mnuUnderline");
                    Ui.Click(channel, "mnuFont");
                    return true;
                },
                () =>
                {
                    FontDialog font = Dialog<FontDialog>();
                    if (font == null) return false;
                    ListBox sizes = Ui.Field<ListBox>(font, "fontsizeListBox");
                    // Items.IndexOf finds the item by value, so this picks the list entry "16";
                    // the later check looks for font-size:16.
                    sizes.SelectedIndex = sizes.Items.IndexOf("16");
                    Ui.Field<Button>(font, "okButton").PerformClick();
                    Ui.Click(channel, "mnuFontColor");
                    return true;
                },
                () =>
                {
                    ColorDialog dialog = Dialog<ColorDialog>();
                    if (dialog == null) return false;
                    // The basic colours are separate child controls of a private panel, each
                    // holding its colour in a non-public InternalColor property.
                    foreach (Control box in Ui.Field<Control>(dialog, "baseColorControl").Controls)
                    {
                        Color c = (Color)box.GetType().GetProperty("InternalColor", AnyInstance).GetValue(box, null);
                        // Colours are compared as ARGB values, because a named Color and a Color
                        // built from numbers are not equal even when they look the same.
                        if (c.ToArgb() == Color.Red.ToArgb())
                        {
                            // Clicking the swatch through its protected OnClick selects that
                            // colour, just as a mouse click would.
                            typeof(Control).GetMethod("OnClick", AnyInstance).Invoke(box, new object[] { EventArgs.Empty });
                            break;
                        }
                    }
                    Ui.Field<Button>(dialog, "okButton").PerformClick();
                    // The chosen colour is read after OK, and the next step checks it is red
                    // before anything is sent.
                    colour = dialog.Color;
                    return true;
                },
                () =>
                {
                    Assert.Equal(Color.Red.ToArgb(), colour.ToArgb());
                    Say(channel, "styled");
                    return true;
                },
                () =>
                {
                    string html = LastHtml(channel, "styled");
                    if (html == null) return false;
                    // The style attribute has to begin with the three toggles in this order, with
                    // their values written as Bold, Italic and Underline.
                    Assert.StartsWith("<font style='font-weight:Bold;font-style:Italic;text-decoration:Underline;'>", html);
                    Assert.Contains("font-size:16", html);
                    // ColorTranslator.ToHtml turns red into its HTML colour name or hex form,
                    // matching how the program writes the colour.
                    Assert.Contains("color:" + ColorTranslator.ToHtml(colour), html);
                    Ui.Click(channel, "mnuSendFile");
                    return true;
                },
                () => AnswerFileDialog(file),
                AnswerMessageBox,
                Transcript(() => id, "[文件] " + name + ".txt (20 字节)"),
                () => { Ui.Click(channel, "mnuNudge"); return true; },
                Transcript(() => id, "客服小王: [nudge]"),
                () => { Ui.Click(channel, "mnuSave"); return true; },
                () => AnswerFileDialog(saved),
                () => File.Exists(saved) && File.ReadAllText(saved).Contains("styled"),
                () => { Ui.Click(channel, "mnumsbq"); return true; },
                () => MyApp.AppClient.MyInfo.OnlineStatus == OnlineStatus.Busy,
                () => { Ui.Click(channel, "mnuAway"); return true; },
                () => MyApp.AppClient.MyInfo.OnlineStatus == OnlineStatus.Away,
                () => { Ui.Click(channel, "mnuOnline"); return true; },
                () => MyApp.AppClient.MyInfo.OnlineStatus == OnlineStatus.Online,
                Visitor(() => id, "type"),
                () => Ui.Field<Label>(channel, "typing").Visible && Ui.Field<Label>(channel, "typing").Text == name + " 正在输入...",
                () => { Ui.Click(channel, "mnuConnect"); return true; },
                () => !channel.Client.IsConnected() && Log(channel).TrimEnd().EndsWith("连接已断开。"),
                () => { Ui.Click(channel, "mnuConnect"); return true; },
                () => channel.Client.IsConnected() && Log(channel).TrimEnd().EndsWith("已连接。"),
            }).ToArray());
        }

        [Fact]
        public void D_EditorToolbar_EditsTheMessage_AndInsertsEmoticons()
        {
            string id = null;
            ChannelMsg channel = null;
            HtmlBox box = null;
            TextBox editor = null;
            // press makes a step that clicks one of the editor toolbar's private items and is done
            // at once.
            Func<string, Func<bool>> press = field => () => { Ui.Click(box, field); return true; };
            Ui.RunLoggedIn("agent", "agent123", Accepted(NewName(), v => id = v).Concat(new Func<bool>[]
            {
                () =>
                {
                    channel = Tab(id);
                    box = Box(channel);
                    editor = Editor(channel);
                    editor.SelectedText = "hello world";
                    // Select(0, 5) covers "hello", so bold applies to that word only.
                    editor.Select(0, 5);
                    Ui.Click(box, "mBoldButton");
                    return true;
                },
                () => box.HTMLContent == "<b>hello</b> world",
                press("mUndoButton"),
                () => box.HTMLContent == "hello world",
                press("mRedoButton"),
                () => box.HTMLContent == "<b>hello</b> world",
                () =>
                {
                    foreach (string button in new[] { "mItalicButton", "mUnderlineButton", "mStrikeButton", "mSuperScriptButton", "mSubScriptButton" })
                    {
                        // Select(6, 5) is "world"; it is selected again before each button, so
                        // each style wraps the text left by the one before.
                        editor.Select(6, 5);
                        Ui.Field<ToolStripItem>(box, button).PerformClick();
                    }
                    return true;
                },
                () => box.HTMLContent == "<b>hello</b> <i><u><strike><sup><sub>world</sub></sup></strike></u></i>",
                press("mRemoveFormatButton"),
                () => box.HTMLContent == "hello world" && editor.Text == "hello world",
                () => { editor.Select(0, 6); Ui.Click(box, "mCutButton"); return true; },
                () => editor.Text == "world",
                () => { editor.Select(5, 0); Ui.Click(box, "mPasteButton"); return true; },
                () => editor.Text == "worldhello ",
                () => { editor.Select(0, 5); Ui.Click(box, "mCopyButton"); return true; },
                () => { editor.Select(editor.TextLength, 0); Ui.Click(box, "mPasteButton"); return true; },
                () => editor.Text == "worldhello world",
                press("mClearButton"),
                () => editor.Text == "",
                press("mInsertDateTimeButton"),
                press("mInsertTimeButton"),
                () => editor.Text == DateTime.Now.ToShortDateString() + DateTime.Now.ToShortTimeString(),
                press("mClearButton"),
                () =>
                {
                    ToolStripDropDownButton special = Ui.Field<ToolStripDropDownButton>(box, "mSpecialCharButton");
                    // The special character menu must hold exactly these three characters, in this
                    // order.
                    Assert.Equal(new[] { "©", "®", "™" }, special.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
                    // The click on "©" goes through Ui.Later, while the link button is clicked in
                    // this step and opens the hyperlink dialog.
                    Ui.Later(() => special.DropDownItems[0].PerformClick());
                    Ui.Click(box, "mInsertUrlButton");
                    return true;
                },
                () =>
                {
                    // The hyperlink dialog is found among open forms by its type name and must be
                    // visible.
                    Form link = Ui.OpenForms().FirstOrDefault(f => f.GetType().Name == "HyperlinkDialog" && f.Visible);
                    if (link == null) return false;
                    Ui.Child<TextBox>(link).Text = "http://shop.example/";
                    ((Button)link.AcceptButton).PerformClick();
                    return true;
                },
                () => box.HTMLContent == "©<a href=\"http://shop.example/\">http://shop.example/</a>",
                () =>
                {
                    // The last toolbar item with this text opens the emoticon panel.
                    ToolStripItem emotion = box.ToolBar.Items.Cast<ToolStripItem>().Last(i => i.Text == "表情");
                    emotion.PerformClick();
                    EmotionPanel panel = Ui.Field<EmotionPanel>(channel, "SmileyPanel");
                    Assert.True(panel.Visible);
                    // ElementAt(2) is the third picture in the panel.
                    PictureBox third = panel.Controls.OfType<PictureBox>().ElementAt(2);
                    typeof(Control).GetMethod("OnClick", AnyInstance).Invoke(third, new object[] { EventArgs.Empty });
                    // Choosing a picture hides the panel again at once.
                    Assert.False(panel.Visible);
                    return true;
                },
                () => box.HTMLContent.EndsWith("<img src=\"emot/" + AppResources.ResourceStrings.Get(66840) + "\"> "),
                () => { Key(editor, Keys.Enter); return true; },
                () => LastHtml(channel, "©http://shop.example/") != null && LastHtml(channel, "©http://shop.example/").Contains("emot/" + AppResources.ResourceStrings.Get(66840)),
            }).ToArray());
        }

        [Fact]
        public void E_VisitorPanel_ShowsDetails_NotesGradeNudgeAndCoBrowse()
        {
            string name = NewName();
            string id = null;
            MySupportPanel panel = null;
            CustomerDataForm notes = null;
            Ui.RunLoggedIn("agent", "agent123", Accepted(name, v => id = v).Concat(new Func<bool>[]
            {
                () =>
                {
                    // The visitor panel sits in the visitor's tab, and its private html view lists
                    // the details the visitor joined with.
                    panel = Ui.Child<MySupportPanel>(MyApp.ChatTabGroup.TabPages[id]);
                    string shown = Shown(Ui.Field<HtmlControl>(panel, "html"));
                    // The email and the question must be on neighbouring lines, joined by
                    // Environment.NewLine.
                    return shown.Contains("姓名：" + name) && shown.Contains(name + "@example.com" + Environment.NewLine + "问题：help")
                        && shown.Contains("访问页面：http://shop.example/cart");
                },
                () => { Ui.Click(panel, "btnLastNote"); return true; },
                () => (notes = Ui.Find<CustomerDataForm>()) != null && notes.Visible,
                () =>
                {
                    Ui.Field<TextBox>(notes, "tbNote").Text = "likes blue";
                    Ui.Click(notes, "btnAdd");
                    return true;
                },
                () => Ui.Field<ListView>(notes, "lvNotes").Items.Cast<ListViewItem>().Any(i => i.SubItems[2].Text == "likes blue"),
                () => { notes.DialogResult = DialogResult.Cancel; return true; },
                () => Ui.Field<ToolStripItem>(panel, "btnLastNote").Text == "likes blue",
                Visitor(() => id, "rate", "&grade=3"),
                () => Ui.Field<ToolStripItem>(panel, "LblRatingLevel").Text == "有效客户",
                () => { Ui.Click(panel, "btnNudge"); return true; },
                Transcript(() => id, "客服小王: [nudge]"),
                () => { Ui.Click(panel, "btnCoBrowse"); return true; },
                () =>
                {
                    CoBrowseCtrl co = Ui.Child<CoBrowseCtrl>(MyApp.ChatTabGroup.TabPages[id]);
                    if (co == null) return false;
                    Assert.Equal("http://shop.example/cart", Ui.Field<TextBox>(co, "_edtUrl").Text);
                    // Before the browser's first navigation completes, the control gives the stored address.
                    Assert.Equal("http://shop.example/cart", co.Url);
                    // Stop has to remove the co-browse control from the tab; until it is gone, the
                    // step returns false.
                    Ui.Field<Button>(co, "_stop").PerformClick();
                    return Ui.Child<CoBrowseCtrl>(MyApp.ChatTabGroup.TabPages[id]) == null;
                },
            }).ToArray());
        }

        [Fact]
        public void F_AgentsGroupChat_FromTheMenu_AndWhispersFromTheTree()
        {
            ChatClient other = null;
            MyMainMenu menu = null;
            ChannelMsg group = null;
            AgentInstantForm whisper = null;
            Ui.RunLoggedIn("agent", "agent123",
                () => { other = StandIn.OtherAgent("agent2", "agent123"); return true; },
                () =>
                {
                    menu = Ui.Child<MyMainMenu>(MyApp.MainForm);
                    // This menu item opens the agents' group chat and, clicked again later, closes
                    // it.
                    Ui.Click(menu, "historyToolStripMenuItem_TSMenuItem5");
                    return true;
                },
                () => (group = Tab("agentsPage")) != null && MyApp.ChatTabGroup.HasAgentsChat() && group.Client == MyApp.AppClient,
                () => { Say(group, "hello agents"); return true; },
                () => other.Messages.Any(m => m.Text == "hello agents" && m.Sender.UserId == "agent"),
                () => other.SendMessage("hello from 2", "hello from 2"),
                () => ShowsLine(group, "客服小李", "hello from 2"),
                // Another party's HTML keeps its link and formatting, without its script and handler.
                () => other.SendMessage("see the shop", "see the <a href='http://shop.example/' onclick='track()'><b>shop</b></a><script>track()</script>"),
                () => Log(group).Contains("see the shop"),
                () =>
                {
                    string html = ((mshtml.DispHTMLDocument)Ui.Field<HtmlControl>(group, "Chat").Document).body.innerHTML;
                    // The link and the bold stay, and double quotes replace the single quotes
                    // around the address.
                    Assert.Contains("see the <a href=\"http://shop.example/\"><b>shop</b></a>", html);
                    Assert.DoesNotContain("track()", html);
                    // A status of the other agent's own words is shown as typed when it comes back.
                    other.SetOnlineStatus("lunch <back at 2>");
                    return true;
                },
                () => other.MyInfo.OnlineStatus == "lunch <back at 2>",
                () => { other.Disconnect(true); other.Connect(true); return true; },
                () => Log(group).Contains("lunch <back at 2>"),
                () => other.SendWhisperMessage("agent", "whispered", "whispered"),
                () => ShowsLine(group, "客服小李", "whispered"),
                () => { Ui.Click(menu, "historyToolStripMenuItem_TSMenuItem5"); return true; },
                () => !MyApp.ChatTabGroup.HasAgentsChat() && Tab("agentsPage") == null && MyApp.AppClient.IsConnected(),
                () => WhisperFromTheTree("agent2"),
                () => (whisper = Ui.Find<AgentInstantForm>()) != null && whisper.Visible,
                () =>
                {
                    Ui.Field<TextBox>(whisper, "tbInput").Text = "psst";
                    Ui.Click(whisper, "btnSend");
                    return true;
                },
                () => other.Messages.Any(m => m.Text == "psst" && m.Whisper && m.Target.UserId == "agent2"),
                () => other.SendWhisperMessage("agent", "psst back", "psst back"),
                () => Ui.Field<TextBox>(whisper, "tbHistory").Text.Contains("psst back"),
                () =>
                {
                    string history = Ui.Field<TextBox>(whisper, "tbHistory").Text;
                    // The history lists messages oldest first: what was sent, then the reply.
                    Assert.True(history.IndexOf("psst") < history.IndexOf("psst back"));
                    // Group messages stay out of the whisper window; only whispers between the two
                    // agents are listed.
                    Assert.DoesNotContain("hello from 2", history);
                    whisper.Close();
                    other.Disconnect(true);
                    other.Dispose();
                    return true;
                });
        }

        /// <summary>The names of the tabs shown, and the selected one.</summary>
        private static bool TabsAre(string selected, params string[] names)
        {
            // The tabs must match names in this exact order, and the main window must still be
            // visible; a null selected means no tab is selected at all.
            return MyApp.MainForm.Visible && MyApp.ChatTabGroup.TabPages.Cast<TabPage>().Select(p => p.Name).SequenceEqual(names)
                && (selected == null ? MyApp.ChatTabGroup.SelectedTab == null : MyApp.ChatTabGroup.SelectedTab.Name == selected);
        }

        [Fact]
        public void G_ClosingTabs_TheSelectedOneOneBehindAndTheLast_LeaveTheRestShown()
        {
            string first = null, second = null;
            ChatClient other = null;
            MyMainMenu menu = null;
            AgentInstantForm whisper = null;
            // Two visitors are accepted one after the other, so their tabs are first and second,
            // in that order.
            Ui.RunLoggedIn("agent", "agent123", Accepted(NewName(), v => first = v).Concat(Accepted(NewName(), v => second = v)).Concat(new Func<bool>[]
            {
                () =>
                {
                    other = StandIn.OtherAgent("agent2", "agent123");
                    menu = Ui.Child<MyMainMenu>(MyApp.MainForm);
                    Ui.Click(menu, "historyToolStripMenuItem_TSMenuItem5");
                    return true;
                },
                // The agents' tab keeps its editor as the window's active control while another
                // window (a whisper to the other agent) has the focus.
                () =>
                {
                    // The group tab opens through the menu after the earlier step; until it
                    // exists, the step waits.
                    if (Tab("agentsPage") == null) return false;
                    Editor(Tab("agentsPage")).Select();
                    return WhisperFromTheTree("agent2");
                },
                () => (whisper = Ui.Find<AgentInstantForm>()) != null && whisper.Visible,
                () => { Ui.Click(menu, "historyToolStripMenuItem_TSMenuItem5"); return true; },
                () => TabsAre(second, first, second),
                // A tab behind the selected one.
                () => { whisper.Close(); Ui.Click(menu, "historyToolStripMenuItem_TSMenuItem5"); return true; },
                () => Tab("agentsPage") != null,
                () =>
                {
                    // The first tab is selected and its editor focused before the agents' tab,
                    // which sits behind it, is closed.
                    MyApp.ChatTabGroup.SelectedTab = MyApp.ChatTabGroup.TabPages[first];
                    Editor(Tab(first)).Select();
                    Ui.Click(menu, "historyToolStripMenuItem_TSMenuItem5");
                    return true;
                },
                () => TabsAre(first, first, second),
                // The selected tab, with the focus in its editor, from the tabs' own menu; then the last one.
                () =>
                {
                    MyApp.ChatTabGroup.SelectedTab = MyApp.ChatTabGroup.TabPages[second];
                    Editor(Tab(second)).Select();
                    // The close item of the tab group closes the selected tab, here second, while
                    // its editor has the focus.
                    Ui.Click(MyApp.ChatTabGroup, "closeMenuItem");
                    return true;
                },
                () => TabsAre(first, first),
                () => { Editor(Tab(first)).Select(); Ui.Click(MyApp.ChatTabGroup, "closeMenuItem"); return true; },
                () => TabsAre(null),
                () => { other.Disconnect(true); other.Dispose(); return true; },
            }).ToArray());
        }

        /// <summary>Answers the spell checker's question about the word: the button with that text, after the word is edited.</summary>
        private static Func<bool> AnswerSpelling(string word, string replacement, string button)
        {
            return () =>
            {
                // The suggestion form is looked for on every call; until it is open and visible,
                // the step reports not done.
                NetSpell.SpellChecker.SuggestionForm form = Ui.Find<NetSpell.SpellChecker.SuggestionForm>();
                if (form == null || !form.Visible) return false;
                TextBox box = Ui.Field<TextBox>(form, "wordBox");
                // The word box must show the misspelled word the checker is asking about before it
                // is changed.
                Assert.Equal(word, box.Text);
                box.Text = replacement;
                // The button is picked by its text, so the same step can answer with any of the
                // form's buttons.
                form.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
                return true;
            };
        }

        [Fact]
        public void H_SpellCheck_BeforeAnAnonymousAgentSends_AsksAboutEachMisspelledWord()
        {
            string id = null;
            ChannelMsg channel = null;
            // The stand-in gives agent4 the private property type = Anonymous.
            Ui.RunLoggedIn("agent4", "agent123", Accepted(NewName(), v => id = v).Concat(new Func<bool>[]
            {
                () =>
                {
                    channel = Tab(id);
                    // Say runs through Ui.Later, because a misspelled message opens a message box
                    // that the following steps answer.
                    Ui.Later(() => Say(channel, "A correct sentence"));
                    return true;
                },
                // A correct sentence goes without a question.
                Transcript(() => id, "客服小赵: A correct sentence"),
                () => { Ui.Later(() => Say(channel, "Helo wrld")); return true; },
                () => Ui.MessageBoxText() == channel.SpellErrorMessage,
                () => { Ui.AnswerMessageBox(DialogResult.No); return true; },
                AnswerSpelling("Helo", "Hello", "替换"),
                AnswerSpelling("wrld", "wrld", "删除"),
                () => Editor(channel).Text.Trim() == "Hello",
                Until(() => "/visitor/read?id=" + id, a => !a.Contains("Helo")),
            }).ToArray());
        }

        [Fact]
        public void Rules_MessageText_TypedShortcuts_AndWhatIsNotSent()
        {
            string id = null;
            ChannelMsg channel = null;
            // The shortcut text comes from the program's resource strings, so the test types
            // whatever the program would recognise.
            string shortcut = AppResources.ResourceStrings.Get(65984);
            Ui.RunLoggedIn("agent", "agent123", Accepted(NewName(), v => id = v).Concat(new Func<bool>[]
            {
                // What the visitor says is shown as text, with [[b]] and [[i]] made bold and italic.
                Visitor(() => id, "say", "&text=" + Uri.EscapeDataString("two [[b]]bold[[b]] [[i]]it[[i]] <tag>")),
                () => (channel = Tab(id)) != null && Log(channel).Contains("two bold it <tag>"),
                () =>
                {
                    mshtml.IHTMLElement body = ((mshtml.DispHTMLDocument)Ui.Field<HtmlControl>(channel, "Chat").Document).body;
                    // The markers become b and i elements, and the angle brackets are escaped as
                    // text rather than read as a tag.
                    Assert.Contains("two <b>bold</b> <i>it</i> &lt;tag&gt;", body.innerHTML);
                    Assert.Contains("<img src=\"img/unload.bmp\">", body.innerHTML);
                    // The image is present in the HTML but not in the log's plain text.
                    Assert.DoesNotContain("unload", Log(channel));
                    return true;
                },
                () =>
                {
                    // A typed shortcut becomes a link when its key comes up; other text stays as typed.
                    TextBox editor = Editor(channel);
                    editor.SelectedText = "plain";
                    // Key up for N after plain text leaves the editor content unchanged.
                    Key(editor, Keys.N);
                    Assert.Equal("plain", Box(channel).HTMLContent);
                    editor.SelectedText = " " + shortcut;
                    // Key up after the shortcut turns it into a link whose href is the shortcut.
                    Key(editor, Keys.D4);
                    Assert.Contains("href=\"" + shortcut + "\"", Box(channel).HTMLContent);
                    // The link's text is put in once.
                    Assert.EndsWith("</a>", Box(channel).HTMLContent);
                    // The editor is emptied so the typed words and the link are not sent.
                    Box(channel).HTMLContent = "";
                    // Blank text without a picture is not sent; a picture alone is; names are filled in.
                    Assert.False(channel.SendMessage(" \r\n ", "<br>"));
                    // An image with no text returns true.
                    Assert.True(channel.SendMessage("", "<img src='x.png'>"));
                    // The placeholder is replaced by the agent's own name, which the last step
                    // checks.
                    Assert.True(channel.SendMessage("from <<Yourdianad>>", "from <<Yourdianad>>"));
                    return true;
                },
                Until(() => "/visitor/read?id=" + id, a => a.Contains("客服小王: from 客服小王")
                    && a.Split('\n').Count(l => l.Contains(" 客服小王: ")) == 2),
            }).ToArray());
        }
    }
}
