/*
 * An empty dialog holding only a Close button anchored bottom-right. As the CancelButton with
 * DialogResult.Cancel, both that button and Esc close the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LiveSupport.Management
{
    /// <summary>
    /// “服务统计”对话框。主菜单中的入口被隐藏，这里只有一个空窗口。
    /// </summary>
    public class MonitorServerStatusForm : Form
    {
        private Button btnClose;

        public MonitorServerStatusForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.btnClose = new Button();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Location = new Point(213, 126);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 23);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "关闭";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // MonitorServerStatusForm
            // 
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(300, 161);
            this.Controls.Add(this.btnClose);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MonitorServerStatusForm";
            this.ShowInTaskbar = false;
            this.Text = "服务统计";
            this.ResumeLayout(false);
        }
    }
}
