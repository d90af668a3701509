/*
 * Borderless toast that shows without taking focus, placed at the lower right of the primary work
 * area, with a bold title, a message, a close mark and a hidden button for callers to set up. Its
 * visibility follows its position, label clicks count as clicks on the form, and the close mark
 * only raises HideEvent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LiveSupport
{
    /// <summary>
    /// 气泡提示窗口：屏幕右下角的标题、内容和一个可选按钮。NotifyIconManager 负责淡入，
    /// 并把 Left/Top 取负值来隐藏它、取正值来重新显示它。
    /// </summary>
    public class NotifyForm : Form
    {
        private Label lblTitle;
        private Label lblMessage;
        private Label lblClose;
        private Button button;

        /// <summary>
        /// 用户点了关闭。
        /// </summary>
        public event EventHandler HideEvent;

        public NotifyForm()
        {
            InitializeComponent();
            // Starts in the lower right corner of the work area, at positive coordinates.
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            // InitializeComponent must run first so Width and Height are 262x110; a 1920x1040 work
            // area gives (1650, 922), and Math.Max keeps each coordinate at 0 or more.
            this.Location = new Point(Math.Max(0, area.Right - this.Width - 8), Math.Max(0, area.Bottom - this.Height - 8));
        }

        /// <summary>
        /// 按钮（默认隐藏）。
        /// </summary>
        public Button Button
        {
            get { return button; }
        }

        public string Title
        {
            set { lblTitle.Text = value; }
        }

        public string Message
        {
            set { lblMessage.Text = value; }
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            // The owner hides the toast by moving it to negative coordinates. Window managers may
            // keep a window on screen, so the toast is also hidden while it is off screen and shown
            // again when it comes back.
            if (!IsHandleCreated || IsDisposed)
            {
                // The constructor's Location assignment arrives here before any handle exists;
                // without this return the form would make itself visible there.
                return;
            }
            bool onScreen = Left >= 0 && Top >= 0;
            if (onScreen != Visible)
            {
                Visible = onScreen;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Subtracting one keeps the 1-pixel border inside the client area, from (0,0) to
            // (261,109).
            e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
        }

        private void Child_Click(object sender, EventArgs e)
        {
            OnClick(e);
        }

        private void lblClose_Click(object sender, EventArgs e)
        {
            if (HideEvent != null)
            {
                HideEvent(this, e);
            }
        }

        private void InitializeComponent()
        {
            this.lblTitle = new Label();
            this.lblMessage = new Label();
            this.lblClose = new Label();
            this.button = new Button();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Font = new Font(this.Font, FontStyle.Bold);
            this.lblTitle.Location = new Point(8, 6);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new Size(226, 18);
            this.lblTitle.Click += new EventHandler(this.Child_Click);
            // 
            // lblClose
            // 
            this.lblClose.Cursor = Cursors.Hand;
            this.lblClose.Location = new Point(238, 4);
            this.lblClose.Name = "lblClose";
            this.lblClose.Size = new Size(16, 18);
            this.lblClose.Text = "×";
            this.lblClose.TextAlign = ContentAlignment.MiddleCenter;
            this.lblClose.Click += new EventHandler(this.lblClose_Click);
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new Point(8, 28);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new Size(246, 52);
            this.lblMessage.Click += new EventHandler(this.Child_Click);
            // 
            // button
            // 
            this.button.Location = new Point(174, 82);
            this.button.Name = "button";
            this.button.Size = new Size(80, 23);
            this.button.UseVisualStyleBackColor = true;
            this.button.Visible = false;
            // 
            // NotifyForm
            // 
            this.BackColor = Color.FromArgb(255, 255, 225);
            this.ClientSize = new Size(262, 110);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lblClose);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.button);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "NotifyForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.ResumeLayout(false);
        }
    }
}
