/*
 * A dialog that collects announcement text and sends it through MyApp.AppClient. The publish
 * button has no DialogResult, so btnOK_Click decides whether the dialog closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LiveSupport.Management
{
    /// <summary>
    /// “发布通知公告”对话框：输入公告文字，确定后通过 ChatClient.SendAnnouncement 发出。
    /// </summary>
    public class SendAnnouncementForm : Form
    {
        private Label lblText;
        private TextBox txtText;
        private Button btnOK;
        private Button btnCancel;

        public SendAnnouncementForm()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The trimmed text is both what is checked and what is sent. Blank input shows an
            // alert and leaves the dialog open.
            string text = txtText.Text.Trim();
            if (text.Length == 0)
            {
                MyApp.Alert(this, "请输入公告内容。", this.Text);
                txtText.Focus();
                return;
            }
            // Line breaks become <br/> in the HTML form of the announcement.
            string html = MyUtility.HtmlEncode(text.Replace("\r\n", "\n"));
            // The announcement goes out in two forms: the trimmed plain text, and the HTML-encoded
            // copy with CRLF folded to LF.
            MyApp.AppClient.SendAnnouncement(text, html);
            // DialogResult is set only after the send call returns, which closes the modal dialog.
            this.DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.lblText = new Label();
            this.txtText = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblText
            // 
            this.lblText.AutoSize = true;
            this.lblText.Location = new Point(12, 12);
            this.lblText.Name = "lblText";
            this.lblText.Text = "公告内容：";
            // 
            // txtText
            // 
            this.txtText.AcceptsReturn = true;
            this.txtText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtText.Location = new Point(12, 32);
            this.txtText.Multiline = true;
            this.txtText.Name = "txtText";
            this.txtText.ScrollBars = ScrollBars.Vertical;
            this.txtText.Size = new Size(376, 150);
            this.txtText.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.Location = new Point(232, 192);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "发布";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(313, 192);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // SendAnnouncementForm
            // 
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(400, 227);
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.txtText);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SendAnnouncementForm";
            this.ShowInTaskbar = false;
            this.Text = "发布通知公告";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
