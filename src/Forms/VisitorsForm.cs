/*
 * Shows the visitors whose status is "Browsing" in a sortable details list and lets the user
 * invite one or open their profile. UpdateForm rebuilds the list from MyApp.AppClient.Customers on
 * load, on Refresh and after each column click. A column click picks one of the static comparison
 * methods and stores it with a direction flag. Clicking the same column again flips that flag.
 * Each row keeps its ChatCustomer in Tag, and the invite and profile handlers read it back from
 * the selection.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using CSharpWin;

namespace LiveSupport.Forms
{
    public class VisitorsForm : Form
    {
        /// <summary>
        /// Comparison that UpdateForm sorts with; it is null until VisitorsForm_Load sets it to
        /// CompareBeginTime.
        /// </summary>
        private Comparison<ChatCustomer> _comparison;
        /// <summary>
        /// True when the sorted list is reversed; it is reset to false whenever a different column
        /// is chosen.
        /// </summary>
        private bool _sortDescending = false;

        private ColumnHeader nameHeader;
        private ColumnHeader beginTimeHeader;
        private ColumnHeader activeTimeHeader;
        private ColumnHeader departmentHeader;
        private ColumnHeader ipHeader;
        private ColumnHeader cultureHeader;
        private ColumnHeader platformHeader;
        private ColumnHeader browserHeader;
        private ColumnHeader urlHeader;
        private ColumnHeader referrerHeader;
        private IContainer components;

        /// <summary>
        /// Format string with the visitor's display name as {0}; it is a public field, so it can be
        /// changed at run time.
        /// </summary>
        public string ConfirmInviteCustomer = "Are you sure you would like to invite {0}?";
        private ToolStripButton refreshButton;
        public string InviteTitle = "Invite";
        private ListView visitorsView;
        private ToolStrip toolStrip;
        private ToolStripButton inviteButton;
        private ToolStripButton profileButton;

        public VisitorsForm()
        {
            InitializeComponent();

            Localizer.Instance.Register(this);
        }

        private static int CompareName(ChatCustomer x, ChatCustomer y)
        {
            // string.Compare is culture-sensitive here and orders null before any other string.
            return string.Compare(x.DisplayName, y.DisplayName);
        }

        private static int CompareActiveTime(ChatCustomer x, ChatCustomer y)
        {
            // Negated so the larger ActiveTime comes first in the ascending order; descending mode
            // reverses this.
            return -(x.ActiveTime.CompareTo(y.ActiveTime));
        }

        private static int CompareDepartment(ChatCustomer x, ChatCustomer y)
        {
            // Orders by department and then by agent user name within a department, which matches
            // the "Department-Agent" text shown in that column.
            int result = string.Compare(x.Department, y.Department);
            if (result != 0)
            {
                return result;
            }
            else
            {
                return string.Compare(x.AgentUserName, y.AgentUserName);
            }
        }

        private static int CompareBeginTime(ChatCustomer x, ChatCustomer y)
        {
            // Negated so the latest BeginTime comes first, which puts the newest visitors at the
            // top of the default view.
            return -(x.BeginTime.CompareTo(y.BeginTime));
        }

        private static int CompareIp(ChatCustomer x, ChatCustomer y)
        {
            return string.Compare(x.IPAddress, y.IPAddress);
        }

        private static int CompareCulture(ChatCustomer x, ChatCustomer y)
        {
            return string.Compare(x.Culture, y.Culture);
        }

        private static int ComparePlatform(ChatCustomer x, ChatCustomer y)
        {
            return string.Compare(x.Platform, y.Platform);
        }

        private static int CompareBrowser(ChatCustomer x, ChatCustomer y)
        {
            return string.Compare(x.Browser, y.Browser);
        }

        private static int CompareUrl(ChatCustomer x, ChatCustomer y)
        {
            return string.Compare(x.Url, y.Url);
        }

        private static int CompareReferrer(ChatCustomer x, ChatCustomer y)
        {
            return string.Compare(x.Referrer, y.Referrer);
        }

        private void profileButton_Click(object sender, EventArgs e)
        {
            // MultiSelect is off, so at most one dialog opens, and the using block disposes it
            // after it closes.
            foreach (ListViewItem item in visitorsView.SelectedItems)
            {
                ChatCustomer customer = (ChatCustomer)item.Tag;
                using (CustomerDetailsForm form = new CustomerDetailsForm(customer))
                {
                    form.Owner = this;
                    form.StartPosition = FormStartPosition.CenterScreen;
                    form.ShowDialog();
                }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VisitorsForm));
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.refreshButton = new System.Windows.Forms.ToolStripButton();
            this.inviteButton = new System.Windows.Forms.ToolStripButton();
            this.profileButton = new System.Windows.Forms.ToolStripButton();
            this.visitorsView = new System.Windows.Forms.ListView();
            this.nameHeader = new System.Windows.Forms.ColumnHeader();
            this.beginTimeHeader = new System.Windows.Forms.ColumnHeader();
            this.activeTimeHeader = new System.Windows.Forms.ColumnHeader();
            this.departmentHeader = new System.Windows.Forms.ColumnHeader();
            this.ipHeader = new System.Windows.Forms.ColumnHeader();
            this.cultureHeader = new System.Windows.Forms.ColumnHeader();
            this.platformHeader = new System.Windows.Forms.ColumnHeader();
            this.browserHeader = new System.Windows.Forms.ColumnHeader();
            this.urlHeader = new System.Windows.Forms.ColumnHeader();
            this.referrerHeader = new System.Windows.Forms.ColumnHeader();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.refreshButton,
            this.inviteButton,
            this.profileButton});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip.Size = new System.Drawing.Size(600, 25);
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Text = "toolStrip1";
            // 
            // refreshButton
            // 
            this.refreshButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.refreshButton.Image = global::LiveSupport.Properties.Resources.refresh;
            this.refreshButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.Size = new System.Drawing.Size(52, 22);
            this.refreshButton.Text = "Refresh";
            this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
            // 
            // inviteButton
            // 
            this.inviteButton.Image = global::LiveSupport.Properties.Resources.invite;
            this.inviteButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.inviteButton.Name = "inviteButton";
            this.inviteButton.Size = new System.Drawing.Size(52, 22);
            this.inviteButton.Text = "Invite";
            this.inviteButton.Click += new System.EventHandler(this.inviteButton_Click);
            // 
            // profileButton
            // 
            this.profileButton.Image = global::LiveSupport.Properties.Resources.profile;
            this.profileButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.profileButton.Name = "profileButton";
            this.profileButton.Size = new System.Drawing.Size(52, 22);
            this.profileButton.Text = "Profile";
            this.profileButton.Click += new System.EventHandler(this.profileButton_Click);
            // 
            // visitorsView
            // 
            this.visitorsView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.nameHeader,
            this.beginTimeHeader,
            this.activeTimeHeader,
            this.departmentHeader,
            this.ipHeader,
            this.cultureHeader,
            this.platformHeader,
            this.browserHeader,
            this.urlHeader,
            this.referrerHeader});
            this.visitorsView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.visitorsView.FullRowSelect = true;
            this.visitorsView.Location = new System.Drawing.Point(0, 25);
            this.visitorsView.MultiSelect = false;
            this.visitorsView.Name = "visitorsView";
            this.visitorsView.Size = new System.Drawing.Size(600, 402);
            this.visitorsView.TabIndex = 1;
            this.visitorsView.UseCompatibleStateImageBehavior = false;
            this.visitorsView.View = System.Windows.Forms.View.Details;
            this.visitorsView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.visitorsView_ColumnClick);
            this.visitorsView.SelectedIndexChanged += new System.EventHandler(this.visitorsView_SelectedIndexChanged);
            // 
            // nameHeader
            // 
            this.nameHeader.Text = "Name";
            this.nameHeader.Width = 109;
            // 
            // beginTimeHeader
            // 
            this.beginTimeHeader.Text = "Enter Time";
            this.beginTimeHeader.Width = 72;
            // 
            // activeTimeHeader
            // 
            this.activeTimeHeader.Text = "Active Time";
            this.activeTimeHeader.Width = 72;
            // 
            // departmentHeader
            // 
            this.departmentHeader.Text = "Department";
            this.departmentHeader.Width = 120;
            // 
            // ipHeader
            // 
            this.ipHeader.Text = "IP Address";
            this.ipHeader.Width = 100;
            // 
            // cultureHeader
            // 
            this.cultureHeader.Text = "Culture";
            // 
            // platformHeader
            // 
            this.platformHeader.Text = "Platform";
            // 
            // browserHeader
            // 
            this.browserHeader.Text = "Browser";
            // 
            // urlHeader
            // 
            this.urlHeader.Text = "Url";
            this.urlHeader.Width = 300;
            // 
            // referrerHeader
            // 
            this.referrerHeader.Text = "Referrer";
            this.referrerHeader.Width = 300;
            // 
            // VisitorsForm
            // 
            this.ClientSize = new System.Drawing.Size(600, 427);
            this.Controls.Add(this.visitorsView);
            this.Controls.Add(this.toolStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "VisitorsForm";
            this.Text = "Visitors List";
            this.Load += new System.EventHandler(this.VisitorsForm_Load);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void visitorsView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Kept to tell whether the same column was clicked twice in a row.
            Comparison<ChatCustomer> oldComparison = _comparison;
            // Fallback used if the clicked header matches none of the checks below.
            Comparison<ChatCustomer> comparison = CompareBeginTime;
            ColumnHeader column = visitorsView.Columns[e.Column];

            if (column == this.nameHeader)
            {
                comparison = CompareName;
            }
            else if (column == this.beginTimeHeader)
            {
                comparison = CompareBeginTime;
            }
            else if (column == this.activeTimeHeader)
            {
                comparison = CompareActiveTime;
            }
            else if (column == this.departmentHeader)
            {
                comparison = CompareDepartment;
            }
            else if (column == this.ipHeader)
            {
                comparison = CompareIp;
            }
            else if (column == this.browserHeader)
            {
                comparison = CompareBrowser;
            }
            else if (column == this.cultureHeader)
            {
                comparison = CompareCulture;
            }
            else if (column == this.platformHeader)
            {
                comparison = ComparePlatform;
            }
            else if (column == this.urlHeader)
            {
                comparison = CompareUrl;
            }
            else if (column == this.referrerHeader)
            {
                comparison = CompareReferrer;
            }

            // Delegates compare equal when they wrap the same static method. Two clicks on Name
            // therefore give equal delegates even though each is a new instance, and the second
            // click sets _sortDescending to true.
            if (oldComparison == comparison)
            {
                this._sortDescending = !this._sortDescending;
            }
            else
            {
                this._sortDescending = false;
            }

            this._comparison = comparison;
            this.UpdateForm();
        }

        private void visitorsView_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.UpdateCustomerButtons();
        }

        private void UpdateForm()
        {
            // Stops repainting while rows are added and removed, until EndUpdate.
            this.visitorsView.BeginUpdate();

            // Count of the rows present before the rebuild; the new rows are appended after them
            // and the old ones are removed afterwards.
            int oldCount = this.visitorsView.Items.Count;

            List<ChatCustomer> customers = new List<ChatCustomer>();
            foreach (ChatCustomer customer in MyApp.AppClient.Customers)
            {
                if (customer.Status == "Browsing")
                {
                    customers.Add(customer);
                }
            }
            // List.Sort is not stable, so visitors that compare equal may swap places between
            // refreshes. It throws if _comparison is null.
            customers.Sort(this._comparison);
            if (this._sortDescending)
            {
                // Descending is the ascending result reversed, so for begin time, which already
                // puts the newest first, descending shows the oldest first.
                customers.Reverse();
            }
            foreach (ChatCustomer customer in customers)
            {
                ListViewItem item = new ListViewItem();
                item.Tag = customer;
                item.Text = customer.DisplayName;
                item.SubItems.Add(customer.BeginTime.ToString("HH:mm:ss"));
                item.SubItems.Add(customer.ActiveTime.ToString("mm:ss"));
                // Shown as department, a dash and the agent, for example "Sales-agent1", in the
                // same order that CompareDepartment uses.
                item.SubItems.Add(customer.Department + "-" + customer.AgentUserName);
                item.SubItems.Add(customer.IPAddress);
                item.SubItems.Add(customer.Culture);
                item.SubItems.Add(customer.Platform);
                item.SubItems.Add(customer.Browser);
                item.SubItems.Add(customer.Url);
                item.SubItems.Add(customer.Referrer);
                this.visitorsView.Items.Add(item);
            }

            // The old rows sit at the front, so removing index 0 oldCount times leaves only the
            // new ones. For example, with 3 old and 2 new rows the list holds 5, and three
            // removals leave the 2 new rows.
            for (int i = 0; i < oldCount; i++)
            {
                this.visitorsView.Items.RemoveAt(0);
            }

            this.visitorsView.EndUpdate();

            // The rebuilt rows start unselected, so this disables Invite after every refresh or
            // sort.
            this.UpdateCustomerButtons();
        }

        private void inviteButton_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in visitorsView.SelectedItems)
            {
                ChatCustomer customer = (ChatCustomer)item.Tag;
                // Asks for confirmation for each selected visitor and sends the invite by user id
                // only if the user agrees.
                if (MyApp.Confirm(this, string.Format(this.ConfirmInviteCustomer, customer.DisplayName), this.InviteTitle))
                {
                    MyApp.DoInviteCustomer(customer.UserId);
                }
            }
        }

        private void refreshButton_Click(object sender, EventArgs e)
        {
            this.UpdateForm();
        }

        private void UpdateCustomerButtons()
        {
            // Only the Invite button follows the selection.
            if (this.visitorsView.SelectedItems.Count == 0)
            {
                this.inviteButton.Enabled = false;
            }
            else
            {
                this.inviteButton.Enabled = true;
            }
        }

        private void VisitorsForm_Load(object sender, EventArgs e)
        {
            // Must come before the first UpdateForm, because List.Sort throws on a null
            // comparison.
            this._comparison = CompareBeginTime;
            this.UpdateForm();
        }
    }
}
