/*
 * Builds a four-pane workspace. The designer code puts two horizontal split containers inside the
 * two halves of the main split, and the panes stay empty until the control loads. On Load,
 * InitLayout schedules TimerElapsed, which creates a hidden notification list and wraps four
 * content controls in themed task boxes using Layout_Task_Box.
 */
using SteepValley.Windows.Forms.ThemedControls;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using LiveSupport.Controls;

namespace LiveSupport
{
    public class MainLayout : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.SplitContainer splitContainerMain;
        private System.Windows.Forms.SplitContainer splitContainerHorz;
        private System.Windows.Forms.SplitContainer splitContainerVert;
        /// <summary>
        /// These header titles are read only when TimerElapsed builds the task boxes, so a change
        /// made before then shows in the header and a later change is not applied here.
        /// </summary>
        public string ConversationTitle;
        public string CustomerTitle;
        public string DepartmentTitle;
        public string RequestTitle;
        
        public MainLayout()
        {
            ConversationTitle = "Conversation";
            CustomerTitle = "Customer";
            DepartmentTitle = "Department";
            RequestTitle = "Request";
            InitializeComponent();
            Localizer.Instance.Register(this);
        }

        /// <summary>
        /// Puts a themed task box into the panel and the child inside that box, and uses the main
        /// form's icon when icon is null. Both are anchored on all four sides so they stretch when
        /// a splitter moves.
        /// </summary>
        private void Layout_Task_Box(Control panel, Control child, string title, Icon icon)
        {
            XPTaskBox xpBox = new XPTaskBox();
            xpBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            xpBox.Left = 0;
            xpBox.Width = panel.ClientSize.Width;
            // For a 258x240 panel, the box spans y from -7 to 240 (Height 247), and the child sits
            // at (8,45) with Width 242 and Height 240 - 45 + 5 = 200.
            xpBox.Top = -7;
            xpBox.Height = panel.ClientSize.Height - xpBox.Top;
            xpBox.Icon = icon ?? MyApp.MainForm.Icon;
            xpBox.HeaderText = title;
            xpBox.Theme = ThemeStyle.OfficeXP;
            panel.Controls.Add(xpBox);

            child.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            child.Left = 8;
            child.Top = 45;
            child.Width = panel.ClientSize.Width - child.Left - 8;
            child.Height = panel.ClientSize.Height - child.Top+5;
            xpBox.Controls.Add(child);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.splitContainerMain = new System.Windows.Forms.SplitContainer();
			this.splitContainerHorz = new System.Windows.Forms.SplitContainer();
			this.splitContainerVert = new System.Windows.Forms.SplitContainer();
			this.splitContainerMain.Panel2.SuspendLayout();
			this.splitContainerMain.SuspendLayout();
			this.splitContainerHorz.SuspendLayout();
			this.splitContainerVert.SuspendLayout();
			this.SuspendLayout();
			this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainerMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainerMain.Location = new System.Drawing.Point(4, 4);
			this.splitContainerMain.Name = "splitMain";
			this.splitContainerMain.Panel1.Controls.Add(this.splitContainerHorz);
			this.splitContainerMain.Panel2.Controls.Add(this.splitContainerVert);
			this.splitContainerMain.Size = new System.Drawing.Size(638, 495);
			this.splitContainerMain.SplitterDistance = 258;
			this.splitContainerMain.TabIndex = 0;
			this.splitContainerHorz.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainerHorz.Location = new System.Drawing.Point(0, 0);
			this.splitContainerHorz.Name = "splitHorz";
			this.splitContainerHorz.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.splitContainerHorz.Size = new System.Drawing.Size(258, 495);
			this.splitContainerHorz.SplitterDistance = 240;
			this.splitContainerHorz.TabIndex = 0;
			this.splitContainerVert.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainerVert.Location = new System.Drawing.Point(0, 0);
			this.splitContainerVert.Name = "splitVert";
			this.splitContainerVert.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.splitContainerVert.Size = new System.Drawing.Size(376, 495);
			this.splitContainerVert.SplitterDistance = 240;
			this.splitContainerVert.TabIndex = 0;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.splitContainerMain);
			this.Name = "MainLayout";
			this.Padding = new System.Windows.Forms.Padding(4);
			this.Size = new System.Drawing.Size(646, 503);
			this.Load += new System.EventHandler(this.InitLayout);
			this.splitContainerMain.Panel1.ResumeLayout(false);
			this.splitContainerMain.Panel2.ResumeLayout(false);
			this.splitContainerMain.ResumeLayout(false);
			this.splitContainerHorz.ResumeLayout(false);
			this.splitContainerVert.ResumeLayout(false);
			this.ResumeLayout(false);
		}
        #endregion

        private void TimerElapsed()
        {
            MyNotifyList notify = new MyNotifyList();
            this.Controls.Add(notify);
            // Reading Handle forces the window handle to be created while the list is still
            // visible; it is hidden only afterwards.
            IntPtr dummy = notify.Handle;
            notify.Visible = false;

            MyAgentTree tree = new MyAgentTree();

            Layout_Task_Box(splitContainerHorz.Panel1, tree, DepartmentTitle, Properties.Resources.task_da);
            Layout_Task_Box(splitContainerHorz.Panel2, new MyVisitorQueue(), RequestTitle, Properties.Resources.task_rq);
            Layout_Task_Box(splitContainerVert.Panel1, new MyCustomerList(), CustomerTitle, Properties.Resources.task_cl);
            Layout_Task_Box(splitContainerVert.Panel2, new MyChatTabGroup(), ConversationTitle, Properties.Resources.task_cs);

            tree.Focus();
        }

        private void InitLayout(object sender, EventArgs e)
        {
            // The handler only passes TimerElapsed to AsyncManager.SetTimeout with a 400 ms delay,
            // so the panes are built after Load returns.
            AsyncManager.SetTimeout(TimeSpan.FromMilliseconds(400), new Callback(TimerElapsed));
        }
    }
}
