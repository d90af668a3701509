using System;
using System.Linq;
using System.Windows.Forms;
using LiveSupport;
using LiveSupport.Controls;
using LiveSupport.Forms;
using Xunit;

namespace LiveSupport.Tests
{
    /// <summary>
    /// The feedbacks window, the visitor details window and the e-mail window, run through the
    /// program against the stand-in server.
    /// </summary>
    public class FeedbackAndDetailsTests
    {
        /// <summary>
        /// Appends six hex characters of a fresh Guid, e.g. "fb" gives "fb3fa2c1". Rows are found
        /// by their text, so a name from an earlier run must not match.
        /// </summary>
        private static string Unique(string name)
        {
            return name + Guid.NewGuid().ToString("N").Substring(0, 6);
        }

        private static string Res(string key)
        {
            // GetString looks the key up for the current UI culture, so the expected messages are
            // the ones the program itself would show.
            return new System.Resources.ResourceManager("LiveSupport.Properties.Resources", typeof(MyApp).Assembly).GetString(key);
        }

        /// <summary>
        /// The values go into the query unencoded. The names are letters and hex digits, and a '+'
        /// in the content reads as a space: "please+call" is shown as "please call".
        /// </summary>
        private static string Feedback(string name, string title, string content)
        {
            return StandIn.Get("/visitor/feedback?name=" + name + "&email=" + name + "@example.com&title=" + title + "&content=" + content);
        }

        /// <summary>
        /// Column 3 is the Title column (Time, Name, Email, Title, Reply). Returns null while no
        /// row has that title.
        /// </summary>
        private static ListViewItem Row(FeedbacksForm form, string title)
        {
            return Ui.Field<ListView>(form, "lvComments").Items.Cast<ListViewItem>().FirstOrDefault(i => i.SubItems[3].Text == title);
        }

        /// <summary>
        /// The unread count the status bar shows after its "Reads" text.
        /// </summary>
        private static int Unread()
        {
            string text = Ui.Field<ToolStripItem>(Ui.Child<MyMainStatus>(MyApp.MainForm), "read").Text;
            // Takes the number after the last space, e.g. a text ending in " 3" gives 3. int.Parse
            // throws if that part is not a number.
            return int.Parse(text.Substring(text.LastIndexOf(' ') + 1));
        }

        /// <summary>
        /// Returns false while the row is not listed, so a step can use it both to wait for the row
        /// and to select it.
        /// </summary>
        private static bool Select(ListViewItem row)
        {
            if (row == null) return false;
            row.Selected = true;
            return true;
        }

        [Fact]
        public void Feedbacks_ListUnderTheirHeaders_NewOnesArrive_RefreshKeepsOneRowEach_ReplyReadAllAndDelete()
        {
            // The second title is for a feedback that arrives while the window is already open.
            string name = Unique("fb"), title = Unique("t"), later = Unique("n");
            Feedback(name, title, "please+call");
            FeedbacksForm form = null;
            int unread = 0;
            Ui.RunLoggedIn("admin", "admin123",
                () => { Ui.Click(Ui.Child<MyMainStatus>(MyApp.MainForm), "read"); return true; },
                () => (form = Ui.Find<FeedbacksForm>()) != null && Row(form, title) != null,
                () =>
                {
                    ListView list = Ui.Field<ListView>(form, "lvComments");
                    Assert.Equal(new[] { "Time", "Name", "Email", "Title", "Reply" }, list.Columns.Cast<ColumnHeader>().Select(c => c.Text));
                    ListViewItem row = Row(form, title);
                    Assert.Equal(name, row.SubItems[1].Text);
                    Assert.Equal(name + "@example.com", row.SubItems[2].Text);
                    // The Time column is parsed in the current culture. A feedback sent just now
                    // must show a time within two minutes of now.
                    Assert.True(DateTime.Now - DateTime.Parse(row.Text) < TimeSpan.FromMinutes(2));
                    // The count is taken before the second feedback is sent, so the next step can
                    // expect exactly one more unread.
                    unread = Unread();
                    Feedback(name, later, "new+one");
                    return true;
                },
                () => Row(form, later) != null && Unread() == unread + 1,
                () => { Ui.Click(form, "btnRefresh"); Ui.Click(form, "btnRefresh"); return true; },
                () =>
                {
                    // Gives late answers from both refreshes time to arrive and be handled before
                    // the rows are counted.
                    System.Threading.Thread.Sleep(1500);
                    Application.DoEvents();
                    Assert.Single(Ui.Field<ListView>(form, "lvComments").Items.Cast<ListViewItem>(), i => i.SubItems[3].Text == title);
                    Assert.Single(MyApp.AppClient.Feedbacks, f => f.Title == title);
                    Assert.Equal(unread + 1, Unread());
                    return Select(Row(form, title));
                },
                () =>
                {
                    Assert.Equal("please call", Ui.Field<TextBox>(form, "txtContent").Text);
                    Ui.Field<TextBox>(form, "txtComment").Text = "we will call";
                    Ui.Click(form, "btReply");
                    return true;
                },
                () => Row(form, title).SubItems[4].Text == "管理员: we will call",
                // Read All, with no row selected: the unread one is marked read, the reply stays.
                () => { Row(form, title).Selected = false; Ui.Click(form, "btnReadAll"); return true; },
                () => Ui.MessageBoxText() == form.AreYouSureReadAll,
                () => { Ui.AnswerMessageBox(DialogResult.OK); return true; },
                () => Unread() == 0 && Row(form, later).SubItems[4].Text == "管理员: ",
                () =>
                {
                    // Waits so that an update arriving late cannot pass unseen. The earlier reply
                    // must still be there after Read All.
                    System.Threading.Thread.Sleep(1500);
                    Application.DoEvents();
                    Assert.Equal("管理员: we will call", Row(form, title).SubItems[4].Text);
                    return true;
                },
                () => Select(Row(form, later)),
                () => { Ui.Click(form, "btnDel"); return true; },
                () => Ui.MessageBoxText() == form.AreYouSureDelete,
                () => { Ui.AnswerMessageBox(DialogResult.OK); return true; },
                () => Row(form, later) == null && !MyApp.AppClient.Feedbacks.Any(f => f.Title == later),
                () => { form.Close(); return true; });
        }

