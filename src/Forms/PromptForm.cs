/*
 * Modal input dialog. The caller sets Message, fills Items and, after ShowDialog returns OK, reads
 * Value. The buttons set DialogResult, and Enter and Esc map to OK and Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LiveSupport.Forms
{
    /// <summary>
    /// 输入对话框：一行提示和一个可编辑的下拉框，下拉项为建议值。
    /// </summary>
    public class PromptForm : Form
    {
        private Label lblMessage;
        private ComboBox cbValue;
        private Button btnOK;
        private Button btnCancel;

        public PromptForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 提示信息。
        /// </summary>
        public string Message
        {
            set { lblMessage.Text = value; }
        }

        /// <summary>
        /// 输入的值。
        /// </summary>
        public string Value
        {
            // This is the combo's editable text, so typed text that is not in Items is returned
            // too.
            get { return cbValue.Text; }
            set { cbValue.Text = value; }
        }

        /// <summary>
        /// 建议值列表。
        /// </summary>
        public ComboBox.ObjectCollection Items
        {
            get { return cbValue.Items; }
        }

        private void InitializeComponent()
        {
            this.lblMessage = new Label();
            this.cbValue = new ComboBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.AutoSize = false;
            this.lblMessage.Location = new Point(12, 12);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new Size(296, 36);
            this.lblMessage.TabIndex = 0;
            // 
            // cbValue
            // 
            this.cbValue.DropDownStyle = ComboBoxStyle.DropDown;
            this.cbValue.Location = new Point(12, 52);
            this.cbValue.Name = "cbValue";
            this.cbValue.Size = new Size(296, 20);
            this.cbValue.TabIndex = 1;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(152, 86);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(233, 86);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // PromptForm
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(320, 121);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.cbValue);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PromptForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
