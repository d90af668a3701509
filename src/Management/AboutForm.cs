/*
 * A modal About dialog. After InitializeComponent, the constructor fills in the caption and labels
 * from Program.ProductName and the executing assembly's version.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace LiveSupport.Management
{
    /// <summary>
    /// “关于”对话框：产品名称与程序版本。
    /// </summary>
    public class AboutForm : Form
    {
        private Label lblProduct;
        private Label lblVersion;
        private Button btnOK;

        public AboutForm()
        {
            InitializeComponent();
            this.Text = "关于 " + Program.ProductName;
            this.lblProduct.Text = Program.ProductName;
            this.lblVersion.Text = "版本 " + Assembly.GetExecutingAssembly().GetName().Version;
        }

        private void InitializeComponent()
        {
            this.lblProduct = new Label();
            this.lblVersion = new Label();
            this.btnOK = new Button();
            this.SuspendLayout();
            // 
            // lblProduct
            // 
            this.lblProduct.Font = new Font(this.Font.FontFamily, 12F, FontStyle.Bold);
            this.lblProduct.Location = new Point(12, 16);
            this.lblProduct.Name = "lblProduct";
            this.lblProduct.Size = new Size(276, 24);
            this.lblProduct.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new Point(12, 48);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new Size(276, 20);
            this.lblVersion.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(112, 82);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // AboutForm
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnOK;
            this.ClientSize = new Size(300, 117);
            this.Controls.Add(this.lblProduct);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
