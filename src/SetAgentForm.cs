/*
 * Dialog for one agent's maximum number of simultaneous chats. SetAgent must run before the dialog
 * is shown: it stores the user id that OK sends the new limit for and fills the box with the
 * current value. OK closes only after the trimmed text parses as an integer; Cancel closes without
 * sending anything.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LiveSupport
{
    public class SetAgentForm : CSharpWin.DialogSkinForm
    {
        private Button btnOK;
        private Button btnCancel;
        private IContainer components;
        private GroupBox grpMaxCount;
        private Label lblMaxCount;
        private TextBox txtMaxCount;
        private String name;
        private String userid;

        public SetAgentForm()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, EventArgs e)
       {
            this.Close();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            int num;
            // Any Int32 passes, zero and negatives included; for example " 2 " gives 2, while
            // "2.5" or an empty box shows the message.
            if (!int.TryParse(txtMaxCount.Text.Trim() , out num))
            {
                MessageBox.Show("请输入正确的数值");
                txtMaxCount.Focus();
            }
            else
            {
                // The limit is sent as a public agent property under the key "MaxCustomers", the
                // same key SetAgent reads back and MyApp.CanHandleMoreCustomer checks.
                MyApp.AppClient.SetAgentPublicProperty(userid, "MaxCustomers", num.ToString());
                this.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SetAgentForm));
            this.grpMaxCount = new GroupBox();
            txtMaxCount = new TextBox();
            lblMaxCount = new Label();
            btnCancel = new Button();
            btnOK = new Button();
            grpMaxCount.SuspendLayout();
            base.SuspendLayout();
            grpMaxCount.Controls.Add(this.txtMaxCount);
            grpMaxCount.Controls.Add(this.lblMaxCount);
            grpMaxCount.ForeColor = Color.White;
            grpMaxCount.Location = new Point(9, 0x1f);
            grpMaxCount.Name = "grpMaxCount";
            grpMaxCount.Size = new Size(0x196, 0x67);
            grpMaxCount.TabIndex = 0;
            grpMaxCount.TabStop = false;
            grpMaxCount.Text = "设置最大聊天数";
            txtMaxCount.Location = new Point(10, 0x25);
            txtMaxCount.Name = "txtMaxCount";
            txtMaxCount.Size = new Size(100, 0x15);
            txtMaxCount.TabIndex = 1;
            lblMaxCount.AutoSize = true;
            lblMaxCount.Location = new Point(7, 20);
            lblMaxCount.Name = "lblMaxCount";
            lblMaxCount.Size = new Size(0x173, 12);
            lblMaxCount.TabIndex = 0;
            lblMaxCount.Text = "由于网络经常出现延迟,需要处理的会话请不要超过3个。建议2个为佳";
            btnCancel.ForeColor = Color.Black;
            btnCancel.Location = new Point(0x106, 0x91);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(0x4b, 0x17);
            btnCancel.TabIndex = 1;
            btnCancel.Text = "取消(&C)";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(this.btnCancel_Click);
            btnOK.ForeColor = Color.Black;
            btnOK.Location = new Point(0x157, 0x91);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(0x4b, 0x17);
            btnOK.TabIndex = 2;
            btnOK.Text = "确定(&O)";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += new EventHandler(this.btnOK_Click);

            base.ClientSize = new Size(0x1af, 0xb6);
            base.Controls.Add(this.btnOK);
            base.Controls.Add(this.btnCancel);
            base.Controls.Add(this.grpMaxCount);
            base.Icon = (Icon)resources.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "SetAgentForm";
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "设置坐席";
            grpMaxCount.ResumeLayout(false);
            grpMaxCount.PerformLayout();
            base.ResumeLayout(false);
        }

        public void SetAgent(string userid, String agentname)
        {
            this.userid = userid;
            this.name = agentname;
            // When no user is found the box keeps whatever text it had.
            ChatUser user = MyApp.AppClient.FindUser(userid);
            if (user != null)
            {
                txtMaxCount.Text = user.PublicProperties["MaxCustomers"];
            }
        }
    }
}
