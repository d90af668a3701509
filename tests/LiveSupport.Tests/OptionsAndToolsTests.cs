/*
 * Drives the running chat client through its options, canned snippets, URLs and images, on-screen
 * keyboard, admin tools, close dialog, debug window and sounds, and checks the visible forms as
 * well as what lands in server-side properties, local XML files or static fields. Every test is a
 * chain of Func<bool> steps handed to Ui.RunLoggedIn or Ui.Drive; a step returns true once its
 * part is done or its awaited state is seen, and false while that window or value is not there
 * yet. Helpers such as Visible, AnswerBox and OpenEditor build these steps and pass what they find
 * to later steps through captured locals, so step order matters: a step that uses form or box
 * relies on an earlier step having set it. Raw X11 calls send the window manager's close request
 * and Shift key events. Tests that add snippets, URLs, images or visitors remove them again in
 * finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LiveSupport;
using LiveSupport.Controls;
using LiveSupport.Management;
using Xunit;

namespace LiveSupport.Tests
{
    /// <summary>
    /// Options, canned snippets/URLs/images, the on-screen keyboard, admin tools, the close
    /// dialog and the toast, the debug window and sounds, run through the program.
    /// </summary>
    public class OptionsAndToolsTests
    {
        /// <summary>
        /// Read afresh on every use from whatever MyApp.MainForm is at that moment, so no menu
        /// reference outlives a logoff and new login.
        /// </summary>
        private static MyMainMenu Menu
        {
            get { return Ui.Child<MyMainMenu>(MyApp.MainForm); }
        }

        /// <summary>
        /// The editor of the agents' chat tab, opened from the main menu.
        /// </summary>
        private static Func<bool>[] OpenEditor(Action<HtmlBox> found)
        {
            // Two steps: the first clicks the menu item once; the second returns false until the
            // agents tab exists and its HtmlBox is visible, then hands the box to the caller's
            // callback for later steps.
            return new Func<bool>[]
            {
                () => { Ui.Click(Menu, "historyToolStripMenuItem_TSMenuItem5"); return true; },
                () =>
                {
                    // Chats of customers this agent already has may open beside it.
                    TabPage page = MyApp.ChatTabGroup.TabPages["agentsPage"];
                    // Right after the click the tab may not exist yet; returning false reports
                    // that it is not there.
                    if (page == null) return false;
                    // A control on an unselected tab page is not Visible, so the tab is selected
                    // before the visibility check below.
                    MyApp.ChatTabGroup.SelectedTab = page;
                    HtmlBox box = Ui.Child<HtmlBox>(page);
                    if (box == null || !box.Visible) return false;
                    found(box);
                    return true;
                },
            };
        }

        /// <summary>
        /// Opens one of the editor's drop-down menus (as a click on it does) and returns its item.
        /// </summary>
        private static ToolStripItem EditorMenuItem(HtmlBox box, string menu, string text)
        {
            // Gets the drop-down button by its field name on the editor.
            ToolStripDropDownButton button = Ui.Field<ToolStripDropDownButton>(box, menu);
            // Showing and at once hiding the drop-down runs its opening work, as a click would, so
            // items added when the menu opens are in DropDownItems before the search.
            button.ShowDropDown();
            button.HideDropDown();
            foreach (ToolStripItem item in button.DropDownItems)
            {
                // Matches the item text exactly, mnemonic ampersand included, as in "&organize";
                // the first match wins.
                if (item.Text == text) return item;
            }
            // Callers call PerformClick on the result directly, so a missing item makes the step
            // fail with a NullReferenceException.
            return null;
        }

        /// <summary>
        /// If the click opens a dialog with ShowDialog, a direct PerformClick would not return
        /// until that dialog closed; deferring it through Ui.Later lets the step finish so later
        /// steps can find and drive the dialog.
        /// </summary>
        private static void Later(ToolStripItem item)
        {
            Ui.Later(() => item.PerformClick());
        }

        /// <summary>
        /// Raises a protected On* event method of a control, as a mouse action on it would.
        /// </summary>
        private static void Raise(Control control, string method)
        {
            // Looks the method up on Control itself as a non-public instance method and passes
            // EventArgs.Empty, so it only suits On* methods with a plain EventArgs parameter, such
            // as OnClick and OnDoubleClick below.
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Builds a step that waits for a message box: while Ui.MessageBoxText() gives null it
        /// returns false; otherwise it hands the text to seen before answering, so an assertion
        /// inside seen runs while the box is still shown.
        /// </summary>
        private static Func<bool> AnswerBox(Action<string> seen, DialogResult answer)
        {
            return () =>
            {
                string text = Ui.MessageBoxText();
                if (text == null) return false;
                seen(text);
                Ui.AnswerMessageBox(answer);
                return true;
            };
        }

        /// <summary>
        /// Builds a step that waits for a visible form of type T and passes it to found; a form
        /// that exists but is hidden counts as not found.
        /// </summary>
        private static Func<bool> Visible<T>(Action<T> found) where T : Form
        {
            return () =>
            {
                T form = Ui.Find<T>();
                if (form == null || !form.Visible) return false;
                found(form);
                return true;
            };
        }

        // ---- A. Options ----

        [Fact]
        public void A_Options_SavedThroughTheServer_ComeBackAtTheNextLogin()
        {
            // Set by each Visible step and reused by the steps after it; it is set again when the
            // dialog is reopened after the new login.
            OptionsForm form = null;
            Ui.RunLoggedIn("agent2", "agent123",
                () => { Ui.Click(Menu, "optionsToolStripMenuItem"); return true; },
                Visible<OptionsForm>(f => form = f),
                () =>
                {
                    // Not an admin: only the settings page, without the accept/invite page.
                    TabControl tabs = Ui.Field<TabControl>(form, "tabcontrol");
                    // A single page means the connection page with the accept and invite modes is
                    // absent for a non-admin; the admin test below checks that it is there.
                    Assert.Single(tabs.TabPages);
                    Assert.Same(Ui.Field<TabPage>(form, "tabPage_p_settings"), tabs.TabPages[0]);
                    // "/" is a path the site serves, unlike "/nosuchpage" in the rules test, so OK
                    // is accepted and the dialog closes.
                    Ui.Field<TextBox>(form, "txt_p_homeURL").Text = "/";
                    Ui.Field<CheckBox>(form, "cb_p_showMessageConnect").Checked = true;
                    // Non-ASCII text checks that the welcome HTML comes back through the server
                    // unchanged.
                    Ui.Field<HtmlBox>(form, "htmlBox").TextContent = "欢迎光临";
                    Ui.Click(form, "btnOk");
                    return true;
                },
                () => !form.Visible
                    && MyApp.AppClient.MyInfo.PublicProperties["p_homeURL"] == "/"
                    && MyApp.AppClient.MyInfo.PrivateProperties["p_showMessageConnect"] == "True",
                () => { MyApp.Logoff = true; MyApp.MainForm.CloseAndExit(); return true; },
                () => Ui.Login("agent2", "agent123", false),
                () => MyApp.MainForm.Visible && MyApp.AppClient.IsConnected() && MyApp.AppClient.MyInfo.UserId == "agent2",
                () => { Ui.Click(Ui.Child<MyMainStatus>(MyApp.MainForm), "myInfo"); return true; },
                Visible<OptionsForm>(f => form = f),
                () =>
                {
                    // Read from a form opened in the new session, so the values show what the
                    // server kept rather than what the first form held.
                    Assert.Equal("/", Ui.Field<TextBox>(form, "txt_p_homeURL").Text);
                    Assert.True(Ui.Field<CheckBox>(form, "cb_p_showMessageConnect").Checked);
                    // A box that was left alone stays unchecked, so saving did not switch on
                    // options next to the changed one.
                    Assert.False(Ui.Field<CheckBox>(form, "cb_p_showMessageStarted").Checked);
                    Assert.Contains("欢迎光临", Ui.Field<HtmlBox>(form, "htmlBox").TextContent);
                    // Setting DialogResult on the modal form closes it without pressing OK, so
                    // nothing is saved.
                    form.DialogResult = DialogResult.Cancel;
                    return true;
                });
        }

        [Fact]
        public void A_Options_AdminModes_WriteWhatTheQueueRulesRead()
        {
            OptionsForm form = null;
            // The four private properties the queue rules read: keys[0] and keys[1] come from the
            // accept mode's seconds and enabled box, keys[2] and keys[3] from the invite mode's
            // URL and broadcast box.
            string[] keys = { "AppClient.AcceptMode.ElapsedSeconds", "AppClient.AcceptMode.Enabled", "AppClient.InviteMode.UrlMatch", "AppClient.InviteMode.VisitorOnly" };
            Ui.RunLoggedIn("admin", "admin123",
                () => { Ui.Click(Ui.Child<MyVisitorQueue>(MyApp.MainForm), "cmdOptions"); return true; },
                Visible<OptionsForm>(f => form = f),
                () =>
                {
                    // Only an admin gets the connection page holding the mode controls.
                    Assert.Contains(Ui.Field<TabPage>(form, "tabPage_p_connection"), Ui.Field<TabControl>(form, "tabcontrol").TabPages.Cast<TabPage>());
                    ComboBox mode = Ui.Field<ComboBox>(form, "comAutoMode");
                    NumericUpDown seconds = Ui.Field<NumericUpDown>(form, "numElapsedSeconds");
                    // The combo holds the form's accept and invite items in that order, with
                    // accept selected when the form opens.
                    Assert.Equal(new object[] { form.AutoAcceptItem, form.AutoInviteItem }, mode.Items.Cast<object>());
                    Assert.Equal(0, mode.SelectedIndex);
                    // Edits made in accept mode; they should end up as keys[0] = "30" and keys[1]
                    // = "true".
                    seconds.Value = 30;
                    Ui.Field<CheckBox>(form, "cb_p_userPushEnabled").Checked = true;
                    // The other mode shows its own values; the first mode's edits are kept.
                    mode.SelectedIndex = 1;
                    // After the switch the same controls show the invite mode's values, 0 and
                    // unchecked, so the form reloads them on every mode change.
                    Assert.Equal(0, seconds.Value);
                    Assert.False(Ui.Field<CheckBox>(form, "cb_p_userPushEnabled").Checked);
                    // In invite mode these two controls feed keys[2] = "shop" and keys[3] =
                    // "true".
                    Ui.Field<TextBox>(form, "txt_p_userPushURL").Text = "shop";
                    Ui.Field<CheckBox>(form, "cb_p_broadcastVisitorsCount").Checked = true;
                    mode.SelectedIndex = 0;
                    // Back on accept, 30 and the check reappear, so the form stored them when the
                    // mode changed.
                    Assert.Equal(30, seconds.Value);
                    Assert.True(Ui.Field<CheckBox>(form, "cb_p_userPushEnabled").Checked);
                    Ui.Click(form, "btnOk");
                    return true;
                },
                () =>
                {
                    var p = MyApp.AppClient.MyInfo.PrivateProperties;
                    // Compared as exact strings; these booleans are saved as lower-case "true",
                    // unlike the "True" the options test expects.
                    return p[keys[0]] == "30" && p[keys[1]] == "true" && p[keys[2]] == "shop" && p[keys[3]] == "true";
                },
                () =>
                {
                    // The admin's rules are put back for the other tests of this run.
                    foreach (string key in keys) MyApp.AppClient.SetPrivateProperty(key, "");
                    // SetPrivateProperty only starts the change; the next step waits until MyInfo
                    // shows keys[0] blank.
                    return true;
                },
                () => MyApp.AppClient.MyInfo.PrivateProperties[keys[0]] == "");
        }

        // ---- B. Snippets ----

        [Fact]
        public void B_Snippets_ManagedFromTheMenu_AndPickedInTheEditor()
        {
            // A random six-character suffix keeps each name unique per run, so entries left from
            // an earlier run cannot match.
            string first = "s1-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            string second = "s2-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            SnippetsForm form = null;
            HtmlBox box = null;
            ListBox list = null;
            // Fills the name box and the text box inside the edit area, then saves; it is called
            // twice within one step, so saving must not open a dialog.
            Action<string, string> save = (name, text) =>
            {
                Ui.Field<TextBox>(form, "tbxName").Text = name;
                Ui.Child<TextBox>(Ui.Field<HtmlControl>(form, "EditArea")).Text = text;
                Ui.Field<Button>(form, "btnSave").PerformClick();
            };
            // Built as a list because OpenEditor's two steps are spliced into the middle.
            List<Func<bool>> steps = new List<Func<bool>>
            {
                () => { Ui.Click(Menu, "cannedMsgToolStripMenuItem"); return true; },
                Visible<SnippetsForm>(f => form = f),
                () =>
                {
                    // The preview button, which inserts the chosen snippet into the editor, is
                    // hidden when the form is opened from the main menu; it is used further down
                    // when the form is opened from the editor.
                    Assert.False(Ui.Field<Button>(form, "btnPreview").Visible);
                    list = Ui.Field<ListBox>(form, "lb_names");
                    save(first, "第一条");
                    save(second, "第二条");
                    // Selecting a name shows that snippet's text in the view area.
                    list.SelectedItem = second;
                    Assert.Contains("第二条", Ui.Field<HtmlControl>(form, "ViewArea").Document.body.innerText);
                    // With first at index k and second at k+1, moving second up swaps them, so
                    // second ends at k, one less than first, both in the stored names and in the
                    // list.
                    Ui.Field<Button>(form, "btnMoveUp").PerformClick();
                    List<string> names = new List<string>(SnippetsForm.GetSnippetNames());
                    Assert.Equal(names.IndexOf(first) - 1, names.IndexOf(second));
                    Assert.Equal(list.Items.IndexOf(first) - 1, list.Items.IndexOf(second));
                    list.SelectedItem = first;
                    // Delete asks first; the AnswerBox step checks the question against
                    // DeleteMessage and confirms with OK.
                    Ui.Click(form, "btnDelete");
                    return true;
                },
                AnswerBox(text => Assert.Equal(form.DeleteMessage, text), DialogResult.OK),
                () =>
                {
                    Assert.DoesNotContain(first, SnippetsForm.GetSnippetNames());
                    Assert.DoesNotContain(first, list.Items.Cast<object>());
                    // Reads Snippets.xml directly to show the remaining snippet reached the disk
                    // under a name attribute.
                    Assert.Contains("name=\"" + second + "\"", File.ReadAllText(MyApp.CombineBaseDir("Snippets.xml")));
                    form.DialogResult = DialogResult.Cancel;
                    return true;
                },
            };
            steps.AddRange(OpenEditor(b => box = b));
            steps.Add(() =>
            {
                // Clicking a snippet's menu item puts its text into the editor.
                EditorMenuItem(box, "mInsertSnippetButton", second).PerformClick();
                Assert.Equal("第二条", box.TextContent.Trim());
                // Cleared so the last step sees only the text the preview button adds.
                box.TextContent = "";
                // The organize item opens the snippets form from the editor, where the preview
                // button is there to insert a snippet.
                Later(EditorMenuItem(box, "mInsertSnippetButton", "&organize"));
                return true;
            });
            steps.Add(Visible<SnippetsForm>(f => form = f));
            steps.Add(() =>
            {
                Ui.Field<ListBox>(form, "lb_names").SelectedItem = second;
                Ui.Click(form, "btnPreview");
                return true;
            });
            // The form has closed and the editor again holds the second snippet's text, so the
            // preview button inserted it.
            steps.Add(() => !form.Visible && box.TextContent.Trim() == "第二条");
            try
            {
                Ui.RunLoggedIn("agent", "agent123", steps.ToArray());
            }
            finally
            {
                // Runs even when a step fails so the second snippet is not left in the file; the
                // first was deleted by the test itself.
                SnippetsForm.DeleteItem(second);
            }
        }

        // ---- C. URLs ----

        [Fact]
        public void C_Urls_ManagedFromTheMenu_AndInsertedAsLinksInTheEditor()
        {
            // A local address on StandIn's port with a random tail, so the entry is unique to this
            // run.
            string url = "http://127.0.0.1:" + StandIn.Port + "/help/" + Guid.NewGuid().ToString("N").Substring(0, 6);
            UrlsForm form = null;
            HtmlBox box = null;
            List<Func<bool>> steps = new List<Func<bool>>
            {
                () => { Ui.Click(Menu, "cannedurlToolStripMenuItem"); return true; },
                Visible<UrlsForm>(f => form = f),
                () =>
                {
                    Ui.Field<TextBox>(form, "txtUrl").Text = url;
                    Ui.Field<TextBox>(form, "txtText").Text = "帮助中心";
                    Ui.Field<Button>(form, "btnSave").PerformClick();
                    // The new URL must show in three places: the stored list, the list view under
                    // its display text, and Urls.xml on disk.
                    Assert.Contains(url, UrlsForm.GetUrls());
                    Assert.Contains(Ui.Field<ListView>(form, "lstUrls").Items.Cast<ListViewItem>(), i => i.Text == "帮助中心");
                    Assert.Contains(url, File.ReadAllText(MyApp.CombineBaseDir("Urls.xml")));
                    form.DialogResult = DialogResult.Cancel;
                    return true;
                },
            };
            steps.AddRange(OpenEditor(b => box = b));
            steps.Add(() =>
            {
                // The menu item is named by the display text; the inserted link has the URL as
                // href and that text as its body.
                EditorMenuItem(box, "mInsertUrlButton2", "帮助中心").PerformClick();
                Assert.Contains("href=\"" + url + "\"", box.HTMLContent);
                Assert.Equal("帮助中心", box.TextContent.Trim());
                box.TextContent = "";
                Later(EditorMenuItem(box, "mInsertUrlButton2", "&organize"));
                return true;
            });
            steps.Add(Visible<UrlsForm>(f => form = f));
            steps.Add(() =>
            {
                // Items show the text and keep the URL in Tag, so selecting by Tag picks this
                // run's entry even if an older one has the same text.
                Ui.Field<ListView>(form, "lstUrls").Items.Cast<ListViewItem>().First(i => (string)i.Tag == url).Selected = true;
                // OK with an item selected inserts that link into the editor, which the next step
                // checks once the form has closed.
                Ui.Click(form, "btnOK");
                return true;
            });
            steps.Add(() => !form.Visible && box.HTMLContent.Contains("href=\"" + url + "\""));
            try
            {
                Ui.RunLoggedIn("agent", "agent123", steps.ToArray());
            }
            finally
            {
                // Removes the URL from the stored list even when a step failed.
                UrlsForm.DeleteItem(url);
            }
        }

        // ---- D. Images ----

        [Fact]
        public void D_Images_ManagedFromTheMenu_AndInsertedInTheEditor()
        {
            // An address on StandIn's port with a random name, so no earlier entry can match it.
            string image = "http://127.0.0.1:" + StandIn.Port + "/emot/" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".png";
            ImagesForm form = null;
            HtmlBox box = null;
            ToolStripItem thumbnailed = null;
            List<Func<bool>> steps = new List<Func<bool>>
            {
                () => { Ui.Click(Menu, "cannedImgToolStripMenuItem"); return true; },
                Visible<ImagesForm>(f => form = f),
                () =>
                {
                    Ui.Field<TextBox>(form, "txtUrl").Text = image;
                    // "Preview" shows the typed address; the button beside the address adds it.
                    Ui.Field<Button>(form, "btnPreview").PerformClick();
                    // Preview only loads the address into the picture box; the next assert shows
                    // it did not add the image.
                    Assert.Equal(image, Ui.Field<PictureBox>(form, "picPreview").ImageLocation);
                    Assert.DoesNotContain(image, ImagesForm.GetImages());
                    Ui.Field<Button>(form, "btnAdd").PerformClick();
                    Assert.Contains(image, ImagesForm.GetImages());
                    Assert.Contains(Ui.Field<ListView>(form, "lstImages").Items.Cast<ListViewItem>(), i => i.Text == image);
                    // Adding keeps the form open, so it is closed by hand.
                    Assert.True(form.Visible);
                    form.DialogResult = DialogResult.Cancel;
                    return true;
                },
            };
            steps.AddRange(OpenEditor(b => box = b));
            // The picture's thumbnail reaches its menu item from the program's loop, not from the download's thread.
            steps.Add(() =>
            {
                thumbnailed = EditorMenuItem(box, "mInsertImageButton", image);
                // The sleep blocks the program's loop, so however soon the download ends, the
                // thumbnail cannot be set while this step is still running.
                System.Threading.Thread.Sleep(2000);
                Assert.Null(thumbnailed.Image);
                return true;
            });
            // Once the previous step has returned and the loop runs again, the thumbnail reaches
            // the item.
            steps.Add(() => thumbnailed.Image != null);
            steps.Add(() =>
            {
                // Clicking the picture's item inserts an img tag with the address as src.
                EditorMenuItem(box, "mInsertImageButton", image).PerformClick();
                Assert.Contains("<img src=\"" + image + "\"", box.HTMLContent);
                // Cleared so the last check sees only the tag added through the form's OK button.
                box.HTMLContent = "";
                Later(EditorMenuItem(box, "mInsertImageButton", "&organize"));
                return true;
            });
            steps.Add(Visible<ImagesForm>(f => form = f));
            steps.Add(() =>
            {
                // Here OK inserts the typed address, without any list selection.
                Ui.Field<TextBox>(form, "txtUrl").Text = image;
                Ui.Click(form, "btnOK");
                return true;
            });
            steps.Add(() => !form.Visible && box.HTMLContent.Contains("<img src=\"" + image + "\""));
            try
            {
                Ui.RunLoggedIn("agent", "agent123", steps.ToArray());
            }
            finally
            {
                // Removes the image from the stored list even when a step failed.
                ImagesForm.DeleteItem(image);
            }
        }

        // ---- E. On-screen keyboard ----

        [Fact]
        public void E_Keyboard_FromTheEditorsToolbar_InsertsTheTypedText()
        {
            HtmlBox box = null;
            KeyboardForm keyboard = null;
            // Starts with the editor-opening steps and adds the keyboard steps after them.
            List<Func<bool>> steps = new List<Func<bool>>(OpenEditor(b => box = b));
            // The editor is cleared first so its final text is exactly what the keyboard typed.
            steps.Add(() => { box.TextContent = ""; Ui.Click(box, "mKeyboardButton"); return true; });
            steps.Add(Visible<KeyboardForm>(f => keyboard = f));
            steps.Add(() =>
            {
                // Finds a key button by its caption; Cast<Button> expects the key panel to hold
                // only buttons.
                Func<string, Button> key = text => Ui.Field<Panel>(keyboard, "pnlKeys").Controls.Cast<Button>().First(b => b.Text == text);
                key("h").PerformClick();
                key("i").PerformClick();
                Ui.Field<CheckBox>(keyboard, "chkShift").Checked = true;
                // With shift on, the "<" key types "<", so the final text is "hi<".
                key("<").PerformClick();
                // Shift holds for one key only.
                Assert.False(Ui.Field<CheckBox>(keyboard, "chkShift").Checked);
                // OK closes the keyboard and puts the typed text into the editor, which the next
                // step checks.
                Ui.Click(keyboard, "btnOK");
                return true;
            });
            steps.Add(() => !keyboard.Visible && box.TextContent.Trim() == "hi<");
            Ui.RunLoggedIn("agent", "agent123", steps.ToArray());
        }

        // ---- F. Admin tools ----

        [Fact]
        public void F_Announcement_ReachesTheChatWindows_AndAboutOpens()
        {
            // A random tail keeps the announcement apart from those of other runs.
            string text = "系统维护通知 " + Guid.NewGuid().ToString("N").Substring(0, 6);
            HtmlBox box = null;
            SendAnnouncementForm form = null;
            List<Func<bool>> steps = new List<Func<bool>>
            {
                () =>
                {
                    // As admin, the properties item is visible and the server status item hidden.
                    Assert.True(Ui.Field<ToolStripItem>(Menu, "showProperties").Visible);
                    Assert.False(Ui.Field<ToolStripItem>(Menu, "serverStatusToolStripMenuItem").Visible);
                    return true;
                },
            };
            // The editor is opened first so the agents tab exists for the announcement to show in.
            steps.AddRange(OpenEditor(b => box = b));
            // The item named soundToolStripMenuItem is the one that opens the announcement form.
            steps.Add(() => { Ui.Click(Menu, "soundToolStripMenuItem"); return true; });
            steps.Add(Visible<SendAnnouncementForm>(f => form = f));
            steps.Add(() =>
            {
                Ui.Field<TextBox>(form, "txtText").Text = text;
                Ui.Click(form, "btnOK");
                return true;
            });
            steps.Add(() =>
            {
                // Looks for the announcement in the chat area of the agents tab once the form has
                // closed.
                ChannelMsg channel = Ui.Child<ChannelMsg>(MyApp.ChatTabGroup.TabPages["agentsPage"]);
                return !form.Visible && Ui.Field<HtmlControl>(channel, "Chat").Document.body.innerText.Contains(text);
            });
            // helpToolStripMenuItem opens the about form.
            steps.Add(() => { Ui.Click(Menu, "helpToolStripMenuItem"); return true; });
            steps.Add(Visible<AboutForm>(about =>
            {
                // The about form's title carries the product name.
                Assert.Contains(Program.ProductName, about.Text);
                about.DialogResult = DialogResult.OK;
            }));
            Ui.RunLoggedIn("admin", "admin123", steps.ToArray());
        }

        // ---- G. Closing, the tray and the toast ----

        [StructLayout(LayoutKind.Sequential)]
        private struct XClientMessageEvent
        {
            /// <summary>
            /// Sequential fields in the order of Xlib's XClientMessageEvent, with each C long held
            /// as IntPtr so it has a long's size.
            /// </summary>
            public int type;
            public IntPtr serial;
            public int send_event;
            public IntPtr display;
            public IntPtr window;
            public IntPtr message_type;
            public int format;
            /// <summary>
            /// Five data words; for a WM_PROTOCOLS message l0 holds the protocol atom.
            /// </summary>
            public IntPtr l0, l1, l2, l3, l4;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct XKeyEvent
        {
            /// <summary>
            /// Sequential fields in the order of Xlib's XKeyEvent; time is a C unsigned long, so it
            /// is held as IntPtr.
            /// </summary>
            public int type;
            public IntPtr serial;
            public int send_event;
            public IntPtr display;
            public IntPtr window;
            public IntPtr root;
            public IntPtr subwindow;
            public IntPtr time;
            public int x, y, x_root, y_root;
            /// <summary>
            /// The modifier mask as it was just before the event.
            /// </summary>
            public uint state;
            public uint keycode;
            public int same_screen;
            // XEvent is 24 longs; the rest is padding.
            public long pad0, pad1, pad2, pad3, pad4, pad5, pad6, pad7, pad8;
        }

        /// <summary>
        /// Xlib entry points; each helper below opens its own display connection and closes it when
        /// done.
        /// </summary>
        [DllImport("libX11")]
        private static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11")]
        private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport("libX11")]
        private static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, ref XClientMessageEvent e);
        [DllImport("libX11")]
        private static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, ref XKeyEvent e);
        [DllImport("libX11")]
        private static extern uint XKeysymToKeycode(IntPtr display, IntPtr keysym);
        [DllImport("libX11")]
        private static extern int XCloseDisplay(IntPtr display);

        /// <summary>
        /// What a window manager sends when the user closes a window (WM_DELETE_WINDOW).
        /// </summary>
        private static void CloseFromWindowManager(Form form)
        {
            // XOpenDisplay(null) connects to the display named by the DISPLAY environment
            // variable.
            IntPtr display = XOpenDisplay(null);
            XClientMessageEvent e = new XClientMessageEvent();
            // The ClientMessage event type.
            e.type = 33;
            e.display = display;
            // The message is addressed to the form's own window.
            e.window = form.Handle;
            e.message_type = XInternAtom(display, "WM_PROTOCOLS", false);
            // Format 32 marks the data as long-sized words.
            e.format = 32;
            e.l0 = XInternAtom(display, "WM_DELETE_WINDOW", false);
            // An event mask of zero with propagate false sends the event to the client that
            // created the window, which is how a window manager's close request arrives.
            XSendEvent(display, e.window, false, IntPtr.Zero, ref e);
            // Closing the connection flushes the queued request, so the event is sent before the
            // function returns.
            XCloseDisplay(display);
        }

        /// <summary>
        /// Presses or releases the Shift key in the focused control of a form.
        /// </summary>
        private static void ShiftKey(Form form, bool down)
        {
            // Follows ActiveControl links from the form down to the innermost focused control,
            // since key events go to that control's window.
            Control focused = form;
            while (focused is ContainerControl && ((ContainerControl)focused).ActiveControl != null)
            {
                focused = ((ContainerControl)focused).ActiveControl;
            }
            IntPtr display = XOpenDisplay(null);
            XKeyEvent e = new XKeyEvent();
            // KeyPress and KeyRelease event types.
            e.type = down ? 2 : 3;
            e.display = display;
            e.window = focused.Handle;
            // 0xffe1 is the left Shift keysym, turned into this display's keycode.
            e.keycode = XKeysymToKeycode(display, (IntPtr)0xffe1);
            // A release reports Shift as still held (ShiftMask, 1), as the state before the event
            // would show.
            e.state = down ? 0u : 1u;
            e.same_screen = 1;
            // Propagate true with the key press and release masks (3) lets the event reach a
            // window that selected key input.
            XSendEvent(display, e.window, true, (IntPtr)3, ref e);
            XCloseDisplay(display);
        }

        /// <summary>
        /// The toast of this session's tray manager.
        /// </summary>
        private static NotifyForm Toast()
        {
            // Can be null, so callers check it before use.
            return Ui.Field<NotifyForm>(MyApp.NotifyIconManager, "notifyForm");
        }

        [Fact]
        public void G_ClosingAsks_CancelKeeps_HideGoesToTheToast_AndExitEnds()
        {
            // Ui.Drive runs the program from its entry point, without RunLoggedIn, so StandIn is
            // started here first.
            StandIn.EnsureStarted();
            CloseDialog dialog = null;
            NotifyForm toast = null;
            // Kept so the finally block can put the balloon timeout back for later tests.
            int timeout = MyApp.Default_Balloon_Timeout;
            // Each close step sends the window manager's close request, which the main form
            // answers by showing CloseDialog.
            Func<bool> close = () => { CloseFromWindowManager(MyApp.MainForm); return true; };
            try
            {
                Ui.Drive(MyApp.Run,
                    () => Ui.Login("agent", "agent123", false),
                    () => MyApp.MainForm != null && MyApp.MainForm.Visible && MyApp.AppClient.IsConnected(),
                    // The welcome toast comes first.
                    () => Toast() != null && Toast().Visible,
                    () => { MyApp.Default_Balloon_Timeout = 3000; return true; },
                    close,
                    Visible<CloseDialog>(f => dialog = f),
                    () => { Ui.Click(dialog, "cancelButton"); return true; },
                    () => !dialog.Visible && MyApp.MainForm.Visible,
                    close,
                    Visible<CloseDialog>(f => dialog = f),
                    () => { Ui.Click(dialog, "hideButton"); return true; },
                    () =>
                    {
                        // After hide the main form is gone and the toast shows the form's
                        // run-in-background message.
                        toast = Toast();
                        return !MyApp.MainForm.Visible && toast != null && toast.Visible
                            && Ui.Field<Label>(toast, "lblMessage").Text == ((MainForm)MyApp.MainForm).RunBackgroundMessage;
                    },
                    // It fades in, and a click on it brings the main window back.
                    () => toast.Opacity >= 1,
                    () => { Ui.Later(() => Raise(Ui.Field<Label>(toast, "lblMessage"), "OnClick")); return true; },
                    () => MyApp.MainForm.Visible,
                    // It goes after its time.
                    () => !toast.Visible && toast.Left < 0,
                    close,
                    Visible<CloseDialog>(f => dialog = f),
                    () => { Ui.Click(dialog, "exitButton"); return true; });
            }
            finally
            {
                // Restored even when a step failed.
                MyApp.Default_Balloon_Timeout = timeout;
            }
            // Checked after Ui.Drive returns: exit disposed the main form and ended the
            // connection.
            Assert.True(MyApp.MainForm.IsDisposed);
            Assert.False(MyApp.AppClient.IsConnected());
        }

        // ---- H. Debug window ----

        [Fact]
        public void H_ShiftAtLogin_OpensTheDebugWindow_WhichListsEventsAndRunsCode_AndTheResourceGeneratorNamesByClass()
        {
            StandIn.EnsureStarted();
            DebugForm debug = null;
            ListView list = null;
            // Saved because the resource generator step changes the current directory; it is set
            // back in that step and again in finally.
            string cwd = Directory.GetCurrentDirectory();
            string generated = null;
            // For example /tmp/rgabc123/AppProject; the generator step makes a second AppProject
            // inside it, and cleanup deletes the random folder above project, so both levels go.
            string project = Path.Combine(Path.GetTempPath(), "rg" + Guid.NewGuid().ToString("N").Substring(0, 6), "AppProject");
            try
            {
                Ui.Drive(MyApp.Run,
                    () =>
                    {
                        LoginForm login = Ui.Find<LoginForm>();
                        if (login == null || !login.Visible) return false;
                        // Shift is pressed before logging in and stays down until the debug window
                        // shows.
                        ShiftKey(login, true);
                        return Ui.Login("agent", "agent123", false);
                    },
                    Visible<DebugForm>(f => debug = f),
                    () =>
                    {
                        // Released so Shift does not stay held for the rest of the session.
                        ShiftKey(debug, false);
                        list = Ui.Field<ListView>(debug, "lv");
                        // A reconnect shows up in the list.
                        Ui.Click(Menu, "disConnectToolStripMenuItem");
                        return true;
                    },
                    () => !MyApp.AppClient.IsConnected(),
                    () => { Ui.Click(Menu, "setOnlineToolStripMenuItem_TSMenuItem1"); return true; },
                    () => MyApp.AppClient.IsConnected() && list.Items.Count > 0,
                    () =>
                    {
                        // Each listed event keeps its detail text in Tag; the first one refers to
                        // the JsonChat.asmx service.
                        Assert.Contains("JsonChat.asmx", (string)list.Items[0].Tag);
                        list.Items[0].Selected = true;
                        // The double-click is deferred so the message box it opens can be answered
                        // by the next step, whose text must equal the item's Tag.
                        Ui.Later(() => Raise(list, "OnDoubleClick"));
                        return true;
                    },
                    AnswerBox(text => Assert.Equal((string)list.Items[0].Tag, text), DialogResult.OK),
                    () =>
                    {
                        // The typed code is compiled and run inside the program; it calls
                        // MyApp.Alert with 6 * 7, so the box reads "ran 42".
                        Ui.Field<TextBox>(debug, "tTextBox").Text = "LiveSupport.MyApp.Alert(\"ran \" + (6 * 7), \"Debug\");";
                        Ui.Click(debug, "btnGo");
                        return true;
                    },
                    AnswerBox(text => Assert.Equal("ran 42", text), DialogResult.OK),
                    // Code that does not compile is refused with its own line.
                    () =>
                    {
                        // The second line does not compile; the message names the failing line's
                        // source text rather than its number.
                        Ui.Field<TextBox>(debug, "tTextBox").Text = "int a = 1;\nint b = a +;\n";
                        Ui.Click(debug, "btnGo");
                        return true;
                    },
                    AnswerBox(text => Assert.StartsWith("Error at line int b = a +; description:", text), DialogResult.OK),
                    // The resource generator, run in a project folder, names each text after its class.
                    () =>
                    {
                        // The designer file goes into an AppProject folder inside the current
                        // directory, which the generator reads.
                        Directory.CreateDirectory(Path.Combine(project, "AppProject"));
                        File.WriteAllText(Path.Combine(project, "AppProject", "SampleForm.Designer.cs"),
                            "partial class SampleForm\n{\n    private void InitializeComponent()\n    {\n        this.okButton.Text = \"OK\";\n    }\n}\n");
                        // Switched just before the click so the generator reads the temporary
                        // project.
                        Directory.SetCurrentDirectory(project);
                        Ui.Click(Menu, "resourceGeneratorToolStripMenuItem");
                        return true;
                    },
                    Visible<LiveSupport.Forms.ResourceGenerator>(f =>
                    {
                        // Put back as soon as the generator shows, before the remaining steps run.
                        Directory.SetCurrentDirectory(cwd);
                        generated = Ui.Field<TextBox>(f, "textBox1").Text;
                        f.DialogResult = DialogResult.OK;
                    }),
                    () => Ui.Find<LiveSupport.Forms.ResourceGenerator>() == null,
                    () =>
                    {
                        // The resource name joins class and control: SampleForm and okButton give
                        // SampleForm.okButton, with OK as its value.
                        Assert.Contains("<resource name=\"SampleForm.okButton\">OK</resource>", generated);
                        debug.Close();
                        // The debug window is closed first, then the program exits so Ui.Drive can
                        // return.
                        MyApp.MainForm.CloseAndExit();
                        return true;
                    });
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
                // Deletes the random parent of project, removing both AppProject levels.
                if (Directory.Exists(project)) Directory.Delete(Path.GetDirectoryName(project), true);
            }
        }

        // ---- I. Sounds ----

        private static string PlayedSound()
        {
            // Reads MCI's static player field by reflection; once a sound has played it holds the
            // player, whose SoundLocation names the file.
            FieldInfo field = typeof(MyUtility.MCI).GetField("player", BindingFlags.Static | BindingFlags.NonPublic);
            System.Media.SoundPlayer player = (System.Media.SoundPlayer)field.GetValue(null);
            // Null when no player has been made since the field was last cleared.
            return player == null ? null : player.SoundLocation;
        }

        [Fact]
        public void I_ANewMessageInAHiddenChat_PlaysItsSound()
        {
            // The program ships the sound and plays it from the folder it runs in.
            string sound = Path.Combine(Directory.GetCurrentDirectory(), "Data/message.wav");
            // The sound must exist in the Data folder of the working directory before anything
            // else is checked.
            Assert.True(File.Exists(sound));
            // StandIn's answer is the new visitor's id, used in every later request and as the key
            // of the chat tab.
            string visitor = StandIn.Get("/visitor/join?name=" + Guid.NewGuid().ToString("N").Substring(0, 8) + "&department=2");
            try
            {
                Ui.RunLoggedIn("agent", "agent123",
                    () => StandIn.Get("/visitor/ask?id=" + visitor) != null,
                    // The agent accepts the waiting visitor and the chat opens in a tab.
                    () => { if (MyApp.AppClient.FindCustomer(visitor)?.Status != "Waiting") return false; Ui.Later(() => MyApp.DoAcceptCustomer(visitor)); return true; },
                    () => MyApp.ChatTabGroup.TabPages.ContainsKey(visitor),
                    // An agent who has not muted the sounds hears them.
                    () => { MyApp.AppClient.SetPrivateProperty("MuteAudio", "false"); return true; },
                    () => MyApp.AppClient.MyInfo.PrivateProperties["MuteAudio"] == "false",
                    () => { MyApp.MainForm.HideToNotifyIcon(); return StandIn.Get("/visitor/say?id=" + visitor + "&text=hello") != null; },
                    // The program's first sound plays: the player is looked at only once the message is shown.
                    () => Ui.Field<HtmlControl>(Ui.Child<ChannelMsg>(MyApp.ChatTabGroup.TabPages[visitor]), "Chat").Document.body.innerText.Contains("hello"),
                    () => { Assert.Equal(Path.GetFullPath(sound), PlayedSound()); return true; },
                    // A muted agent hears nothing.
                    () => { MyApp.AppClient.SetPrivateProperty("MuteAudio", "true"); return true; },
                    () => MyApp.AppClient.MyInfo.PrivateProperties["MuteAudio"] == "true",
                    () =>
                    {
                        // Clearing the field first means any player found afterwards comes from a
                        // new sound, so null shows that none played while muted.
                        typeof(MyUtility.MCI).GetField("player", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
                        return StandIn.Get("/visitor/say?id=" + visitor + "&text=again") != null;
                    },
                    () => Ui.Field<HtmlControl>(Ui.Child<ChannelMsg>(MyApp.ChatTabGroup.TabPages[visitor]), "Chat").Document.body.innerText.Contains("again"),
                    () => { Assert.Null(PlayedSound()); MyApp.AppClient.SetPrivateProperty("MuteAudio", ""); return true; },
                    () => MyApp.AppClient.MyInfo.PrivateProperties["MuteAudio"] == "",
                    () => { MyApp.MainForm.Show(); return true; });
            }
            finally
            {
                // Takes the visitor away even when a step failed.
                StandIn.Get("/visitor/leave?id=" + visitor);
            }
        }

        [Fact]
        public void I_AVisitorLeftWaitingLong_PlaysTheWaitSound()
        {
            // The program ships the sound and plays it from the folder it runs in.
            string sound = Path.Combine(Directory.GetCurrentDirectory(), "Data/sound1.wav");
            // The wait sound must exist in the working directory's Data folder.
            Assert.True(File.Exists(sound));
            string visitor = StandIn.Get("/visitor/join?name=" + Guid.NewGuid().ToString("N").Substring(0, 8));
            DateTime begin = DateTime.Now;
            // Trims now to a whole second and goes back two minutes: 10:15:07.483 becomes
            // 10:15:07.000, then 10:13:07.
            begin = begin.AddTicks(-(begin.Ticks % TimeSpan.TicksPerSecond)).AddMinutes(-2);
            try
            {
                Ui.RunLoggedIn("agent2", "agent123",
                    // Nobody accepts the visitor, so it stays in the queue.
                    () => StandIn.Get("/visitor/ask?id=" + visitor) != null,
                    () =>
                    {
                        // The queue's list items carry the ChatCustomer in Tag, so the customer
                        // shown in the list is the one whose BeginTime is changed.
                        ListView queue = Ui.Field<ListView>(Ui.Child<MyVisitorQueue>(MyApp.MainForm), "lstVisitors");
                        foreach (ListViewItem item in queue.Items)
                        {
                            ChatCustomer c = (ChatCustomer)item.Tag;
                            if (c.UserId == visitor)
                            {
                                // Two minutes of waiting (from a whole second), without waiting them out.
                                c.BeginTime = begin;
                                return true;
                            }
                        }
                        return false;
                    },
                    () =>
                    {
                        // Each tick's balloon tells how long the visitor has waited, so which second the tick
                        // came on; a tick on a multiple of five seconds asks for the program's first sound,
                        // and the player is looked at only then.
                        MyVisitorQueue queue = Ui.Child<MyVisitorQueue>(MyApp.MainForm);
                        string text = MyApp.NotifyIcon.BalloonTipText ?? "";
                        // Tries each whole count from 60 to 659 seconds against the balloon's
                        // wording; FirstOrDefault gives 0 when none matches, which the next line
                        // treats as not yet.
                        int waited = Enumerable.Range(60, 600).FirstOrDefault(n => text.EndsWith(string.Format(queue.CustomerWaitedSeconds, n)));
                        // With begin at 10:13:07 and waited at 128, the tick came on 10:15:15,
                        // second 15, a multiple of five, so the sound must have played; at 127 it
                        // came on 10:15:14 and the step returns false.
                        if (waited == 0 || begin.AddSeconds(waited).Second % 5 != 0) return false;
                        Assert.Equal(Path.GetFullPath(sound), PlayedSound());
                        return true;
                    });
            }
            finally
            {
                // Takes the visitor off the queue even when a step failed.
                StandIn.Get("/visitor/leave?id=" + visitor);
            }
        }

        // ---- Rules and error paths ----

        [Fact]
        public void Rules_BadInputIsRefusedWithItsMessage_AndTheDialogStays()
        {
            OptionsForm options = null;
            ImagesForm images = null;
            SnippetsForm snippets = null;
            // Every message box text is added in order: index 0 is the options error, 1 to 3 the
            // image errors and 4 the snippet error.
            List<string> seen = new List<string>();
            Ui.RunLoggedIn("agent", "agent123",
                // A home URL that the site does not serve is refused, with the full address.
                () => { Ui.Click(Menu, "optionsToolStripMenuItem"); return true; },
                Visible<OptionsForm>(f => options = f),
                () => { Ui.Field<TextBox>(options, "txt_p_homeURL").Text = "/nosuchpage"; Ui.Click(options, "btnOk"); return true; },
                AnswerBox(seen.Add, DialogResult.OK),
                () =>
                {
                    Assert.Equal(string.Format(options.InvalidUrl, MyApp.BaseUrl.Substring(0, MyApp.BaseUrl.IndexOf("/", 8)) + "/nosuchpage"), seen[0]);
                    Assert.True(options.Visible);
                    // The refused address was not saved to the public properties.
                    Assert.NotEqual("/nosuchpage", MyApp.AppClient.MyInfo.PublicProperties["p_homeURL"]);
                    options.DialogResult = DialogResult.Cancel;
                    return true;
                },
                // Image addresses: empty, not http://, too short.
                () => { Ui.Click(Menu, "cannedImgToolStripMenuItem"); return true; },
                Visible<ImagesForm>(f => images = f),
                () => { Ui.Field<TextBox>(images, "txtUrl").Text = ""; Ui.Click(images, "btnAdd"); return true; },
                AnswerBox(seen.Add, DialogResult.OK),
                () => { Ui.Field<TextBox>(images, "txtUrl").Text = "ftp://a/b/c.png"; Ui.Click(images, "btnAdd"); return true; },
                AnswerBox(seen.Add, DialogResult.OK),
                () => { Ui.Field<TextBox>(images, "txtUrl").Text = "http://a.png"; Ui.Click(images, "btnOK"); return true; },
                AnswerBox(seen.Add, DialogResult.OK),
                () =>
                {
                    // The three refusals come in the order they were made: no address, wrong
                    // scheme, invalid address.
                    Assert.Equal(new[] { images.SpecifyUrlMessage, images.UrlFormatMessage, images.InvalidUrlMessage }, seen.GetRange(1, 3));
                    Assert.True(images.Visible);
                    Assert.DoesNotContain("ftp://a/b/c.png", ImagesForm.GetImages());
                    images.DialogResult = DialogResult.Cancel;
                    return true;
                },
                // A snippet needs a name.
                () => { Ui.Click(Menu, "cannedMsgToolStripMenuItem"); return true; },
                Visible<SnippetsForm>(f => snippets = f),
                () => { Ui.Field<TextBox>(snippets, "tbxName").Text = " "; Ui.Click(snippets, "btnSave"); return true; },
                AnswerBox(seen.Add, DialogResult.OK),
                () =>
                {
                    Assert.Equal(snippets.RequireName, seen[4]);
                    // Nothing was stored under an empty name.
                    Assert.DoesNotContain("", SnippetsForm.GetSnippetNames());
                    snippets.DialogResult = DialogResult.Cancel;
                    return true;
                });
            // AnswerBox adds whatever text the box had, so this shows that every message box
            // carried a message.
            Assert.DoesNotContain(seen, string.IsNullOrEmpty);
        }
    }
}
