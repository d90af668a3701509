/*
 * A dialog for composing a mail with recipient, sender, subject and body fields, exposed through
 * the Content, SendTo and Subject properties. On load, the sender box is filled from the
 * "userEmail" entry of the client's private properties. Send checks the fields and pushes a
 * "SendEmail" message through MyApp.AppClient, then closes with OK. The other button builds a
 * mailto URI instead and hands it to the shell.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
namespace LiveSupport.Forms
{
    using LiveSupport.Properties;

    public partial class SendMailForm : Form
    {
        public SendMailForm()
        {
            InitializeComponent();
            Localizer.Instance.Register(this);
        }

        #region Public Properties
        public string Content
        {
            get { return tbBody.Text; }
            set { tbBody.Text = value; }
        }
        public string SendTo
        {
            get { return tbSendTo.Text; }
            set { tbSendTo.Text = value; }
        }
        public string Subject
        {
            get { return tbSubject.Text; }
            set { tbSubject.Text = value; }
        }
        #endregion

        #region Event Handlers
        private void cmdSend_Click(object sender, EventArgs e)
        {
            // Trim makes a whitespace-only field count as empty. The checks run in order to,
            // subject, body; only the first blank field is reported and focused, and nothing is
            // sent.
            if (tbSendTo.Text.Trim().Length == 0)
            {
                MyApp.Alert(this, Resources.strToAddressNotSpecified, Resources.strSendErrorCaption);
                tbSendTo.Focus();
            }
            else if (tbSubject.Text.Trim().Length == 0)
            {
                MyApp.Alert(this, Resources.strSubjectNotSpecified, Resources.strSendErrorCaption);
                tbSubject.Focus();
            }
            else if (tbBody.Text.Trim().Length == 0)
            {
                MyApp.Alert(this, Resources.strMailBodyIsEmpty, Resources.strSendErrorCaption);
                tbBody.Focus();
            }
            else
            {
                // The argument order is user id, from address, to, subject, body; any receiver of
                // "SendEmail" reads them by position, so reordering breaks it.
                MyApp.AppClient.PushCTSMessage("SendEmail", null, new String[] { MyApp.AppClient.MyInfo.UserId, tbFromAddress.Text, SendTo, Subject, Content });
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void SendMailForm_Load(object sender, EventArgs e)
        {
            tbFromAddress.Text = MyApp.AppClient.MyInfo.PrivateProperties["userEmail"];
            tbBody.Text = Content;
            tbSubject.Text = Subject;
        }

        private void cmdStartNow_Click(object sender, EventArgs e)
        {
            // Subject and body are percent-encoded so spaces and '&' keep the query intact, e.g.
            // "Hi there" becomes "Hi%20there"; the address is inserted as typed.
            Process.Start("mailto:" + SendTo + "?subject=" + Uri.EscapeDataString(Subject) + "&body=" + Uri.EscapeDataString(this.Content));

        }
        #endregion

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