        [Fact]
        public void Feedbacks_AnAgentWhoIsNotAdmin_GetsTheMessage_AndNothingIsDeleted()
        {
            string title = Unique("t");
            Feedback(Unique("fb"), title, "x");
            FeedbacksForm form = null;
            // The same five steps serve each button. The last step holds until the message box has
            // closed, so the next button starts clean.
            Func<bool>[] refused(string button) => new Func<bool>[]
            {
                () => Select(Row(form, title)),
                () => { Ui.Click(form, button); return true; },
                () => Ui.MessageBoxText() == form.OnlyAdminCanDelete,
                () => { Ui.AnswerMessageBox(DialogResult.OK); return true; },
                () => Ui.MessageBoxText() == null,
            };
            Ui.RunLoggedIn("agent", "agent123", new Func<bool>[]
            {
                () => { Ui.Click(Ui.Child<MyMainMenu>(MyApp.MainForm), "feedbackToolStripMenuItem"); return true; },
                () => (form = Ui.Find<FeedbacksForm>()) != null && Row(form, title) != null,
            }.Concat(refused("btnDel")).Concat(refused("btnDelAll")).Concat(new Func<bool>[]
            {
                () =>
                {
                    // A delete sent to the server despite the message would show within this
                    // second. The row and the collection entry must both remain.
                    System.Threading.Thread.Sleep(1000);
                    Application.DoEvents();
                    Assert.NotNull(Row(form, title));
                    Assert.Contains(MyApp.AppClient.Feedbacks, f => f.Title == title);
                    form.Close();
                    return true;
                },
            }).ToArray());
        }

