/*
 * A status bar control, docked at the bottom of the main window, shows the agent's connection
 * state and display name. It also shows how many visitors are browsing and how many feedbacks have
 * no CommentBy. Once loaded at runtime it subscribes handleEvents to the client's AllEvent stream
 * and unsubscribes when disposed. Each handled event type routes to one refresh method that
 * rereads state from MyApp.AppClient and rewrites a button's text or colour. The refresh methods
 * rebuild from menu texts captured in the Load handler, so they must not run before it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LiveSupport.Controls
{
    public class MyMainStatus: UserControl
    {
        private System.Windows.Forms.ToolStripButton myInfo;
        private System.Windows.Forms.ToolStripButton connect;
        private System.Windows.Forms.ToolStripButton read;
        private System.Windows.Forms.ToolStripButton visitors;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Passed to MyApp.Confirm as message and title before disconnecting; public so they can be
        /// replaced after construction.
        /// </summary>
        public string DisconnectMessage;
        public string DisconnectTitle;

        /// <summary>
        /// The read button's text as captured at load, the base onto which refreshFeedbackCount
        /// appends the count.
        /// </summary>
        private string feedbacksMenuText;

        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStrip myToolStrip;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;

        /// <summary>
        /// The visitors button's text as captured at load, still holding the &lt;&lt;0&gt;&gt;
        /// marker that refreshCustomerCount replaces.
        /// </summary>
        private string customersMenuText;

        public MyMainStatus(): base()
        {
            this.DisconnectMessage = "msg_DisconnectConfirm";
            this.DisconnectTitle = "msg_DisconnectTitle";

            // Sets base.Dock rather than this.Dock because the override also docks statusStrip1,
            // which is still null until InitializeComponent runs.
            base.Dock = DockStyle.Bottom;
            this.AutoSize = true;
            this.InitializeComponent();

            Localizer.Instance.Register(this);

            // this is a hack not to show the tool bar at the left
            myToolStrip.Visible = false;
        }

        #region Handle Events
        /// <summary>
        /// Only the type is examined. Each matching type triggers one refresh that rebuilds its
        /// item from the client's current state rather than from the event's data.
        /// </summary>
        private void handleEvents(string type, string msg, object data, object user, object ap)
        {
            if (type == ChatEvent.TYPE_USER_JOINED)
            {
                this.refreshMyDisplayName();
            }

            //other agents and customers status
            if (type == ChatEvent.TYPE_CUSTOMER_JOINED)
            {
                this.refreshCustomerCount();
            }

            if (type == ChatEvent.TYPE_CONNECTED)
            {
                this.refreshMyStatus();
            }

            // Either type means the feedback list may have changed, so the count of feedbacks
            // without CommentBy is recomputed.
            if (type == ChatEvent.TYPE_FEEDBACK || type == ChatEvent.SupportFeedback)
            {
                this.refreshFeedbackCount();
            }
        }
        #endregion

        #region Menu Events
        private void options_Click(object sender, EventArgs e)
        {
            using (OptionsForm form = new OptionsForm())
            {
                form.ShowDialog(this);
            }
        }

        /// <summary>
        /// Disconnecting asks for confirmation first and does nothing if declined, while connecting
        /// starts at once. The button's checked state and colour are not changed here but by
        /// refreshMyStatus when the client raises TYPE_CONNECTED.
        /// </summary>
        private void connect_Click(object sender, EventArgs e)
        {
            if (MyApp.AppClient.IsConnected())
            {
                if (MyApp.Confirm(this, this.DisconnectMessage, this.DisconnectTitle))
                {
                    MyApp.AppClient.Disconnect(false);
                }
            }
            else
            {
                MyApp.AppClient.Connect();
            }
        }

        private void read_Click(object sender, EventArgs e)
        {
            MyApp.ShowSingletonForm<LiveSupport.Forms.FeedbacksForm>();
        }

        private void visitors_Click(object sender, EventArgs e)
        {
            MyApp.ShowSingletonForm<LiveSupport.Forms.VisitorsForm>();
        }

        #endregion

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
            this.myToolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.connect = new System.Windows.Forms.ToolStripButton();
            this.myInfo = new System.Windows.Forms.ToolStripButton();

            this.read = new System.Windows.Forms.ToolStripButton();
            this.visitors = new System.Windows.Forms.ToolStripButton();

            this.myToolStrip.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // myToolStrip
            // 
            this.myToolStrip.BackColor = System.Drawing.SystemColors.MenuBar;
            this.myToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.myToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.toolStripLabel1});
            this.myToolStrip.Location = new System.Drawing.Point(1, 1);
            this.myToolStrip.Name = "myToolStrip";
            this.myToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.myToolStrip.Size = new System.Drawing.Size(543, 25);
            this.myToolStrip.TabIndex = 1;
            this.myToolStrip.Text = "toolStrip1";
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(283, 22);
            this.toolStripLabel1.Text = "Mara";
            // 
            // statusStrip1
            // 
            this.statusStrip1.BackColor = System.Drawing.SystemColors.Menu;
            this.statusStrip1.GripMargin = new System.Windows.Forms.Padding(3);
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.connect,
        this.myInfo,
        this.toolStripSeparator1,
        this.visitors,
        this.read});
            this.statusStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.statusStrip1.Location = new System.Drawing.Point(1, 70);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.ShowItemToolTips = true;
            this.statusStrip1.Size = new System.Drawing.Size(543, 23);
            this.statusStrip1.TabIndex = 0;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 23);
            // 
            // connect
            // 
            this.connect.Checked = true;
            this.connect.CheckState = System.Windows.Forms.CheckState.Checked;
            this.connect.Image = global::LiveSupport.Properties.Resources.connect2;
            this.connect.Name = "connect";
            this.connect.Size = new System.Drawing.Size(52, 21);
            this.connect.Text = "Connect";
            this.connect.Click += new System.EventHandler(this.connect_Click);
            // 
            // myInfo
            // 
            this.myInfo.Image = global::LiveSupport.Properties.Resources.agent;
            this.myInfo.Name = "myInfo";
            this.myInfo.Size = new System.Drawing.Size(97, 21);
            this.myInfo.Text = "Mara <<Agent>>";
            this.myInfo.Click += new System.EventHandler(this.options_Click);
            // 
            // feedbacks
            // 
            this.read.Image = global::LiveSupport.Properties.Resources.read;
            this.read.Name = "feedbacks";
            this.read.Size = new System.Drawing.Size(52, 21);
            this.read.Text = "Reads";
            this.read.Click += new System.EventHandler(this.read_Click);
            // 
            // customers
            // 
            this.visitors.Image = global::LiveSupport.Properties.Resources.customer;
            this.visitors.Name = "customers";
            this.visitors.Size = new System.Drawing.Size(52, 21);
            this.visitors.Text = "<<0>> Online";
            this.visitors.Click += new System.EventHandler(this.visitors_Click);
            // 
            // MyMainStatus
            // 
            this.Controls.Add(this.myToolStrip);
            this.Controls.Add(this.statusStrip1);
            this.Name = "MyMainStatus";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.Size = new System.Drawing.Size(545, 94);

            this.Load += MyMainStatus_Load;

            this.myToolStrip.ResumeLayout(false);
            this.myToolStrip.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// All work is skipped in design mode, so the designer surface never touches
        /// MyApp.AppClient.
        /// </summary>
        void MyMainStatus_Load(object sender, EventArgs e)
        {
            //chi xy ly khi runtime
            if (!MyUtility.IsDesignMode(this))
            {
                // The item texts are captured once, before any refresh adds a count. The
                // refresh methods rebuild from these, so "Reads" becomes "Reads 3" rather than
                // "Reads 2 3".
                this.feedbacksMenuText = this.read.Text;
                this.customersMenuText = this.visitors.Text;

                MyApp.AppClient.AllEvent += this.handleEvents;

                // The handler is kept in a variable so the AllEvent subscription can be removed
                // when the control is disposed, after which the client no longer calls into it.
                EventHandler dispose = null;
                dispose = delegate
                {
                    MyApp.AppClient.AllEvent -= this.handleEvents;
                };
                this.Disposed += dispose;

                // An initial pass fills every item from current state, since events raised before
                // load were not observed.
                this.refreshMyStatus();
                this.refreshCustomerCount();
                this.refreshMyDisplayName();
                this.refreshFeedbackCount();

            }

        }

        #endregion

        private void refreshMyDisplayName()
        {
            ChatUser me = MyApp.AppClient.MyInfo;
            // Until user info exists, the designer text stays in place until a TYPE_USER_JOINED
            // event refreshes it.
            if (me != null)
            {
                this.myInfo.Text = me.DisplayName;
            }
        }

        private void refreshMyStatus()
        {
            // Connected shows a checked button in the default colour (Color.Empty); disconnected
            // unchecks it and turns its text red.
            if (MyApp.AppClient.IsConnected())
            {
                this.connect.Checked = true;
                this.connect.ForeColor = Color.Empty;
            }
            else
            {
                this.connect.Checked = false;
                this.connect.ForeColor = Color.Red;
            }
        }

        private void refreshFeedbackCount()
        {
            // Counts feedbacks whose CommentBy is null or empty; for example, three feedbacks with
            // one commented yields "Reads 2".
            int count = 0;
            foreach (SupportFeedback feedback in MyApp.AppClient.Feedbacks)
            {
                if (string.IsNullOrEmpty(feedback.CommentBy))
                {
                    count++;
                }
            }
            this.read.Text = this.feedbacksMenuText + " " + count;
        }

        /// <summary>
        /// Only an exact, case-sensitive Status of "Browsing" (on the site) is counted. The count
        /// takes the place of the item text's "<<0>>" marker.
        /// </summary>
        private void refreshCustomerCount()
        {
            int count = 0;
            foreach (ChatCustomer customer in MyApp.AppClient.Customers)
            {
                if (customer.Status == "Browsing")
                {
                    count++;
                }
            }
            // For example, with four customers whose Status is "Browsing", "<<0>> Online" becomes
            // "4 Online".
            this.visitors.Text = this.customersMenuText.Replace("<<0>>", count.ToString());
        }


        /// <summary>
        /// The DefaultValue matches the constructor's setting, so the designer does not serialize
        /// it as a change.
        /// </summary>
        [DefaultValue(true)]
        public override bool AutoSize
        {
            get
            {
                return base.AutoSize;
            }

            set
            {
                base.AutoSize = value;
            }
        }

        [DefaultValue(DockStyle.Bottom)]
        public override DockStyle Dock
        {
            get
            {
                return base.Dock;
            }

            set
            {
                // Only the four edges are accepted and mirrored onto statusStrip1; Fill and None
                // are ignored, leaving the current dock unchanged.
                switch (value)
                {
                    case DockStyle.Top:
                    case DockStyle.Bottom:
                    case DockStyle.Left:
                    case DockStyle.Right:
                        base.Dock = value;
                        this.statusStrip1.Dock = value;
                        break;
                }
            }
        }
    }

}
