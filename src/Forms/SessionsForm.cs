/*
 * Filters support sessions and shows their details. The filter controls are collected into a
 * string array and sent through MyApp.AppClient.PushCTSMessage. The matching sessions, chat
 * messages and customer notes come back as AppClient.AllEvent calls, which AppClient_AllEvent
 * routes into the list view, an HTML table in the embedded browser, and the note button. The
 * agents and departments dictionaries are filled once in SessionsForm_Load from LastDepartmentXml;
 * they feed both combo boxes and turn ids into names. SessionsForm_Load must run
 * ResetSessionDetail before it subscribes to AllEvent, because message events write into
 * messageTable and detailWindow, which that method creates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace LiveSupport.Forms
{

    using System.Collections.Specialized;
    using System.Text;
    using mshtml;
    using Properties;

    public class SessionsForm : Form
    {
        private ComboBox cbAgent;
        /// <summary>
        /// Agents keyed by the Id attribute read in SessionsForm_Load. Assigning by indexer means a
        /// duplicate Id keeps the last element. The dictionary also maps a session's AgentUserId to
        /// a display name.
        /// </summary>
        private Dictionary<string, SessionsForm.DropDownItem> agents;
        private HTMLBody detailBody;
        private Button btFindClosed;
        private HTMLTableRow headerRow;
        /// <summary>
        /// Scratch reference reused while building table rows; after a row is built it only points
        /// at that row's last cell.
        /// </summary>
        private HTMLTableCell currentCell;
        private ColumnHeader chName;
        private ColumnHeader chBeginTime;
        private ColumnHeader chOnline;
        private ColumnHeader chAddress;
        private ColumnHeader chRating;
        private IContainer components;
        private TextBox tbClientName;
        private TextBox tbSearch;
        private string confirmCaption;
        private ComboBox cbDepartment;
        /// <summary>
        /// Departments keyed by their Id attribute text, so a session's numeric DepartmentId must
        /// be turned into a string before lookup.
        /// </summary>
        private Dictionary<string, SessionsForm.DropDownItem> departments;
        private HTMLDocument detailDocument;
        private TextBox tbLocation;
        private DateTimePicker dpEnd;
        private GroupBox gbFreeSessions;
        private GroupBox gbSessionDetail;
        private GroupBox gbFilter;
        private GroupBox gbSessionOption;
        private HtmlControl wbSessionDetail;
        private TextBox tbIpAddress;
        private Label label8;
        private Label label7;
        private Label label1;
        private Label label6;
        private Label label2;
        private Label label4;
        private Label label5;
        private Label label3;
        private ListView lvFreeSessions;
        private ToolStripButton bt4Mail;
        private ToolStripButton bt4Note;
        private Button btFind;
        private TextBox tbInfo;
        private DateTimePicker dpBegin;
        /// <summary>
        /// Row 0 is the header built by ResetSessionDetail. Message rows are inserted at index 1,
        /// so the newest message sits directly under the header.
        /// </summary>
        private HTMLTable messageTable;
        private ToolStrip tsClient;
        /// <summary>
        /// Kept for toStaticHTML, and replaced together with detailDocument on every reset, so it
        /// always belongs to the current page.
        /// </summary>
        private HTMLWindow2 detailWindow;

        /// <summary>
        /// The dictionaries and caption are created before InitializeComponent, and the form is
        /// given to Localizer only after its controls exist.
        /// </summary>
        public SessionsForm()
        {
            agents = new Dictionary<string, SessionsForm.DropDownItem>();
            confirmCaption = AppResources.ResourceStrings.GetString(52922);
            departments = new Dictionary<string, SessionsForm.DropDownItem>();
            this.InitializeComponent();
            Localizer.Instance.Register(this);
        }

        /// <summary>
        /// Same nine-value query as btFind_Click, but it runs only after the user confirms, and it
        /// sends a different message key and leading element. Both combo boxes need a selection.
        /// SetAgentMode can leave cbAgent at -1, and then SelectedItem is null and reading Id
        /// throws.
        /// </summary>
        private void btFindClosed_Click(object sender, EventArgs e)
        {
            if (MyApp.Confirm(this, AppResources.ResourceStrings.GetString(53060), this.confirmCaption))
            {
                string beginDate = this.dpBegin.Value.ToString(AppResources.ResourceStrings.GetString(53076));
                string endDate = this.dpEnd.Value.ToString(AppResources.ResourceStrings.GetString(53100));
                // The placeholder item added first in SessionsForm_Load has only a Name, so
                // choosing it sends a null Id in this slot.
                string agentId = ((SessionsForm.DropDownItem)this.cbAgent.SelectedItem).Id;
                string departmentId = ((SessionsForm.DropDownItem)this.cbDepartment.SelectedItem).Id;
                string search = this.tbSearch.Text.Trim();
                string location = this.tbLocation.Text.Trim();
                string ipAddress = this.tbIpAddress.Text.Trim();
                string clientName = this.tbClientName.Text.Trim();
                // Values are placed by position: a fixed leading element, then begin, end, agent,
                // department, search, location, IP and client name. btFind_Click uses the same
                // layout.
                MyApp.AppClient.PushCTSMessage(AppResources.ResourceStrings.GetString(53124), null, new string[9]
      {
        AppResources.ResourceStrings.GetString(53158),
        beginDate,
        endDate,
        agentId,
        departmentId,
        search,
        location,
        ipAddress,
        clientName
      });
                // The list and the detail page are emptied right after the request. Results for
                // the closed-session query therefore start from a blank view.
                this.lvFreeSessions.Items.Clear();
                this.ResetSessionDetail();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Dispatches on the source and action strings through three independent checks. An event
        /// that matches none of them is ignored. The type of data depends on the action, and each
        /// cast throws if another type arrives.
        /// </summary>
        private void AppClient_AllEvent(string source, string action, object data, object extra1, object extra2)
        {
            if (source == AppResources.ResourceStrings.GetString(53200))
            {
                if (action == AppResources.ResourceStrings.GetString(53228))
                    this.lvFreeSessions.Items.Clear();
                if (action == AppResources.ResourceStrings.GetString(53242))
                {
                    SupportSession supportSession = (SupportSession)data;
                    ListViewItem listViewItem = new ListViewItem();
                    listViewItem.Tag = supportSession;
                    // A new ListViewItem has one subitem, so this adds nine. Indexes 0 to 4 must
                    // exist before the assignments below, which follow the column order address,
                    // name, begin time, online, rating.
                    while (listViewItem.SubItems.Count < 10)
                        listViewItem.SubItems.Add("");
                    listViewItem.SubItems[0].Text = supportSession.IPAddress;
                    listViewItem.SubItems[1].Text = supportSession.DisplayName;
                    listViewItem.SubItems[2].Text = supportSession.BeginTime.ToLongDateString();
                    // Whole hours (days included), then the Minutes and Seconds components.
                    TimeSpan timeSpan = supportSession.ActiveTime - supportSession.BeginTime;
                    // Example: a span of 1 day 2:05:09 has TotalHours 26.08, which truncates to
                    // 26. Minutes is 5 and Seconds is 9, and each is formatted and joined with
                    // resource separators.
                    listViewItem.SubItems[3].Text = ((int)timeSpan.TotalHours).ToString(AppResources.ResourceStrings.GetString(53252)) + AppResources.ResourceStrings.GetString(53260) + timeSpan.Minutes.ToString(AppResources.ResourceStrings.GetString(53266)) + AppResources.ResourceStrings.GetString(53274) + timeSpan.Seconds.ToString(AppResources.ResourceStrings.GetString(53280));
                    listViewItem.SubItems[4].Text = supportSession.AgentRating.ToString();
                    // Inserting at 0 keeps the most recently received session at the top.
                    this.lvFreeSessions.Items.Insert(0, listViewItem);
                }
            }
            if (source == AppResources.ResourceStrings.GetString(53288))
            {
                if (action == AppResources.ResourceStrings.GetString(53320))
                    this.ResetSessionDetail();
                if (action == AppResources.ResourceStrings.GetString(53334))
                {
                    ChatMessage chatMessage = (ChatMessage)data;
                    // Depends on ResetSessionDetail having built messageTable. Index 1 places the
                    // row just below the header row.
                    HTMLTableRow messageRow = (HTMLTableRow)this.messageTable.insertRow(1);
                    messageRow.style.backgroundColor = AppResources.ResourceStrings.GetString(53344);
                    this.currentCell = (HTMLTableCell)messageRow.insertCell(-1);
                    this.currentCell.innerText = chatMessage.ClientTime.ToString(AppResources.ResourceStrings.GetString(53358));
                    this.currentCell = (HTMLTableCell)messageRow.insertCell(-1);
                    // A message with no Sender gets an empty cell rather than throwing.
                    this.currentCell.innerText = chatMessage.Sender != null ? chatMessage.Sender.DisplayName : "";
                    this.currentCell = (HTMLTableCell)messageRow.insertCell(-1);
                    // The message markup goes through the window's toStaticHTML, which strips
                    // script and other dynamic content, before it becomes the cell's innerHTML. A
                    // null Html is turned into an empty string first.
                    this.currentCell.innerHTML = ((IHTMLWindow6)this.detailWindow).toStaticHTML(chatMessage.Html ?? "");
                }
            }
            // data is a string array: element 0 picks the kind, element 1 is a session id, and
            // element 2 is the customer XML.
            if (source == AppResources.ResourceStrings.GetString(53372) && action == AppResources.ResourceStrings.GetString(53394))
            {
                string[] strArray = (string[])data;
                if (strArray[0] == AppResources.ResourceStrings.GetString(53428))
                {
                    // The reply updates the note button only if its session is still the selected
                    // one. A reply for a session the user has moved away from is dropped.
                    foreach (ListViewItem listViewItem in this.lvFreeSessions.SelectedItems)
                    {
                        SupportSession tag = (SupportSession)listViewItem.Tag;
                        if (strArray[1] == tag.SessionId.ToString())
                        {
                            CustomerData customerData = new CustomerData();
                            customerData.FromXml(strArray[2]);
                            // With no notes, the button gets its default caption and an empty
                            // tooltip.
                            if (customerData.Note.Count == 0)
                            {
                                this.bt4Note.Text = AppResources.ResourceStrings.GetString(53454);
                                this.bt4Note.ToolTipText = "";
                            }
                            else
                            {
                                // Uses the last note row. Example: a 15-character note becomes its
                                // first 10 characters plus an ellipsis (11 characters). A note of
                                // 12 or fewer characters is shown whole.
                                string lastNote = customerData.Note[customerData.Note.Count - 1].NoteText.Trim();
                                if (lastNote.Length > 12)
                                    lastNote = lastNote.Substring(0, 10) + "…";
                                this.bt4Note.Text = lastNote;
                                StringBuilder stringBuilder = new StringBuilder();
                                // The tooltip holds every note, each followed by a resource
                                // separator. Trim then drops whitespace at both ends of the joined
                                // text.
                                foreach (CustomerData.NoteRow noteRow in customerData.Note.Rows)
                                    stringBuilder.Append(noteRow.NoteText).Append(AppResources.ResourceStrings.GetString(53470));
                                this.bt4Note.ToolTipText = stringBuilder.ToString().Trim();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the controls and wires the handlers for list selection, double-click, both
        /// toolstrip buttons, both search buttons and Load. WinForms docks controls in reverse
        /// order of addition, so gbFilter (added last) takes the top first, then gbSessionOption
        /// docks right, gbFreeSessions docks top, and gbSessionDetail fills what remains.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(SessionsForm));
            this.gbFreeSessions = new GroupBox();
            this.lvFreeSessions = new ListView();
            this.chAddress = new ColumnHeader();
            this.chName = new ColumnHeader();
            this.chBeginTime = new ColumnHeader();
            this.chOnline = new ColumnHeader();
            this.chRating = new ColumnHeader();
            this.gbSessionDetail = new GroupBox();
            this.wbSessionDetail = new HtmlControl();
            this.tsClient = new ToolStrip();
            this.bt4Note = new ToolStripButton();
            this.bt4Mail = new ToolStripButton();
            this.gbFilter = new GroupBox();
            this.btFindClosed = new Button();
            this.btFind = new Button();
            this.tbClientName = new TextBox();
            this.label3 = new Label();
            this.tbIpAddress = new TextBox();
            this.label5 = new Label();
            this.dpEnd = new DateTimePicker();
            this.label4 = new Label();
            this.dpBegin = new DateTimePicker();
            this.label2 = new Label();
            this.tbLocation = new TextBox();
            this.label6 = new Label();
            this.tbSearch = new TextBox();
            this.label7 = new Label();
            this.label8 = new Label();
            this.cbAgent = new ComboBox();
            this.cbDepartment = new ComboBox();
            this.label1 = new Label();
            this.gbSessionOption = new GroupBox();
            this.tbInfo = new TextBox();
            this.gbFreeSessions.SuspendLayout();
            this.gbSessionDetail.SuspendLayout();
            this.tsClient.SuspendLayout();
            this.gbFilter.SuspendLayout();
            this.gbSessionOption.SuspendLayout();
            this.SuspendLayout();
            this.gbFreeSessions.Controls.Add(this.lvFreeSessions);
            this.gbFreeSessions.Dock = DockStyle.Top;
            this.gbFreeSessions.Location = new Point(4, 82);
            this.gbFreeSessions.Name = "gbFreeSessions";
            this.gbFreeSessions.Size = new Size(543, 139);
            this.gbFreeSessions.TabIndex = 2;
            this.gbFreeSessions.TabStop = false;
            this.gbFreeSessions.Text = "Свободные сессии";
            this.lvFreeSessions.Columns.AddRange(new ColumnHeader[5]
    {
      this.chAddress,
      this.chName,
      this.chBeginTime,
      this.chOnline,
      this.chRating
    });
            this.lvFreeSessions.Dock = DockStyle.Fill;
            this.lvFreeSessions.FullRowSelect = true;
            this.lvFreeSessions.HideSelection = false;
            this.lvFreeSessions.Location = new Point(3, 17);
            this.lvFreeSessions.MultiSelect = false;
            this.lvFreeSessions.Name = "lvFreeSessions";
            this.lvFreeSessions.Size = new Size(537, 119);
            this.lvFreeSessions.TabIndex = 0;
            this.lvFreeSessions.UseCompatibleStateImageBehavior = false;
            this.lvFreeSessions.View = View.Details;
            this.lvFreeSessions.SelectedIndexChanged += new EventHandler(this.lvFreeSessions_SelectedIndexChanged);
            this.lvFreeSessions.DoubleClick += new EventHandler(this.lvFreeSessions_DoubleClick);
            this.chAddress.Text = "Адрес";
            this.chAddress.Width = 105;
            this.chName.Text = "Имя";
            this.chName.Width = 98;
            this.chBeginTime.Text = "Время начала";
            this.chBeginTime.Width = 185;
            this.chOnline.Text = "В сети";
            this.chOnline.Width = 81;
            this.chRating.Text = "Оценка";
            this.gbSessionDetail.Controls.Add(this.wbSessionDetail);
            this.gbSessionDetail.Dock = DockStyle.Fill;
            this.gbSessionDetail.Location = new Point(4, 221);
            this.gbSessionDetail.Name = "gbSessionDetail";
            this.gbSessionDetail.Size = new Size(543, 181);
            this.gbSessionDetail.TabIndex = 3;
            this.gbSessionDetail.TabStop = false;
            this.gbSessionDetail.Text = "Сведения о сессии";
            this.wbSessionDetail.ApplyControlStyle = true;
            this.wbSessionDetail.Dock = DockStyle.Fill;
            this.wbSessionDetail.EnableContextMenu = false;
            this.wbSessionDetail.Location = new Point(3, 17);
            this.wbSessionDetail.Name = "wbSessionDetail";
            this.wbSessionDetail.Size = new Size(537, 161);
            this.wbSessionDetail.TabIndex = 1;
            this.tsClient.BackColor = SystemColors.MenuBar;
            this.tsClient.Items.AddRange(new ToolStripItem[2]
    {
      this.bt4Note,
      this.bt4Mail
    });
            this.tsClient.Location = new Point(3, 17);
            this.tsClient.Name = "tsClient";
            this.tsClient.RenderMode = ToolStripRenderMode.System;
            this.tsClient.Size = new Size(272, 25);
            this.tsClient.TabIndex = 4;
            this.tsClient.Text = "toolStrip1";
            this.bt4Note.Image = Resources.note;
            this.bt4Note.ImageTransparentColor = Color.Magenta;
            this.bt4Note.Name = "bt4Note";
            this.bt4Note.Size = new Size(52, 22);
            this.bt4Note.Text = "Заметка";
            this.bt4Note.Click += new EventHandler(this.bt4Note_Click);
            this.bt4Mail.Image = Resources.mail;
            this.bt4Mail.ImageTransparentColor = Color.Magenta;
            this.bt4Mail.Name = "bt4Mail";
            this.bt4Mail.Size = new Size(76, 22);
            this.bt4Mail.Text = "Написать";
            this.bt4Mail.Click += new EventHandler(this.bt4Mail_Click);
            this.gbFilter.Controls.Add(this.btFindClosed);
            this.gbFilter.Controls.Add(this.btFind);
            this.gbFilter.Controls.Add(this.tbClientName);
            this.gbFilter.Controls.Add(this.label3);
            this.gbFilter.Controls.Add(this.tbIpAddress);
            this.gbFilter.Controls.Add(this.label5);
            this.gbFilter.Controls.Add(this.dpEnd);
            this.gbFilter.Controls.Add(this.label4);
            this.gbFilter.Controls.Add(this.dpBegin);
            this.gbFilter.Controls.Add(this.label2);
            this.gbFilter.Controls.Add(this.tbLocation);
            this.gbFilter.Controls.Add(this.label6);
            this.gbFilter.Controls.Add(this.tbSearch);
            this.gbFilter.Controls.Add(this.label7);
            this.gbFilter.Controls.Add(this.label8);
            this.gbFilter.Controls.Add(this.cbAgent);
            this.gbFilter.Controls.Add(this.cbDepartment);
            this.gbFilter.Controls.Add(this.label1);
            this.gbFilter.Dock = DockStyle.Top;
            this.gbFilter.Location = new Point(4, 4);
            this.gbFilter.Name = "gbFilter";
            this.gbFilter.Size = new Size(821, 78);
            this.gbFilter.TabIndex = 5;
            this.gbFilter.TabStop = false;
            this.gbFilter.Text = "Фильтры";
            this.btFindClosed.Location = new Point(725, 44);
            this.btFindClosed.Name = "btFind";
            this.btFindClosed.Size = new Size(90, 21);
            this.btFindClosed.TabIndex = 23;
            this.btFindClosed.Text = "查看已关闭的里程";
            this.btFindClosed.UseVisualStyleBackColor = true;
            this.btFindClosed.Click += new EventHandler(this.btFindClosed_Click);
            this.btFind.Location = new Point(725, 17);
            this.btFind.Name = "btFind";
            this.btFind.Size = new Size(90, 21);
            this.btFind.TabIndex = 22;
            this.btFind.Text = "查看当前存在的会话";
            this.btFind.UseVisualStyleBackColor = true;
            this.btFind.Click += new EventHandler(this.btFind_Click);
            this.tbClientName.Location = new Point(595, 43);
            this.tbClientName.Name = "tbClientName";
            this.tbClientName.Size = new Size(112, 21);
            this.tbClientName.TabIndex = 15;
            this.label3.Location = new Point(537, 43);
            this.label3.Name = "Label3";
            this.label3.Size = new Size(52, 18);
            this.label3.TabIndex = 15;
            this.label3.Text = "用户名";
            this.label3.TextAlign = ContentAlignment.MiddleLeft;
            this.tbIpAddress.Location = new Point(419, 43);
            this.tbIpAddress.Name = "tbIpAddress";
            this.tbIpAddress.Size = new Size(112, 21);
            this.tbIpAddress.TabIndex = 13;
            this.label5.ImageAlign = ContentAlignment.MiddleLeft;
            this.label5.Location = new Point(361, 43);
            this.label5.Name = "Label5";
            this.label5.Size = new Size(52, 18);
            this.label5.TabIndex = 13;
            this.label5.Text = "IP地址";
            this.label5.TextAlign = ContentAlignment.MiddleLeft;
            this.dpEnd.Format = DateTimePickerFormat.Short;
            this.dpEnd.Location = new Point(243, 43);
            this.dpEnd.Name = "dpEnd";
            this.dpEnd.Size = new Size(112, 21);
            this.dpEnd.TabIndex = 11;
            this.label4.Location = new Point(208, 43);
            this.label4.Name = "Label4";
            this.label4.Size = new Size(29, 18);
            this.label4.TabIndex = 10;
            this.label4.Text = "止";
            this.label4.TextAlign = ContentAlignment.MiddleLeft;
            this.dpBegin.Format = DateTimePickerFormat.Short;
            this.dpBegin.Location = new Point(56, 43);
            this.dpBegin.Name = "dpBegin";
            this.dpBegin.Size = new Size(112, 21);
            this.dpBegin.TabIndex = 9;
            this.label2.Location = new Point(6, 43);
            this.label2.Name = "Label2";
            this.label2.Size = new Size(49, 18);
            this.label2.TabIndex = 8;
            this.label2.Text = "时间";
            this.label2.TextAlign = ContentAlignment.MiddleLeft;
            this.tbLocation.Location = new Point(595, 18);
            this.tbLocation.Name = "tbLocation";
            this.tbLocation.Size = new Size(112, 21);
            this.tbLocation.TabIndex = 7;
            this.label6.Location = new Point(537, 18);
            this.label6.Name = "Label6";
            this.label6.Size = new Size(42, 18);
            this.label6.TabIndex = 6;
            this.label6.Text = "城市";
            this.label6.TextAlign = ContentAlignment.MiddleLeft;
            this.tbSearch.Location = new Point(419, 18);
            this.tbSearch.Name = "tbSearch";
            this.tbSearch.Size = new Size(112, 21);
            this.tbSearch.TabIndex = 5;
            this.label7.Location = new Point(361, 18);
            this.label7.Name = "Label7";
            this.label7.Size = new Size(52, 18);
            this.label7.TabIndex = 2;
            this.label7.Text = "问题类型";
            this.label7.TextAlign = ContentAlignment.MiddleLeft;
            this.label8.Location = new Point(7, 18);
            this.label8.Name = "Label8";
            this.label8.Size = new Size(49, 18);
            this.label8.TabIndex = 0;
            this.label8.Text = "权限";
            this.label8.TextAlign = ContentAlignment.MiddleLeft;
            this.cbAgent.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbAgent.FormattingEnabled = true;
            this.cbAgent.Location = new Point(56, 18);
            this.cbAgent.Name = "cbAgent";
            this.cbAgent.Size = new Size(112, 20);
            this.cbAgent.TabIndex = 1;
            this.cbDepartment.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbDepartment.FormattingEnabled = true;
            this.cbDepartment.Location = new Point(243, 18);
            this.cbDepartment.Name = "cbDepartment";
            this.cbDepartment.Size = new Size(112, 20);
            this.cbDepartment.TabIndex = 3;
            this.label1.Location = new Point(210, 18);
            this.label1.Name = "Label1";
            this.label1.Size = new Size(27, 18);
            this.label1.TabIndex = 4;
            this.label1.Text = "技术";
            this.label1.TextAlign = ContentAlignment.MiddleLeft;
            this.gbSessionOption.Controls.Add(this.tbInfo);
            this.gbSessionOption.Controls.Add(this.tsClient);
            this.gbSessionOption.Dock = DockStyle.Right;
            this.gbSessionOption.Location = new Point(547, 82);
            this.gbSessionOption.Name = "gbSessionOption";
            this.gbSessionOption.Size = new Size(278, 320);
            this.gbSessionOption.TabIndex = 6;
            this.gbSessionOption.TabStop = false;
            this.gbSessionOption.Text = "会话消息";
            this.tbInfo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tbInfo.BorderStyle = BorderStyle.None;
            this.tbInfo.Location = new Point(6, 54);
            this.tbInfo.Multiline = true;
            this.tbInfo.Name = "tbInfo";
            this.tbInfo.ReadOnly = true;
            this.tbInfo.Size = new Size(266, 260);
            this.tbInfo.TabIndex = 5;
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(829, 406);
            this.Controls.Add(this.gbSessionDetail);
            this.Controls.Add(this.gbFreeSessions);
            this.Controls.Add(this.gbSessionOption);
            this.Controls.Add(this.gbFilter);
            this.Icon = (Icon)componentResourceManager.GetObject(AppResources.ResourceStrings.GetString(54418));
            this.Name = AppResources.ResourceStrings.GetString(54442);
            this.Padding = new Padding(4);
            this.Text = "咨询中心";
            this.Load += new EventHandler(this.SessionsForm_Load);
            this.gbFreeSessions.ResumeLayout(false);
            this.gbSessionDetail.ResumeLayout(false);
            this.tsClient.ResumeLayout(false);
            this.tsClient.PerformLayout();
            this.gbFilter.ResumeLayout(false);
            this.gbFilter.PerformLayout();
            this.gbSessionOption.ResumeLayout(false);
            this.gbSessionOption.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Replaces the detail page with a fresh empty document, which discards every earlier
        /// message row. It adds an element carrying MyApp.BaseUrl, styles the body, and appends a
        /// table whose three header cells match the message row order: time, sender, content. It is
        /// called from SessionsForm_Load, for the clear-detail action, and after a closed-session
        /// search.
        /// </summary>
        private void ResetSessionDetail()
        {
            this.wbSessionDetail.LoadAboutBlank();
            // The document must be read again after the blank load, because the fields still point
            // at the previous page.
            this.detailDocument = this.wbSessionDetail.Document;
            // Takes the first element with this tag name. If there is none, parentNode is null and
            // appendChild throws.
            IHTMLDOMNode parentNode = (IHTMLDOMNode)this.detailDocument.getElementsByTagName(AppResources.ResourceStrings.GetString(54498)).item(0, 0);
            IHTMLElement element = this.detailDocument.createElement(AppResources.ResourceStrings.GetString(54510));
            element.setAttribute(AppResources.ResourceStrings.GetString(54522), MyApp.BaseUrl, 0);
            parentNode.appendChild((IHTMLDOMNode)element);
            this.detailWindow = (HTMLWindow2)this.detailDocument.parentWindow;
            this.detailBody = (HTMLBody)this.detailDocument.body;
            this.detailBody.style.margin = AppResources.ResourceStrings.GetString(54534);
            this.detailBody.style.padding = AppResources.ResourceStrings.GetString(54544);
            this.detailBody.style.border = AppResources.ResourceStrings.GetString(54554);
            this.detailBody.style.overflow = AppResources.ResourceStrings.GetString(54564);
            this.messageTable = (HTMLTable)this.detailDocument.createElement(AppResources.ResourceStrings.GetString(54576));
            this.messageTable.cellSpacing = 1;
            this.messageTable.cellPadding = 2;
            this.messageTable.style.fontSize = AppResources.ResourceStrings.GetString(54590);
            this.messageTable.style.width = AppResources.ResourceStrings.GetString(54600);
            this.messageTable.style.backgroundColor = AppResources.ResourceStrings.GetString(54612);
            // insertRow(-1) appends, so the header becomes row 0. Message rows rely on that when
            // they insert at index 1.
            this.headerRow = (HTMLTableRow)this.messageTable.insertRow(-1);
            this.currentCell = (HTMLTableCell)this.headerRow.insertCell(-1);
            this.currentCell.innerText = AppResources.ResourceStrings.GetString(54630);
            this.currentCell.style.width = AppResources.ResourceStrings.GetString(54642);
            this.currentCell = (HTMLTableCell)this.headerRow.insertCell(-1);
            this.currentCell.innerText = AppResources.ResourceStrings.GetString(54654);
            this.currentCell.style.width = AppResources.ResourceStrings.GetString(54666);
            this.currentCell = (HTMLTableCell)this.headerRow.insertCell(-1);
            this.currentCell.innerText = AppResources.ResourceStrings.GetString(54678);
            this.currentCell.style.width = AppResources.ResourceStrings.GetString(54696);
            // innerText is set first so the label is escaped; the extra resource markup is then
            // appended as raw HTML.
            this.currentCell.innerHTML = this.currentCell.innerHTML + AppResources.ResourceStrings.GetString(54710);
            this.detailBody.appendChild((IHTMLDOMNode)this.messageTable);
        }

        private void lvFreeSessions_DoubleClick(object sender, EventArgs e)
        {
            foreach (ListViewItem listViewItem in this.lvFreeSessions.SelectedItems)
            {
                SupportSession tag = (SupportSession)listViewItem.Tag;
            }
        }

        /// <summary>
        /// With MultiSelect off, this runs for at most one item, and not at all when the selection
        /// is cleared, which leaves tbInfo unchanged. It loads the session's messages, requests
        /// customer data by session id, and writes a summary to tbInfo. AppClient_AllEvent matches
        /// the customer-data reply against this session's id.
        /// </summary>
        private void lvFreeSessions_SelectedIndexChanged(object sender, EventArgs e)
        {
            foreach (ListViewItem listViewItem in this.lvFreeSessions.SelectedItems)
            {
                SupportSession tag = (SupportSession)listViewItem.Tag;
                MyApp.AppClient.LoadSessionMessages(tag.SessionId);
                MyApp.AppClient.PushCTSMessage(AppResources.ResourceStrings.GetString(54942), null, new string[2]
                {
          AppResources.ResourceStrings.GetString(54976),
          tag.SessionId.ToString()
                });
                StringBuilder stringBuilder = new StringBuilder();
                // Falls back to the raw AgentUserId when the agent is not in the dictionary;
                // departments below do the same with the id text.
                string agentName = tag.AgentUserId;
                SessionsForm.DropDownItem foundItem;
                if (this.agents.TryGetValue(agentName, out foundItem))
                    agentName = foundItem.Name;
                string departmentName = tag.DepartmentId.ToString();
                if (this.departments.TryGetValue(departmentName, out foundItem))
                    departmentName = foundItem.Name;
                // Each line is a resource label, the value and a resource terminator, in the order
                // agent, department, email, culture, browser and platform.
                stringBuilder.Append(AppResources.ResourceStrings.GetString(55010)).Append(agentName).Append(AppResources.ResourceStrings.GetString(55024));
                stringBuilder.Append(AppResources.ResourceStrings.GetString(55032)).Append(departmentName).Append(AppResources.ResourceStrings.GetString(55044));
                stringBuilder.Append(AppResources.ResourceStrings.GetString(55052)).Append(tag.Email).Append(AppResources.ResourceStrings.GetString(55072));
                stringBuilder.Append(AppResources.ResourceStrings.GetString(55080) + tag.Culture + AppResources.ResourceStrings.GetString(55094));
                stringBuilder.Append(AppResources.ResourceStrings.GetString(55102) + tag.Browser + AppResources.ResourceStrings.GetString(55118));
                stringBuilder.Append(AppResources.ResourceStrings.GetString(55126) + tag.Platform + AppResources.ResourceStrings.GetString(55140));
                this.tbInfo.Text = stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Opens a modal mail dialog for the selected session, prefilled with its email and a
        /// subject ending in its display name. The using block disposes the dialog once it closes.
        /// Nothing happens with no selection.
        /// </summary>
        private void bt4Mail_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem listViewItem in this.lvFreeSessions.SelectedItems)
            {
                SupportSession tag = (SupportSession)listViewItem.Tag;
                using (SendMailForm sendMailForm = new SendMailForm())
                {
                    sendMailForm.SendTo = tag.Email;
                    sendMailForm.Subject = AppResources.ResourceStrings.GetString(55148) + tag.DisplayName;
                    sendMailForm.ShowDialog(this);
                }
            }
        }

        /// <summary>
        /// Opens the customer data dialog for the selected session as a modal window and disposes
        /// it when it closes.
        /// </summary>
        private void bt4Note_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem listViewItem in this.lvFreeSessions.SelectedItems)
            {
                SupportSession tag = (SupportSession)listViewItem.Tag;
                using (CustomerDataForm customerDataForm = new CustomerDataForm())
                {
                    customerDataForm.LoadSession(tag);
                    customerDataForm.ShowDialog(this);
                }
            }
        }

        /// <summary>
        /// Sends the query without confirmation and leaves the current list alone. The list is
        /// emptied only by the clear action in AppClient_AllEvent or by btFindClosed_Click.
        /// </summary>
        private void btFind_Click(object sender, EventArgs e)
        {
            string beginDate = this.dpBegin.Value.ToString(AppResources.ResourceStrings.GetString(55158));
            string endDate = this.dpEnd.Value.ToString(AppResources.ResourceStrings.GetString(55182));
            string agentId = ((SessionsForm.DropDownItem)this.cbAgent.SelectedItem).Id;
            string departmentId = ((SessionsForm.DropDownItem)this.cbDepartment.SelectedItem).Id;
            string search = this.tbSearch.Text.Trim();
            string location = this.tbLocation.Text.Trim();
            string ipAddress = this.tbIpAddress.Text.Trim();
            string clientName = this.tbClientName.Text.Trim();
            MyApp.AppClient.PushCTSMessage(AppResources.ResourceStrings.GetString(55206), null, new string[9]
      {
        AppResources.ResourceStrings.GetString(55240),
        beginDate,
        endDate,
        agentId,
        departmentId,
        search,
        location,
        ipAddress,
        clientName
      });
        }

        /// <summary>
        /// Order matters: the detail page exists before the AllEvent subscription, so early message
        /// events have a table to write into. The default range starts at midnight seven days ago.
        /// Unsubscribing on Disposed with a new delegate works because delegates compare equal by
        /// target and method.
        /// </summary>
        private void SessionsForm_Load(object sender, EventArgs e)
        {
            this.ResetSessionDetail();
            this.dpBegin.Value = DateTime.Now.Date.AddDays(-7.0);
            MyApp.AppClient.AllEvent += new ChatEventHandler(this.AppClient_AllEvent);
            this.Disposed += new EventHandler(this.SessionsForm_Disposed);
            XmlDocument xmlDocument = new XmlDocument();
            // LoadXml throws if LastDepartmentXml is null or not well-formed, which aborts the
            // rest of loading.
            xmlDocument.LoadXml(MyApp.AppClient.LastDepartmentXml);
            foreach (XmlElement xmlElement in xmlDocument.SelectNodes(AppResources.ResourceStrings.GetString(55282)))
            {
                SessionsForm.DropDownItem dropDownItem1 = new SessionsForm.DropDownItem();
                dropDownItem1.Id = xmlElement.GetAttribute(AppResources.ResourceStrings.GetString(55300));
                dropDownItem1.Name = xmlElement.GetAttribute(AppResources.ResourceStrings.GetString(55316));
                this.agents[dropDownItem1.Id] = dropDownItem1;
            }
            foreach (XmlElement xmlElement in xmlDocument.SelectNodes(AppResources.ResourceStrings.GetString(55328)))
            {
                SessionsForm.DropDownItem dropDownItem1 = new SessionsForm.DropDownItem();
                dropDownItem1.Id = xmlElement.GetAttribute(AppResources.ResourceStrings.GetString(55356));
                dropDownItem1.Name = xmlElement.GetAttribute(AppResources.ResourceStrings.GetString(55384));
                this.departments[dropDownItem1.Id] = dropDownItem1;
            }
            // One placeholder with only a Name (Id null) is shared by both combo boxes as item 0.
            // Selecting index 0 therefore means no agent or department filter value.
            SessionsForm.DropDownItem dropDownItem = new SessionsForm.DropDownItem();
            dropDownItem.Name = AppResources.ResourceStrings.GetString(55396);
            this.cbAgent.Items.Add(dropDownItem);
            foreach (SessionsForm.DropDownItem dropDownItem1 in this.agents.Values)
                this.cbAgent.Items.Add(dropDownItem1);
            this.cbAgent.SelectedIndex = 0;
            this.cbDepartment.Items.Add(dropDownItem);
            foreach (SessionsForm.DropDownItem dropDownItem1 in this.departments.Values)
                this.cbDepartment.Items.Add(dropDownItem1);
            this.cbDepartment.SelectedIndex = 0;
        }

        /// <summary>
        /// Index 0 requires SessionsForm_Load to have filled cbAgent; on an empty list, setting it
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public void SetAdminMode()
        {
            this.cbAgent.Enabled = true;
            this.cbAgent.SelectedIndex = 0;
            this.btFindClosed.Visible = true;
        }

        /// <summary>
        /// Locks the agent filter to the first item whose Id IsMyInfo accepts; the placeholder's
        /// null Id is also passed to it. If nothing matches, the selection stays at -1.
        /// </summary>
        public void SetAgentMode()
        {
            this.cbAgent.SelectedIndex = -1;
            this.cbAgent.Enabled = false;
            foreach (SessionsForm.DropDownItem dropDownItem in this.cbAgent.Items)
            {
                if (MyApp.AppClient.IsMyInfo(dropDownItem.Id))
                {
                    this.cbAgent.SelectedItem = dropDownItem;
                    break;
                }
            }
            this.btFindClosed.Visible = false;
        }

        /// <summary>
        /// Removes the AllEvent handler so AppClient no longer keeps the form alive or calls into
        /// its disposed controls.
        /// </summary>
        private void SessionsForm_Disposed(object sender, EventArgs e)
        {
            MyApp.AppClient.AllEvent -= new ChatEventHandler(this.AppClient_AllEvent);
        }

        /// <summary>
        /// Combo box entry. With no DisplayMember set, the ComboBox shows ToString, which is the
        /// Name. Id is the value sent in queries and used as the dictionary key.
        /// </summary>
        public class DropDownItem
        {
            private string id;
            private string name;

            public override string ToString()
            {
                return this.name;
            }

            public string Id
            {
                get
                {
                    return this.id;
                }
                set
                {
                    this.id = value;
                }
            }

            public string Name
            {
                get
                {
                    return this.name;
                }
                set
                {
                    this.name = value;
                }
            }
        }
    }
}