        [Fact]
        public void SendMail_FromAFeedback_TakesTheAgentsAddress_ChecksTheSubject_AndSendsToTheOutbox()
        {
            string name = Unique("fb"), title = Unique("t"), subject = Unique("s");
            Feedback(name, title, "x");
            FeedbacksForm form = null;
            SendMailForm mail = null;
            Ui.RunLoggedIn("agent", "agent123",
                () => { Ui.Click(Ui.Child<MyMainStatus>(MyApp.MainForm), "read"); return true; },
                () => (form = Ui.Find<FeedbacksForm>()) != null && Select(Row(form, title)),
                () => { Ui.Click(form, "btnMail"); return true; },
                () => (mail = Ui.Find<SendMailForm>()) != null && mail.Visible,
                () =>
                {
                    // The recipient comes from the selected feedback and the sender from the
                    // agent's account.
                    Assert.Equal(name + "@example.com", mail.SendTo);
                    Assert.Equal("agent@example.com", Ui.Field<TextBox>(mail, "tbFromAddress").Text);
                    mail.Content = "Dear visitor";
                    Ui.Click(mail, "cmdSend");
                    return true;
                },
                () => Ui.MessageBoxText() == Res("strSubjectNotSpecified"),
                () => { Ui.AnswerMessageBox(DialogResult.OK); return true; },
                () =>
                {
                    // Returns false while the message box is still open.
                    if (Ui.MessageBoxText() != null) return false;
                    mail.Subject = subject;
                    Ui.Click(mail, "cmdSend");
                    return true;
                },
                () => Ui.Find<SendMailForm>() == null && StandIn.Get("/outbox").Contains("Subject: " + subject),
                () =>
                {
                    string outbox = StandIn.Get("/outbox");
                    // Searches back from this mail's subject to the "Agent: " that begins it, so
                    // mails sent earlier to the outbox are skipped.
                    string sent = outbox.Substring(outbox.LastIndexOf("Agent: ", outbox.IndexOf("Subject: " + subject)));
                    // Headers come one per line, then an empty line, then the body.
                    Assert.StartsWith("Agent: agent\nFrom: agent@example.com\nTo: " + name + "@example.com\nSubject: " + subject + "\n\nDear visitor", sent);
                    form.Close();
                    return true;
                });
        }

        [Fact]
        public void SendMail_EmptyRecipientOrBody_EachGiveTheirMessage_AndNothingIsSent()
        {
            SendMailForm mail = null;
            string subject = Unique("s");
            // A recipient of a single space and a body of two spaces each count as empty.
            Func<bool>[] refused(string to, string body, string message) => new Func<bool>[]
            {
                () =>
                {
                    mail.SendTo = to;
                    mail.Subject = subject;
                    mail.Content = body;
                    Ui.Click(mail, "cmdSend");
                    return true;
                },
                () => Ui.MessageBoxText() == message,
                () => { Ui.AnswerMessageBox(DialogResult.OK); return true; },
                () => Ui.MessageBoxText() == null && mail.Visible,
            };
            Ui.RunLoggedIn("agent", "agent123", new Func<bool>[]
            {
                () => { Ui.Later(() => { using (SendMailForm f = new SendMailForm()) f.ShowDialog(MyApp.MainForm); }); return true; },
                () => (mail = Ui.Find<SendMailForm>()) != null && mail.Visible,
            }.Concat(refused(" ", "body", Res("strToAddressNotSpecified")))
             .Concat(refused("a@example.com", "  ", Res("strMailBodyIsEmpty")))
             .Concat(new Func<bool>[]
            {
                () => { Ui.Click(mail, "cmdCancel"); return true; },
                () => Ui.Find<SendMailForm>() == null && !StandIn.Get("/outbox").Contains(subject),
            }).ToArray());
        }

        [Fact]
        public void VisitorDetails_ShowFieldsBesideTheirLabels_PastSessions_TheirMessages_NotesAndMail()
        {
            string name = Unique("vd"), email = name + "@example.com";
            // The first visit asks a question, says a message and leaves, so one past session
            // holds "hello from" and the name.
            string id = StandIn.Get("/visitor/join?department=1&question=where&name=" + name + "&email=" + email);
            StandIn.Get("/visitor/say?id=" + id + "&text=hello+from+" + name);
            StandIn.Get("/visitor/leave?id=" + id);
            CustomerDetailsForm form = null;
            CustomerInfo info = null;
            Ui.RunLoggedIn("agent", "agent123",
                () =>
                {
                    // Joining again with the same name and e-mail gives back the same id. This
                    // makes a second session for the same visitor, so two sessions are expected.
                    Assert.Equal(id, StandIn.Get("/visitor/join?department=1&name=" + name + "&email=" + email));
                    return true;
                },
                () =>
                {
                    ChatCustomer customer = MyApp.AppClient.FindCustomer(id);
                    if (customer == null) return false;
                    form = new CustomerDetailsForm(customer);
                    form.Show();
                    info = Ui.Child<CustomerInfo>(form);
                    return true;
                },
                () => Ui.Field<ListView>(form, "listViewSessions").Items.Count == 2
                    && Ui.Field<TextBox>(info, "countryTextBox").Text != "",
                () =>
                {
                    Assert.Equal(name, Ui.Field<TextBox>(info, "nameTextBox").Text);
                    foreach (string[] pair in new[] { new[] { "emailTextBox", "Email" }, new[] { "browserTextBox", "Browser" }, new[] { "platformTextBox", "Platform" }, new[] { "urlTextBox", "Url" } })
                    {
                        TextBox box = Ui.Field<TextBox>(info, pair[0]);
                        // The label nearest in height to the box is the one on its row.
                        Label beside = info.Controls.OfType<Label>().OrderBy(l => Math.Abs(l.Top - box.Top)).First();
                        Assert.Equal(pair[1], beside.Text);
                    }
                    Assert.Equal(email, Ui.Field<TextBox>(info, "emailTextBox").Text);
                    ListView sessions = Ui.Field<ListView>(form, "listViewSessions");
                    // Picks the session with the lowest SessionId. The message checked next was
                    // said in the first visit.
                    return Select(sessions.Items.Cast<ListViewItem>().OrderBy(i => ((SupportSession)i.Tag).SessionId).First());
                },
                () => Ui.Child<TextBox>(Ui.Field<HtmlControl>(form, "htmlControl1")).Text.Contains("hello from " + name),
                () => { Ui.Click(form, "toolbuttonNotice"); return true; },
                () => Ui.Find<CustomerDataForm>() is Form notes && notes.Visible && notes.Text.Contains(name),
                () => { Ui.Find<CustomerDataForm>().DialogResult = DialogResult.Cancel; return true; },
                () => Ui.Find<CustomerDataForm>() == null,
                () => { Ui.Click(form, "toolbuttonSendMail"); return true; },
                () => Ui.Find<SendMailForm>() is SendMailForm mail && mail.Visible && mail.SendTo == email,
                () => { Ui.Find<SendMailForm>().DialogResult = DialogResult.Cancel; return true; },
                () => { form.Close(); return Ui.Find<SendMailForm>() == null; });
        }

