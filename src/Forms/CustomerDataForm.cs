/*
 * Shows the notes of one customer at a time, with userId holding the current id. LoadCustomer and
 * LoadSession set that id and send a load command. Replies arrive on the app client's AllEvent.
 * They are accepted only when their second item matches userId, and the XML in them replaces the
 * whole list. Adding a note only sends a command, so the list changes only when a matching reply
 * arrives.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LiveSupport.Forms
{
    /// <summary>
    /// 客户备注：列出一位客户的全部备注（时间、客服、内容），并可添加新备注。
    /// 备注经 "CrmNote" 命令加载和添加，服务器以 "eCRM.CustomerNote" [动作, 客户 UserId, 备注 XML] 回复。
    /// </summary>
    public class CustomerDataForm : Form
    {
        private ListView lvNotes;
        private ColumnHeader colTime;
        private ColumnHeader colAgent;
        private ColumnHeader colText;
        private Label lblNew;
        private TextBox tbNote;
        private Button btnAdd;
        private Button btnClose;

        private string userId;

        public CustomerDataForm()
        {
            InitializeComponent();
            // Add stays disabled until a customer with a non-empty id is loaded.
            this.btnAdd.Enabled = false;
            MyApp.AppClient.AllEvent += OnAppClientEvent;
            // The handler is removed on dispose, so the app-wide client stops calling into a
            // closed form.
            this.Disposed += delegate
            {
                MyApp.AppClient.AllEvent -= OnAppClientEvent;
            };
        }

        /// <summary>
        /// 显示此客户的备注。
        /// </summary>
        public CustomerDataForm LoadCustomer(ChatCustomer customer)
        {
            if (customer != null)
            {
                LoadNotes(customer.UserId, customer.DisplayName);
            }
            // Returning the form allows chaining, e.g. new
            // CustomerDataForm().LoadCustomer(c).ShowDialog().
            return this;
        }

        /// <summary>
        /// 显示此会话客户（CustomerId）的备注。
        /// </summary>
        public CustomerDataForm LoadSession(SupportSession session)
        {
            if (session != null)
            {
                LoadNotes(session.CustomerId, session.DisplayName);
            }
            return this;
        }

        private void LoadNotes(string id, string name)
        {
            // Replies are filtered on this id, so a late reply for a customer shown earlier is
            // ignored.
            this.userId = id;
            this.Text = "客户备注 - " + (string.IsNullOrEmpty(name) ? id : name);
            this.lvNotes.Items.Clear();
            // An empty id leaves the list empty, keeps Add disabled and sends no request.
            this.btnAdd.Enabled = !string.IsNullOrEmpty(id);
            if (!string.IsNullOrEmpty(id))
            {
                MyApp.AppClient.PushCTSMessage("CrmNote", null, "加载", id);
            }
        }

        private void OnAppClientEvent(string type, string name, object data, object from, object to)
        {
            if (type != "eCRM" || name != "CustomerNote")
            {
                return;
            }
            string[] reply = data as string[];
            // At least three items are needed: action, id and XML. The action in reply[0] is not
            // checked, so any matching reply rebuilds the list.
            if (reply == null || reply.Length < 3 || string.IsNullOrEmpty(this.userId)
                || !string.Equals(reply[1], this.userId, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            CustomerData notes = new CustomerData();
            notes.FromXml(reply[2]);
            this.lvNotes.BeginUpdate();
            this.lvNotes.Items.Clear();
            foreach (CustomerData.NoteRow row in notes.Note.Rows)
            {
                // A time of DateTime.MinValue shows as a blank cell; any other time shows as
                // yyyy-MM-dd HH:mm.
                ListViewItem item = new ListViewItem(row.NoteTime == DateTime.MinValue ? "" : row.NoteTime.ToString("yyyy-MM-dd HH:mm"));
                item.SubItems.Add(row.AgentName);
                item.SubItems.Add(row.NoteText);
                item.ToolTipText = row.NoteText;
                this.lvNotes.Items.Add(item);
            }
            this.lvNotes.EndUpdate();
            // Scrolls to the last row, the last one in the reply.
            if (this.lvNotes.Items.Count > 0)
            {
                this.lvNotes.EnsureVisible(this.lvNotes.Items.Count - 1);
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            string text = this.tbNote.Text.Trim();
            if (text.Length == 0 || string.IsNullOrEmpty(this.userId))
            {
                this.tbNote.Focus();
                return;
            }
            // The trimmed text is sent and the box is cleared at once, without waiting for a
            // reply.
            MyApp.AppClient.PushCTSMessage("CrmNote", null, "添加", this.userId, text);
            this.tbNote.Clear();
            this.tbNote.Focus();
        }

        private void InitializeComponent()
        {
            this.lvNotes = new ListView();
            this.colTime = new ColumnHeader();
            this.colAgent = new ColumnHeader();
            this.colText = new ColumnHeader();
            this.lblNew = new Label();
            this.tbNote = new TextBox();
            this.btnAdd = new Button();
            this.btnClose = new Button();
            this.SuspendLayout();
            // 
            // lvNotes
            // 
            this.lvNotes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lvNotes.Columns.AddRange(new ColumnHeader[] { this.colTime, this.colAgent, this.colText });
            this.lvNotes.FullRowSelect = true;
            this.lvNotes.GridLines = true;
            this.lvNotes.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.lvNotes.HideSelection = false;
            this.lvNotes.Location = new Point(12, 12);
            this.lvNotes.MultiSelect = false;
            this.lvNotes.Name = "lvNotes";
            this.lvNotes.ShowItemToolTips = true;
            this.lvNotes.Size = new Size(476, 230);
            this.lvNotes.TabIndex = 0;
            this.lvNotes.UseCompatibleStateImageBehavior = false;
            this.lvNotes.View = View.Details;
            // 
            // colTime
            // 
            this.colTime.Text = "时间";
            this.colTime.Width = 110;
            // 
            // colAgent
            // 
            this.colAgent.Text = "客服";
            this.colAgent.Width = 80;
            // 
            // colText
            // 
            this.colText.Text = "备注";
            this.colText.Width = 280;
            // 
            // lblNew
            // 
            this.lblNew.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lblNew.AutoSize = true;
            this.lblNew.Location = new Point(12, 252);
            this.lblNew.Name = "lblNew";
            this.lblNew.TabIndex = 1;
            this.lblNew.Text = "添加备注：";
            // 
            // tbNote
            // 
            this.tbNote.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tbNote.Location = new Point(12, 270);
            this.tbNote.Multiline = true;
            this.tbNote.Name = "tbNote";
            this.tbNote.ScrollBars = ScrollBars.Vertical;
            this.tbNote.Size = new Size(476, 60);
            this.tbNote.TabIndex = 2;
            // 
            // btnAdd
            // 
            this.btnAdd.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnAdd.Location = new Point(332, 340);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new Size(75, 23);
            this.btnAdd.TabIndex = 3;
            this.btnAdd.Text = "添加";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Location = new Point(413, 340);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 23);
            this.btnClose.TabIndex = 4;
            this.btnClose.Text = "关闭";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // CustomerDataForm
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(500, 375);
            this.Controls.Add(this.lvNotes);
            this.Controls.Add(this.lblNew);
            this.Controls.Add(this.tbNote);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnClose);
            this.MinimizeBox = false;
            this.MinimumSize = new Size(360, 300);
            this.Name = "CustomerDataForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "客户备注";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
