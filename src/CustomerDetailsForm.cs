/*
 * Shows one chat customer in a window: a list of that customer's support sessions, an HTML table
 * of chat messages and a side panel of customer details. On load a single handler is attached to
 * four chat-client events and the client is asked for the customer's sessions; as those events
 * arrive the handler fills the session list, adds message rows or rebuilds the message view.
 * Selecting a session requests its messages and shows it in the side panel. Mail addresses come
 * from the customer and from the listed sessions, and the same four events are detached when the
 * form is disposed.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using SteepValley.Windows.Forms.ThemedControls;
using LiveSupport.Properties;
using LiveSupport.Forms;

namespace LiveSupport
{
	public class CustomerDetailsForm : System.Windows.Forms.Form
    {
        #region non designer controls

        /// <summary>
        /// Set once by the constructor and never null afterwards; the side panel falls back to it
        /// whenever no session is selected.
        /// </summary>
        private ChatCustomer customer = null;

        /// <summary>
        /// Both are assigned only by RefreshView, and handling Chat.AddMessage needs htmlWindow for
        /// toStaticHTML, so a Chat.Clear must have built the view first.
        /// </summary>
        private mshtml.HTMLDocument htmlDocument = null;
        private mshtml.HTMLWindow2 htmlWindow = null;

        private mshtml.HTMLBody htmlBody;

        /// <summary>
        /// Row 0 of this table is the header built by RefreshView; htmlCell is reused as scratch
        /// for each new cell.
        /// </summary>
        private mshtml.HTMLTable htmlTable;
        private mshtml.HTMLTableRow htmlRow;
        private mshtml.HTMLTableCell htmlCell;

        /// <summary>
        /// Shown in a message box when neither the customer nor any listed session has a usable
        /// address.
        /// </summary>
        public string NoMailAddressFound = Pretranslated.NoMailAddressFound;

        #endregion 

		public CustomerDetailsForm(ChatCustomer customer)
		{
			// Checked before InitializeComponent, so no controls are built for a null customer.
			if (customer == null) 
			{
				throw new ArgumentNullException("chatter");
			}
			this.customer = customer;
			
			InitializeComponent();

            // Runs after InitializeComponent, so the designer controls already exist when the form
            // is registered.
            Localizer.Instance.Register(this);
		}

        /// <summary>
        /// Returns distinct addresses, the customer's first and then the sessions' in list order;
        /// an address counts only if it is non-empty and contains "@". Duplicates are matched by
        /// exact string, so "A@x" and "a@x" both appear. Example: customer "a@x", sessions "a@x",
        /// "b@y" and "" give ["a@x", "b@y"]. Only sessions already in the list are read, so before
        /// any arrive only the customer's address can appear.
        /// </summary>
        private string[] GetCustomerMails()
        {
            List<string> result = new List<string>();
            
            // get mail from customer
            
            if (!String.IsNullOrEmpty(customer.Email) 
                && customer.Email.Contains("@"))
            {
                result.Add(customer.Email);
            }

            // get mail from sessions
            foreach (ListViewItem i in listViewSessions.Items)
            {
                // Every row in this list gets its SupportSession as Tag from the AddSession
                // handler.
                SupportSession session = (SupportSession)i.Tag;

                if (!String.IsNullOrEmpty(session.Email)
                    && session.Email.Contains("@")
                    && !result.Contains(session.Email))
                {
                    result.Add(session.Email);
                }
            }
            return result.ToArray();
        }

        #region designer

        private CustomerInfo customerInfo;
		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panelRight;
        private XPTaskBox taskBoxInfo;
        private System.Windows.Forms.GroupBox groupBoxSessions;
        private System.Windows.Forms.ListView listViewSessions;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader8;
        private System.Windows.Forms.ColumnHeader columnHeader9;
        private System.Windows.Forms.ColumnHeader columnHeader10;
        private System.Windows.Forms.GroupBox groupBoxChat;
        private HtmlControl htmlControl1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolbuttonNotice;
        private System.Windows.Forms.ToolStripButton toolbuttonSession;
        private System.Windows.Forms.ToolStripDropDownButton toolbuttonSendMail;

        private void CustomerDetailsForm_Load(object sender, System.EventArgs e)
        {
            // All four events go to one handler, which dispatches on channel and event name.
            MyApp.AppClient.AttachChatEvent("Session.AddSession", new ChatEventHandler(AppClient_ChatEvents));
            MyApp.AppClient.AttachChatEvent("Chat.AddMessage", new ChatEventHandler(AppClient_ChatEvents));
            MyApp.AppClient.AttachChatEvent("Session.Clear", new ChatEventHandler(AppClient_ChatEvents));
            MyApp.AppClient.AttachChatEvent("Chat.Clear", new ChatEventHandler(AppClient_ChatEvents));
            Disposed += new EventHandler(CustomerDetailsForm_Disposed);

            customerInfo.SetCustomer(customer);
            customerInfo.HideMoreButton();
            // Requested only after the handlers are attached, so AddSession events raised by this
            // load reach the form.
            MyApp.AppClient.LoadCustomerSessions(customer.UserId);
        }

        protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Channel and event name are tested separately, so a name only acts under its own channel;
        /// param1 carries the SupportSession or ChatMessage.
        /// </summary>
        private void AppClient_ChatEvents(string channel, string eventname, object param1, object param2, object param3)
        {
            if (channel == "Session")
            {
                if (eventname == "Clear")
                {
                    listViewSessions.Items.Clear();
                }
                if (eventname == "AddSession")
                {
                    SupportSession session = (SupportSession)param1;
                    ListViewItem item = new ListViewItem();
                    item.Tag = session;
                    // Pads to ten subitems so indices 0 to 4 can be written directly; subitem 0 is
                    // the item's own text, and the list shows only five columns.
                    while (item.SubItems.Count < 10)
                        item.SubItems.Add("");
                    item.SubItems[0].Text = session.IPAddress;
                    item.SubItems[1].Text = session.AgentUserId;
                    item.SubItems[2].Text = session.BeginTime.ToString("g");
                    item.SubItems[3].Text = session.ActiveTime.ToString("g");
                    TimeSpan diffSpan = session.ActiveTime - session.BeginTime;    // Interval value
                    // Hours are whole total hours, so days fold into them, and minutes and seconds
                    // are not zero-padded: 1 h 5 min 7 s gives "1:5:7", 26 h gives "26:0:0".
                    item.SubItems[4].Text = ((int)diffSpan.TotalHours).ToString() + ":" + diffSpan.Minutes.ToString() + ":" + diffSpan.Seconds.ToString();

                    listViewSessions.Items.Add(item);
                }
            }

            if (channel == "Chat")
            {
                if (eventname == "Clear")
                {
                    RefreshView();
                }
                if (eventname == "AddMessage")
                {
                    ChatMessage message = (ChatMessage)param1;
                    // Index 1 puts each new message just below the header row, so the newest
                    // message is always on top.
                    mshtml.HTMLTableRow row = (mshtml.HTMLTableRow)htmlTable.insertRow(1);
                    row.style.backgroundColor = "White";
                    htmlCell = (mshtml.HTMLTableCell)row.insertCell(-1);
                    htmlCell.innerText = message.ClientTime.ToString("g");
                    htmlCell = (mshtml.HTMLTableCell)row.insertCell(-1);
                    // A message without a sender gets an empty name cell.
                    htmlCell.innerText = message.Sender != null ? message.Sender.DisplayName : "";
                    htmlCell = (mshtml.HTMLTableCell)row.insertCell(-1);
                    // The sender's HTML keeps its formatting and pictures, without scripts or event handlers.
                    htmlCell.innerHTML = ((mshtml.IHTMLWindow6)htmlWindow).toStaticHTML(message.Html ?? "");
                }
            }
        }

		/// <summary>
		/// WinForms docks controls in reverse order of addition, so the tool strip takes the top
		/// edge, the panel the right edge, the session box the top of what is left, and the chat
		/// box fills the rest.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomerDetailsForm));
            panelRight = new System.Windows.Forms.Panel();
            taskBoxInfo = new XPTaskBox();
            customerInfo = new CustomerInfo();
            groupBoxSessions = new System.Windows.Forms.GroupBox();
            listViewSessions = new System.Windows.Forms.ListView();
            columnHeader1 = new System.Windows.Forms.ColumnHeader();
            columnHeader2 = new System.Windows.Forms.ColumnHeader();
            columnHeader8 = new System.Windows.Forms.ColumnHeader();
            columnHeader9 = new System.Windows.Forms.ColumnHeader();
            columnHeader10 = new System.Windows.Forms.ColumnHeader();
            groupBoxChat = new System.Windows.Forms.GroupBox();
            htmlControl1 = new HtmlControl();
            toolStrip1 = new System.Windows.Forms.ToolStrip();
            toolbuttonNotice = new System.Windows.Forms.ToolStripButton();
            toolbuttonSession = new System.Windows.Forms.ToolStripButton();
            toolbuttonSendMail = new System.Windows.Forms.ToolStripDropDownButton();
            panelRight.SuspendLayout();
            taskBoxInfo.SuspendLayout();
            groupBoxSessions.SuspendLayout();
            groupBoxChat.SuspendLayout();
            toolStrip1.SuspendLayout();
            SuspendLayout();
            panelRight.Controls.Add(taskBoxInfo);
            panelRight.Dock = System.Windows.Forms.DockStyle.Right;
            panelRight.Location = new System.Drawing.Point(524, 25);
            panelRight.Name = "panelRight";
            panelRight.Size = new System.Drawing.Size(215, 400);
            panelRight.TabIndex = 0;
            taskBoxInfo.BackColor = System.Drawing.Color.Transparent;
            taskBoxInfo.Controls.Add(customerInfo);
            taskBoxInfo.HeaderText = "";
            taskBoxInfo.Location = new System.Drawing.Point(0, 3);
            taskBoxInfo.Name = "taskBoxInfo";
            taskBoxInfo.Padding = new System.Windows.Forms.Padding(4, 9, 4, 4);
            taskBoxInfo.Size = new System.Drawing.Size(212, 376);
            taskBoxInfo.TabIndex = 1;
            taskBoxInfo.Theme = ThemeStyle.Basic;
            taskBoxInfo.ThemeFormat.BodyColor = System.Drawing.Color.FromArgb(240, 241, 245);
            taskBoxInfo.ThemeFormat.BodyFont = new System.Drawing.Font("Tahoma", 8F);
            taskBoxInfo.ThemeFormat.BodyTextColor = System.Drawing.Color.FromArgb(104, 104, 127);
            taskBoxInfo.ThemeFormat.BorderColor = System.Drawing.Color.White;
            taskBoxInfo.ThemeFormat.ChevronDown = (System.Drawing.Bitmap)resources.GetObject("taskBoxInfo.ThemeFormat.ChevronDown");
            taskBoxInfo.ThemeFormat.ChevronDownHighlight = (System.Drawing.Bitmap)resources.GetObject("taskBoxInfo.ThemeFormat.ChevronDownHighlight");
            taskBoxInfo.ThemeFormat.ChevronUp = (System.Drawing.Bitmap)resources.GetObject("taskBoxInfo.ThemeFormat.ChevronUp");
            taskBoxInfo.ThemeFormat.ChevronUpHighlight = (System.Drawing.Bitmap)resources.GetObject("taskBoxInfo.ThemeFormat.ChevronUpHighlight");
            taskBoxInfo.ThemeFormat.HeaderFont = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            taskBoxInfo.ThemeFormat.HeaderTextColor = System.Drawing.Color.FromArgb(63, 61, 61);
            taskBoxInfo.ThemeFormat.HeaderTextHighlightColor = System.Drawing.Color.FromArgb(126, 124, 124);
            taskBoxInfo.ThemeFormat.LeftHeaderColor = System.Drawing.Color.White;
            taskBoxInfo.ThemeFormat.RightHeaderColor = System.Drawing.Color.FromArgb(216, 217, 226);
            customerInfo.BackColor = System.Drawing.Color.Transparent;
            customerInfo.Location = new System.Drawing.Point(0, 36);
            customerInfo.Name = "customerInfo";
            customerInfo.Size = new System.Drawing.Size(202, 355);
            customerInfo.TabIndex = 0;
            groupBoxSessions.Controls.Add(listViewSessions);
            groupBoxSessions.Dock = System.Windows.Forms.DockStyle.Top;
            groupBoxSessions.Location = new System.Drawing.Point(0, 25);
            groupBoxSessions.Name = "groupBoxSessions";
            groupBoxSessions.Size = new System.Drawing.Size(524, 139);
            groupBoxSessions.TabIndex = 1;
            groupBoxSessions.TabStop = false;
            groupBoxSessions.Text = "Sessions";
            listViewSessions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { columnHeader1, columnHeader2, columnHeader8, columnHeader9, columnHeader10 });
            listViewSessions.Dock = System.Windows.Forms.DockStyle.Fill;
            listViewSessions.FullRowSelect = true;
            listViewSessions.HideSelection = false;
            listViewSessions.Location = new System.Drawing.Point(3, 17);
            listViewSessions.MultiSelect = false;
            listViewSessions.Name = "listViewSessions";
            listViewSessions.Size = new System.Drawing.Size(518, 119);
            listViewSessions.TabIndex = 0;
            listViewSessions.UseCompatibleStateImageBehavior = false;
            listViewSessions.View = System.Windows.Forms.View.Details;
            listViewSessions.ItemActivate += new System.EventHandler(listViewSessions_ItemActivate);
            listViewSessions.SelectedIndexChanged += new System.EventHandler(listViewSessions_SelectedIndexChanged);
            columnHeader1.Text = "IP";
            columnHeader1.Width = 105;
            columnHeader2.Text = "KA";
            columnHeader2.Width = 98;
            columnHeader8.Text = "Begin";
            columnHeader8.Width = 101;
            columnHeader9.Text = "End";
            columnHeader9.Width = 103;
            columnHeader10.Text = "Dauer";
            columnHeader10.Width = 92;
            groupBoxChat.Controls.Add(htmlControl1);
            groupBoxChat.Dock = System.Windows.Forms.DockStyle.Fill;
            groupBoxChat.Location = new System.Drawing.Point(0, 164);
            groupBoxChat.Name = "groupBoxChat";
            groupBoxChat.Size = new System.Drawing.Size(524, 261);
            groupBoxChat.TabIndex = 2;
            groupBoxChat.TabStop = false;
            groupBoxChat.Text = "Chat";
            htmlControl1.ApplyControlStyle = true;
            htmlControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            htmlControl1.EnableContextMenu = false;
            htmlControl1.Location = new System.Drawing.Point(3, 17);
            htmlControl1.Name = "htmlControl1";
            htmlControl1.Size = new System.Drawing.Size(518, 241);
            htmlControl1.TabIndex = 2;
            toolStrip1.BackColor = System.Drawing.SystemColors.MenuBar;
            toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { toolbuttonNotice, toolbuttonSession, toolbuttonSendMail });
            toolStrip1.Location = new System.Drawing.Point(0, 0);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            toolStrip1.Size = new System.Drawing.Size(739, 25);
            toolStrip1.TabIndex = 3;
            toolStrip1.Text = "toolStrip1";
            toolbuttonNotice.Image = global::LiveSupport.Properties.Resources.note;
            toolbuttonNotice.ImageTransparentColor = System.Drawing.Color.Magenta;
            toolbuttonNotice.Name = "toolbuttonNotice";
            toolbuttonNotice.Size = new System.Drawing.Size(76, 22);
            toolbuttonNotice.Text = "Ablagebuch";
            toolbuttonNotice.Click += new System.EventHandler(toolbuttonNotice_Click);
            toolbuttonSession.Image = global::LiveSupport.Properties.Resources.note;
            toolbuttonSession.ImageTransparentColor = System.Drawing.Color.Magenta;
            toolbuttonSession.Name = "toolbuttonSession";
            toolbuttonSession.Size = new System.Drawing.Size(76, 22);
            toolbuttonSession.Text = "Ansicht öffnen";
            toolbuttonSession.Click += new System.EventHandler(toolbuttonSession_Click);
            toolbuttonSendMail.Image = global::LiveSupport.Properties.Resources.mail;
            toolbuttonSendMail.ImageTransparentColor = System.Drawing.Color.Magenta;
            toolbuttonSendMail.Name = "toolbuttonSendMail";
            toolbuttonSendMail.Size = new System.Drawing.Size(85, 22);
            toolbuttonSendMail.Text = "Send e-mail";
            toolbuttonSendMail.DropDownOpening += new System.EventHandler(toolbuttonSendMail_DropDownOpening);
            toolbuttonSendMail.Click += new System.EventHandler(toolbuttonSendMail_Click);
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(739, 425);
            Controls.Add(groupBoxChat);
            Controls.Add(groupBoxSessions);
            Controls.Add(panelRight);
            Controls.Add(toolStrip1);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Name = "CustomerDetailsForm";
            Text = "悦·客服 - Besucher Informationen";
            Load += new System.EventHandler(CustomerDetailsForm_Load);
            panelRight.ResumeLayout(false);
            taskBoxInfo.ResumeLayout(false);
            groupBoxSessions.ResumeLayout(false);
            groupBoxChat.ResumeLayout(false);
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

		}

        #endregion

        #region htmlview

        /// <summary>
        /// Reloads a blank page, so every message row shown before is discarded, then rebuilds the
        /// document with a base element and a table holding only the header row. The cached window,
        /// body and table fields are replaced each time.
        /// </summary>
        private void RefreshView()
        {
            htmlControl1.LoadAboutBlank();
            htmlDocument = htmlControl1.Document;

            mshtml.IHTMLDOMNode head =
                (mshtml.IHTMLDOMNode)htmlDocument
                .getElementsByTagName("head").item(0, 0);
            // create a base element to allow a relative path to work
            mshtml.IHTMLElement baseElement = htmlDocument.createElement("base");
            // Relative URLs in message HTML then resolve against MyApp.BaseUrl.
            baseElement.setAttribute("href", MyApp.BaseUrl, 0);
            head.appendChild((mshtml.IHTMLDOMNode)baseElement);

            // set up the window and body
            htmlWindow = (mshtml.HTMLWindow2)htmlDocument.parentWindow;

            htmlBody = (mshtml.HTMLBody)htmlDocument.body;
            htmlBody.style.margin = "0pt";
            htmlBody.style.padding = "0pt";
            htmlBody.style.border = "0pt";
            htmlBody.style.overflow = "hidden";

            htmlTable = (mshtml.HTMLTable)htmlDocument.createElement("table");
            htmlTable.cellSpacing = 1;
            htmlTable.cellPadding = 2;
            htmlTable.style.fontSize = "13px";
            htmlTable.style.width = "100%";
            htmlTable.style.backgroundColor = "WhiteSmoke";
            // Header row at index 0; AddMessage inserts beneath it.
            htmlRow = (mshtml.HTMLTableRow)htmlTable.insertRow(-1);
            htmlCell = (mshtml.HTMLTableCell)htmlRow.insertCell(-1);
            htmlCell.innerText = "Datum";
            htmlCell.style.width = "150px";
            htmlCell = (mshtml.HTMLTableCell)htmlRow.insertCell(-1);
            htmlCell.innerText = "Handelnde(r)";
            htmlCell.style.width = "120px";
            htmlCell = (mshtml.HTMLTableCell)htmlRow.insertCell(-1);
            htmlCell.innerText = "Aktion";
            htmlCell.style.width = "*";
            htmlCell.innerHTML += "";

            // The table becomes visible only when it is attached to the body.
            htmlBody.appendChild((mshtml.IHTMLDOMNode)htmlTable);
        }

        #endregion

        #region events

        private void listViewSessions_ItemActivate(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// MultiSelect is off, so at most one item is selected and only that one is used. The event
        /// also fires when the selection is cleared; the loop then does not run and the panel goes
        /// back to the customer with no session.
        /// </summary>
        private void listViewSessions_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Select SupportSession
            foreach (ListViewItem item in listViewSessions.SelectedItems)
            {
                SupportSession session = (SupportSession)item.Tag;
                MyApp.AppClient.LoadSessionMessages(session.SessionId);
                customerInfo.SetSession(session);
                return;
            }
            customerInfo.SetCustomer(customer);
            customerInfo.SetSession(null);
        }

        /// <summary>
        /// One address opens the mail form directly and none shows a message; with two or more
        /// nothing happens here, and the drop-down built in DropDownOpening offers the choices.
        /// </summary>
        private void toolbuttonSendMail_Click(object sender, EventArgs e)
        {
            string[] customermail = GetCustomerMails();

            if (customermail.Length < 2)
            {
                if (customermail.Length == 0)
                {
                    MessageBox.Show(NoMailAddressFound);
                }
                else
                {
                    using (SendMailForm form = new SendMailForm())
                    {
                        form.SendTo = customermail[0];
                        form.ShowDialog(this);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilt each time it opens, so it reflects sessions loaded since; with fewer than two
        /// addresses it stays empty.
        /// </summary>
        private void toolbuttonSendMail_DropDownOpening(object sender, EventArgs e)
        {
            string[] customermail = GetCustomerMails();
            toolbuttonSendMail.DropDownItems.Clear();

            if (customermail.Length >= 2)
            {
                foreach (string currentmail in customermail)
                {
                    ToolStripMenuItem item = (new System.Windows.Forms.ToolStripMenuItem
                    {
                        Text = currentmail
                    });
                    // Each iteration's currentmail is a separate variable, so each menu item opens
                    // the form for its own address.
                    item.Click += (s, m) =>
                    {
                        using (SendMailForm sendmailform = new SendMailForm())
                        {
                            sendmailform.SendTo = currentmail;
                            sendmailform.ShowDialog(this);
                        }
                    };
                    toolbuttonSendMail.DropDownItems.Add(item);
                }
            }
        }

        /// <summary>
        /// Opens the selected session in a modal dialog; with no selection the loop does not run
        /// and nothing opens.
        /// </summary>
        private void toolbuttonSession_Click(object sender, EventArgs e)
        {
            // Select SupportSession
            foreach (ListViewItem item in listViewSessions.SelectedItems)
            {
                SupportSession session = (LiveSupport.SupportSession)item.Tag;
                using (var sessionForm = new LiveSupport.Forms.CustomerDataForm())
                {
                    sessionForm.LoadSession(session);
                    sessionForm.ShowDialog(this);
                }
                return;
            }            
        }

        /// <summary>
        /// The new delegates compare equal to the attached ones because they wrap the same method
        /// on the same form instance.
        /// </summary>
        private void CustomerDetailsForm_Disposed(object sender, EventArgs e)
        {
            MyApp.AppClient.DetachChatEvent("Session.AddSession", new ChatEventHandler(AppClient_ChatEvents));
            MyApp.AppClient.DetachChatEvent("Chat.AddMessage", new ChatEventHandler(AppClient_ChatEvents));
            MyApp.AppClient.DetachChatEvent("Session.Clear", new ChatEventHandler(AppClient_ChatEvents));
            MyApp.AppClient.DetachChatEvent("Chat.Clear", new ChatEventHandler(AppClient_ChatEvents));
        }

        /// <summary>
        /// Opens the same dialog type as the session button, but loaded with the customer instead
        /// of a session.
        /// </summary>
        private void toolbuttonNotice_Click(object sender, EventArgs e)
        {
            using (LiveSupport.Forms.CustomerDataForm form = new LiveSupport.Forms.CustomerDataForm())
            {
                form.LoadCustomer(customer);
                form.ShowDialog(this);
            }
        }

        #endregion
    }
}