        [Fact]
        public void VisitorDetails_SendMail_WithNoAddressGivesTheMessage_WithSeveralOffersEach()
        {
            string name = Unique("vm"), first = name + "@example.com", second = name + "@work.example.com";
            // The first session gives the visitor one address. The second join, with the same id,
            // adds another.
            string id = StandIn.Get("/visitor/join?department=1&name=" + name + "&email=" + first);
            StandIn.Get("/visitor/leave?id=" + id);
            string none = Unique("vn");
            CustomerDetailsForm form = null;
            ToolStripDropDownButton button = null;
            Ui.RunLoggedIn("agent", "agent123",
                () =>
                {
                    StandIn.Get("/visitor/join?department=1&name=" + name + "&email=" + second + "&id=" + id);
                    // This visitor gives no e-mail, so the mail button has no address to offer.
                    StandIn.Get("/visitor/join?department=1&name=" + none + "&id=" + none);
                    return true;
                },
                () =>
                {
                    if (MyApp.AppClient.FindCustomer(none) == null) return false;
                    form = new CustomerDetailsForm(MyApp.AppClient.FindCustomer(none));
                    form.Show();
                    return true;
                },
                () => { Ui.Click(form, "toolbuttonSendMail"); return true; },
                () => Ui.MessageBoxText() == form.NoMailAddressFound,
                () => { Ui.AnswerMessageBox(DialogResult.OK); return true; },
                () =>
                {
                    if (Ui.MessageBoxText() != null || MyApp.AppClient.FindCustomer(id) == null) return false;
                    form.Close();
                    form = new CustomerDetailsForm(MyApp.AppClient.FindCustomer(id));
                    form.Show();
                    button = Ui.Field<ToolStripDropDownButton>(form, "toolbuttonSendMail");
                    return true;
                },
                () => Ui.Field<ListView>(form, "listViewSessions").Items.Count == 2,
                () =>
                {
                    // As a mouse press does: the drop-down opens, then the click follows.
                    button.ShowDropDown();
                    button.PerformClick();
                    // With several addresses, the newest is listed first.
                    Assert.Equal(new[] { second, first }, button.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
                    // With several addresses, the click opens the menu instead of the mail window.
                    Assert.Null(Ui.Find<SendMailForm>());
                    // Index 1 is the older address, which the mail window must then take as its
                    // recipient.
                    ToolStripItem pick = button.DropDownItems[1];
                    // The menu is closed before its item is clicked.
                    button.HideDropDown();
                    Ui.Later(() => pick.PerformClick());
                    return true;
                },
                () => Ui.Find<SendMailForm>() is SendMailForm mail && mail.Visible && mail.SendTo == first,
                () => { Ui.Find<SendMailForm>().DialogResult = DialogResult.Cancel; return true; },
                () => { form.Close(); return Ui.Find<SendMailForm>() == null; });
        }
    }
}
