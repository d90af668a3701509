/*
 * Shows the chat customers from MyApp.AppClient.Customers as rows of an HTML table that is built
 * with mshtml DOM calls inside an HtmlControl when the control loads. Each customer gets a
 * CustomerRow, keyed by UserId in m_CustomerRows, which owns a main table row and a second row.
 * CustomerRow.Update fills the cells, and UpdateVisible hides or shows the pair according to the
 * checkboxes, the debounced text filter and the three combo-box filters. AppClient.AllEvent drives
 * full reloads, switching of the admin-only column and per-customer updates, and a one-second
 * timer rewrites the elapsed-time column. Sorting never moves DOM nodes: it hands the existing row
 * pairs to customers in comparer order and rewrites them. Load must run before Reload or
 * UpdateRow, because both use the table and header row that Load creates.
 */
namespace LiveSupport.Controls
{
    using CSharpWin;
    using LiveSupport.Forms;
    using Properties;
    using mshtml;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class MyCustomerList : UserControl
    {
        private ToolStripMenuItem acceptToolStripMenuItem;
        /// <summary>
        /// Set by the context menu's Opening handler from FindCurrentRow. The menu click handlers
        /// read it without a null check, so they rely on Opening having disabled every item when no
        /// row was found.
        /// </summary>
        private CustomerRow currentrow;
        private HTMLBody HTMLBody;
        private ButtonEx ImgFilterButton;
        private ButtonEx ImgSortButton;
        /// <summary>
        /// First row of VisitorList. Its cell count (10) decides how many cells each new customer
        /// row gets, and its cell at index 8 is the column shown only to admins.
        /// </summary>
        private HTMLTableRow HTMLTableRow_Header;
        private HTMLTableCell HTMLTableCell_Temp;
        /// <summary>
        /// Debounce token for the text filter. Each keystroke stores a fresh Guid, and only the
        /// delayed callback that still holds the latest Guid runs UpdateVisible.
        /// </summary>
        private Guid UpdateVisible_CurrentToken = Guid.Empty;
        private CheckBoxEx showAnon;
        private CheckBoxEx showIgnore;
        private CheckBoxEx showService;
        private CheckBoxEx showVisitor;
        private CheckBoxEx showWaiting;
        private CheckBoxEx showWatch;
        private ComboBox AgentFilter;
        private ComboBox RegionFilter;
        private ComboBox DepartmentFilter;
        private ComboBox SortOrder;
        private IContainer components;
        private ContextMenuStrip VisitorList_RightMenu;
        /// <summary>
        /// Cached IsAdmin flag. It controls the display style of cell 8 in the header row and in
        /// every customer row.
        /// </summary>
        private bool bAdmin;
        private ToolStripMenuItem 高级访问ToolStripMenuItem;
        /// <summary>
        /// Keyed by ChatCustomer.UserId. Each entry owns two table rows that must be removed from
        /// the DOM whenever the entry is dropped, as Reload and UpdateRow do.
        /// </summary>
        private Dictionary<string, CustomerRow> m_CustomerRows = new Dictionary<string, CustomerRow>();
        private HTMLDocument m_doc;
        private HtmlControl m_wb;
        /// <summary>
        /// Only read, never assigned, so it stays 1. New main rows are therefore inserted straight
        /// under the header, and the newest customer appears at the top.
        /// </summary>
        private int nSecondRow = 1;
        private ToolStripMenuItem 监视ToolStripMenuItem;
        private ToolStripMenuItem 打开用户资料ToolStripMenuItem1;
        private Label SortFilterLabel;
        /// <summary>
        /// Last sort item applied by sort_Click. Picking the same item again flips SortReversed
        /// instead of resetting it.
        /// </summary>
        private SortItem currentSortItem = null;
        private bool SortReversed = false;
        private ToolStripMenuItem 通过ToolStripMenuItem;
        private HTMLTable VisitorList;
        private TextBox VisitorList_Filter;
        private Timer VisitorList_UpdateTimer;
        private HTMLWindow2 win;

        public MyCustomerList()
        {
            InitializeComponent();

            // The sort items carry the header captions that SortItemClick matches ("名称" and
            // "支持" are mapped to Name and Operator there).
            AddSortItem("Name", CompareByName);
            AddSortItem("状态", CompareByStatus);
            AddSortItem("计时", CompareByBeginTime);
            AddSortItem("Operator", CompareByAgent);
            AddSortItem("次数", CompareBySessionCount);
            AddSortItem("IP", CompareByIPAddress);
            AddSortItem("地区", CompareByLocation);
            AddSortItem("系统", CompareByPlatform);
            AddSortItem("域名", CompareByHostname);
            AddSortItem("语言", CompareByCulture);
            AddSortItem("浏览器", CompareByBrowser);
            AddSortItem("关键字", CompareByKeyword);
            // Selects the first item, "Name", so that sort_Click always finds a SortItem in
            // SelectedItem.
            this.SortOrder.SelectedIndex = 0;

            // Index 0 of each filter box means "no filter"; ComboBoxAdd appends the values.
            this.DepartmentFilter.Items.Add("(全部部门)");
            this.DepartmentFilter.SelectedIndex = 0;
            this.AgentFilter.Items.Add("(全部客服)");
            this.AgentFilter.SelectedIndex = 0;
            this.RegionFilter.Items.Add("(全部地区)");
            this.RegionFilter.SelectedIndex = 0;
        }

        /// <summary>
        /// Only enabled by the Opening handler when the row's status is "Waiting".
        /// </summary>
        private void acceptToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MyApp.DoAcceptCustomer(this.currentrow.Customer.UserId);
        }

        /// <summary>
        /// The combo box shows SortItem.ToString, which is Text. SortItemClick finds items by
        /// comparing Text case-insensitively, so header captions and these texts must stay in step.
        /// </summary>
        private void AddSortItem(string text, Comparison<ChatCustomer> comparer)
        {
            SortItem item = new SortItem {
                Text = text,
                Comparer = comparer
            };
            this.SortOrder.Items.Add(item);
        }

        #region 处理 AppClient.AllEvent 事件
        /// <summary>
        /// Runs three independent checks on every client event. A CustomerListChanged with an empty
        /// member rebuilds the whole list. MyInfoChanged re-reads the admin flag and switches
        /// column 8 only when that flag has changed. CustomerChanged passes the member string to
        /// UpdateRow as the action, so that value also decides whether the row is added, updated or
        /// removed.
        /// </summary>
        private void AppClient_AllEvent(string channel, string member, object a, object b, object c)
        {
            if ((channel == SupportCommand.CustomerListChanged) && (member == ""))
            {
                this.Reload();
            }
            if (channel == SupportCommand.MyInfoChanged)
            {
                bool bval = Convert.ToBoolean(MyApp.AppClient.MyInfo.PrivateProperties["IsAdmin"]);
                if (this.bAdmin != bval)
                {
                    this.bAdmin = bval;
                    // Column 8 is the hostname column. The header cell and the same cell in each
                    // row are switched together so that the columns stay aligned.
                    HTMLTableCell cell = (HTMLTableCell)this.HTMLTableRow_Header.cells.item(8, 0);
                    cell.style.display = this.bAdmin ? "" : "none";
                    foreach (CustomerRow row in this.m_CustomerRows.Values)
                    {
                        cell = (HTMLTableCell)row.TableRow.cells.item(8, 0);
                        cell.style.display = this.bAdmin ? "" : "none";
                    }
                }
            }
            ChatCustomer customer;
            // While showWatch is checked, customer events are ignored and the table stays frozen.
            // Unchecking it calls Reload to catch up on what was missed.
            if ((channel == SupportCommand.CustomerChanged) && !this.showWatch.Checked)
            {
                customer = a as ChatCustomer;
                if (customer != null)
                {
                    // Adds the customer's values to the filter lists before the row is built, so
                    // those filters can select them.
                    this.ComboBoxAdd(customer);
                    this.UpdateRow(member, customer);
                }
            }
        }
        #endregion

        private void ChartButton_Click(object sender, EventArgs e)
        {
            // Only enabled for customers with status "Browsing".
            MyApp.DoInviteCustomer(this.currentrow.Customer.UserId);
        }

        /// <summary>
        /// Bound to the 监视 item, which is enabled only for "Accepted" customers. It passes false to
        /// ChatWith, whereas OpenChatButton_Click passes true.
        /// </summary>
        private void CloseButton_Click(object sender, EventArgs e)
        {
            if (MyApp.ChatTabGroup != null)
            {
                MyApp.ChatTabGroup.ChatWith(this.currentrow.Customer, false);
            }
        }

        /// <summary>
        /// Rebuilds the whole table through Reload.
        /// </summary>
        private void ColSelectorDropDown_Crosshair_CheckedChanged(object sender, EventArgs e)
        {
            this.Reload();
        }

        private void VisitorList_RightMenu_Opening(object sender, CancelEventArgs e)
        {
            this.currentrow = this.FindCurrentRow();
            if (this.currentrow == null)
            {
                this.通过ToolStripMenuItem.Enabled = false;
                this.打开用户资料ToolStripMenuItem1.Enabled = false;
                this.acceptToolStripMenuItem.Enabled = false;
                this.监视ToolStripMenuItem.Enabled = false;
                this.高级访问ToolStripMenuItem.Enabled = false;
            }
            else
            {
                // Invite is enabled only for Browsing customers, Accept only for Waiting ones, and
                // watching only for Accepted ones, matching the status strings used in Update.
                if (this.currentrow.Customer.Status == "Browsing")
                    this.通过ToolStripMenuItem.Enabled = true;
                else
                    this.通过ToolStripMenuItem.Enabled = false;

                this.打开用户资料ToolStripMenuItem1.Enabled = true;

                if (this.currentrow.Customer.Status == "Waiting")
                    this.acceptToolStripMenuItem.Enabled = true;
                else
                    this.acceptToolStripMenuItem.Enabled = false;
                if (this.currentrow.Customer.Status == "Accepted")
                {
                    this.监视ToolStripMenuItem.Enabled = true;
                    this.高级访问ToolStripMenuItem.Enabled = true;
                    // Visibility of 高级访问 is re-evaluated only when the selected row is Accepted.
                    // For other statuses the item keeps its last visibility but is disabled.
                    if (MyApp.AppClient.MyInfo.IsAdmin)
                        this.高级访问ToolStripMenuItem.Visible = true;
                    else
                        this.高级访问ToolStripMenuItem.Visible = false;
                }
                else
                {
                    this.监视ToolStripMenuItem.Enabled = false;
                    this.高级访问ToolStripMenuItem.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Enabled for any row that FindCurrentRow resolves. The form is modal, owned by the
        /// containing form, and disposed by the using block once it closes.
        /// </summary>
        private void CustomerDetailsButton_Click(object sender, EventArgs e)
        {
            using (CustomerDetailsForm form = new CustomerDetailsForm(this.currentrow.Customer))
            {
                form.Owner = base.FindForm();
                form.StartPosition = FormStartPosition.CenterScreen;
                form.ShowDialog();
            }
        }

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if ((disposing) && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.VisitorList_RightMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.打开用户资料ToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.通过ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.acceptToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.监视ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.高级访问ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.VisitorList_UpdateTimer = new System.Windows.Forms.Timer(this.components);
            this.ImgFilterButton = new CSharpWin.ButtonEx();
            this.SortOrder = new System.Windows.Forms.ComboBox();
            this.ImgSortButton = new CSharpWin.ButtonEx();
            this.showVisitor = new CSharpWin.CheckBoxEx();
            this.showIgnore = new CSharpWin.CheckBoxEx();
            this.VisitorList_Filter = new System.Windows.Forms.TextBox();
            this.SortFilterLabel = new System.Windows.Forms.Label();
            this.showWaiting = new CSharpWin.CheckBoxEx();
            this.showService = new CSharpWin.CheckBoxEx();
            this.showAnon = new CSharpWin.CheckBoxEx();
            this.showWatch = new CSharpWin.CheckBoxEx();
            this.DepartmentFilter = new System.Windows.Forms.ComboBox();
            this.AgentFilter = new System.Windows.Forms.ComboBox();
            this.RegionFilter = new System.Windows.Forms.ComboBox();
            this.m_wb = new HtmlControl();
            this.VisitorList_RightMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // VisitorList_RightMenu
            // 
            this.VisitorList_RightMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.打开用户资料ToolStripMenuItem1,
            this.通过ToolStripMenuItem,
            this.acceptToolStripMenuItem,
            this.监视ToolStripMenuItem,
            this.高级访问ToolStripMenuItem});
            this.VisitorList_RightMenu.Name = "VisitorList_RightMenu";
            this.VisitorList_RightMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.VisitorList_RightMenu.Size = new System.Drawing.Size(125, 114);
            this.VisitorList_RightMenu.Opening += new System.ComponentModel.CancelEventHandler(this.VisitorList_RightMenu_Opening);
            // 
            // 打开用户资料ToolStripMenuItem1
            // 
            this.打开用户资料ToolStripMenuItem1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.打开用户资料ToolStripMenuItem1.Image = Resources.profile;
            this.打开用户资料ToolStripMenuItem1.Name = "ToolStripMenuItem_CustomerDetails";
            this.打开用户资料ToolStripMenuItem1.Size = new System.Drawing.Size(124, 22);
            this.打开用户资料ToolStripMenuItem1.Text = Resources.MyCustomerList_CustomerDetails;
            this.打开用户资料ToolStripMenuItem1.Click += new System.EventHandler(this.CustomerDetailsButton_Click);
            // 
            // 通过ToolStripMenuItem
            // 
            this.通过ToolStripMenuItem.Image = Resources.invite;
            this.通过ToolStripMenuItem.Name = "ToolStripMenuItem_Chart";
            this.通过ToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.通过ToolStripMenuItem.Text = Resources.MyCustomerList_Chart;
            this.通过ToolStripMenuItem.Click += new System.EventHandler(this.ChartButton_Click);
            // 
            // acceptToolStripMenuItem
            // 
            this.acceptToolStripMenuItem.Image = Resources.accept;
            this.acceptToolStripMenuItem.Name = "ToolStripMenuItem_Accept";
            this.acceptToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.acceptToolStripMenuItem.Text = Resources.MyCustomerList_Accept;
            this.acceptToolStripMenuItem.Click += new System.EventHandler(this.acceptToolStripMenuItem_Click);
            // 
            // 监视ToolStripMenuItem
            // 
            this.监视ToolStripMenuItem.Image = Resources.away;
            this.监视ToolStripMenuItem.Name = "ToolStripMenuItem_Close";
            this.监视ToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.监视ToolStripMenuItem.Text = Resources.MyCustomerList_Close;
            this.监视ToolStripMenuItem.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // 高级访问ToolStripMenuItem
            // 
            this.高级访问ToolStripMenuItem.Image = Resources.search;
            this.高级访问ToolStripMenuItem.Name = "ToolStripMenuItem_Visit";
            this.高级访问ToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.高级访问ToolStripMenuItem.Text = Resources.MyCustomerList_Visit;
            this.高级访问ToolStripMenuItem.Click += new System.EventHandler(this.OpenChatButton_Click);
            // 
            // VisitorList_UpdateTimer
            // 
            this.VisitorList_UpdateTimer.Enabled = true;
            this.VisitorList_UpdateTimer.Interval = 1000;
            this.VisitorList_UpdateTimer.Tick += new System.EventHandler(this.OnVisitorList_UpdateTimer);
            // 
            // ImgFilterButton
            // 
            this.ImgFilterButton.ForeColor = System.Drawing.Color.White;
            this.ImgFilterButton.Location = new System.Drawing.Point(556, 24);
            this.ImgFilterButton.Name = "filter";
            this.ImgFilterButton.Size = new System.Drawing.Size(75, 21);
            this.ImgFilterButton.TabIndex = 14;
            this.ImgFilterButton.Text = Resources.MyCustomerList_Filter;
            this.ImgFilterButton.UseVisualStyleBackColor = true;
            this.ImgFilterButton.Click += new System.EventHandler(this.filter_Click);
            // 
            // SortOrder
            // 
            this.SortOrder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SortOrder.ForeColor = System.Drawing.Color.Black;
            this.SortOrder.FormattingEnabled = true;
            this.SortOrder.Location = new System.Drawing.Point(467, 3);
            this.SortOrder.Name = "SortOrder";
            this.SortOrder.Size = new System.Drawing.Size(83, 20);
            this.SortOrder.TabIndex = 3;
            // 
            // ImgSortButton
            // 
            this.ImgSortButton.ForeColor = System.Drawing.Color.White;
            this.ImgSortButton.Location = new System.Drawing.Point(556, 2);
            this.ImgSortButton.Name = "sort";
            this.ImgSortButton.Size = new System.Drawing.Size(75, 21);
            this.ImgSortButton.TabIndex = 7;
            this.ImgSortButton.Text = Resources.MyCustomerList_Sort;
            this.ImgSortButton.UseVisualStyleBackColor = true;
            this.ImgSortButton.Click += new System.EventHandler(this.sort_Click);
            // 
            // showVisitor
            // 
            this.showVisitor.AutoSize = true;
            this.showVisitor.BaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(161)))), ((int)(((byte)(224)))));
            this.showVisitor.Location = new System.Drawing.Point(3, 27);
            this.showVisitor.Name = "showVisitor";
            this.showVisitor.Size = new System.Drawing.Size(108, 16);
            this.showVisitor.TabIndex = 9;
            this.showVisitor.Text = Resources.MyCustomerList_Visitor;
            this.showVisitor.UseVisualStyleBackColor = true;
            // 
            // showIgnore
            // 
            this.showIgnore.AutoSize = true;
            this.showIgnore.BaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(161)))), ((int)(((byte)(224)))));
            this.showIgnore.Location = new System.Drawing.Point(351, 27);
            this.showIgnore.Name = "showIgnore";
            this.showIgnore.Size = new System.Drawing.Size(96, 16);
            this.showIgnore.TabIndex = 12;
            this.showIgnore.Text = Resources.MyCustomerList_Ignore;
            this.showIgnore.UseVisualStyleBackColor = true;
            // 
            // VisitorList_Filter
            // 
            this.VisitorList_Filter.Location = new System.Drawing.Point(311, 4);
            this.VisitorList_Filter.Name = "VisitorList_Filter";
            this.VisitorList_Filter.Size = new System.Drawing.Size(136, 21);
            this.VisitorList_Filter.TabIndex = 5;
            this.VisitorList_Filter.TextChanged += new System.EventHandler(this.VisitorList_Filter_TextChanged);
            // 
            // SortFilterLabel
            // 
            this.SortFilterLabel.AutoSize = true;
            this.SortFilterLabel.Location = new System.Drawing.Point(261, 8);
            this.SortFilterLabel.Name = "SortFilterLabel";
            this.SortFilterLabel.Size = new System.Drawing.Size(47, 12);
            this.SortFilterLabel.TabIndex = 4;
            this.SortFilterLabel.Text = Resources.MyCustomerList_Filter;
            // 
            // showWaiting
            // 
            this.showWaiting.AutoSize = true;
            this.showWaiting.BaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(161)))), ((int)(((byte)(224)))));
            this.showWaiting.Location = new System.Drawing.Point(125, 27);
            this.showWaiting.Name = "showWaiting";
            this.showWaiting.Size = new System.Drawing.Size(102, 16);
            this.showWaiting.TabIndex = 10;
            this.showWaiting.Text = Resources.MyCustomerList_Waiting;
            this.showWaiting.UseVisualStyleBackColor = true;
            // 
            // showService
            // 
            this.showService.AutoSize = true;
            this.showService.BaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(161)))), ((int)(((byte)(224)))));
            this.showService.Checked = true;
            this.showService.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showService.Location = new System.Drawing.Point(241, 27);
            this.showService.Name = "showService";
            this.showService.Size = new System.Drawing.Size(96, 16);
            this.showService.TabIndex = 11;
            this.showService.Text = Resources.MyCustomerList_Chatting;
            this.showService.UseVisualStyleBackColor = true;
            // 
            // showAnon
            // 
            this.showAnon.AutoSize = true;
            this.showAnon.BaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(161)))), ((int)(((byte)(224)))));
            this.showAnon.Location = new System.Drawing.Point(700, 26);
            this.showAnon.Name = "showAnon";
            this.showAnon.Size = new System.Drawing.Size(78, 16);
            this.showAnon.TabIndex = 8;
            this.showAnon.Text = Resources.MyCustomerList_Anon;
            this.showAnon.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.showAnon.UseVisualStyleBackColor = true;
            this.showAnon.Visible = false;
            // 
            // showWatch
            // 
            this.showWatch.AutoSize = true;
            this.showWatch.BaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(161)))), ((int)(((byte)(224)))));
            this.showWatch.Location = new System.Drawing.Point(487, 27);
            this.showWatch.Name = "showWatch";
            this.showWatch.Size = new System.Drawing.Size(60, 16);
            this.showWatch.TabIndex = 13;
            this.showWatch.Text = Resources.MyCustomerList_Watch;
            this.showWatch.UseVisualStyleBackColor = true;
            this.showWatch.CheckedChanged += new System.EventHandler(this.showWatch_CheckedChanged);
            // 
            // DepartmentFilter
            // 
            this.DepartmentFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.DepartmentFilter.FormattingEnabled = true;
            this.DepartmentFilter.Location = new System.Drawing.Point(3, 3);
            this.DepartmentFilter.Name = "DepartmentFilter";
            this.DepartmentFilter.Size = new System.Drawing.Size(79, 20);
            this.DepartmentFilter.TabIndex = 1;
            // 
            // AgentFilter
            // 
            this.AgentFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.AgentFilter.FormattingEnabled = true;
            this.AgentFilter.Location = new System.Drawing.Point(88, 3);
            this.AgentFilter.Name = "AgentFilter";
            this.AgentFilter.Size = new System.Drawing.Size(79, 20);
            this.AgentFilter.TabIndex = 2;
            // 
            // RegionFilter
            // 
            this.RegionFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.RegionFilter.FormattingEnabled = true;
            this.RegionFilter.Location = new System.Drawing.Point(173, 3);
            this.RegionFilter.Name = "RegionFilter";
            this.RegionFilter.Size = new System.Drawing.Size(79, 20);
            this.RegionFilter.TabIndex = 3;
            // 
            // m_wb
            // 
            this.m_wb.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_wb.ApplyControlStyle = true;
            this.m_wb.ContextMenuStrip = this.VisitorList_RightMenu;
            this.m_wb.EnableContextMenu = false;
            this.m_wb.Location = new System.Drawing.Point(3, 48);
            this.m_wb.Name = "VisitorList";
            this.m_wb.Size = new System.Drawing.Size(866, 287);
            this.m_wb.TabIndex = 0;
            // 
            // CustomerListBox
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(61)))), ((int)(((byte)(84)))));
            this.Controls.Add(this.showWaiting);
            this.Controls.Add(this.showService);
            this.Controls.Add(this.showWatch);
            this.Controls.Add(this.showVisitor);
            this.Controls.Add(this.showIgnore);
            this.Controls.Add(this.ImgFilterButton);
            this.Controls.Add(this.SortOrder);
            this.Controls.Add(this.ImgSortButton);
            this.Controls.Add(this.showAnon);
            this.Controls.Add(this.VisitorList_Filter);
            this.Controls.Add(this.SortFilterLabel);
            this.Controls.Add(this.RegionFilter);
            this.Controls.Add(this.AgentFilter);
            this.Controls.Add(this.DepartmentFilter);
            this.Controls.Add(this.m_wb);
            this.Name = "CustomerListBox";
            this.Size = new System.Drawing.Size(872, 338);
            this.Load += new System.EventHandler(this.CustomerListBox_Load);
            this.VisitorList_RightMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Bound to 高级访问. It does nothing when MyApp.ChatTabGroup is null.
        /// </summary>
        private void OpenChatButton_Click(object sender, EventArgs e)
        {
            if (MyApp.ChatTabGroup != null)
            {
                MyApp.ChatTabGroup.ChatWith(this.currentrow.Customer, true);
            }
        }

        /// <summary>
        /// Builds the HTML table from scratch. It loads a blank page, styles the body, creates the
        /// table and its header row with sortable captions, appends the table, subscribes to client
        /// events and then fills the rows with Reload.
        /// </summary>
        private void CustomerListBox_Load(object sender, EventArgs e)
        {
            // 初始化列表框
            this.m_wb.LoadAboutBlank();

            // Document, parentWindow and body are only available after LoadAboutBlank, so these
            // casts must follow it.
            this.m_doc = (HTMLDocument)this.m_wb.Document;
            this.win = (HTMLWindow2)this.m_doc.parentWindow;

            this.HTMLBody = (HTMLBody)this.m_doc.body;
            this.HTMLBody.style.margin = "0px";
            this.HTMLBody.style.padding = "0px";
            this.HTMLBody.style.border = "0px";
            this.HTMLBody.style.overflow = "auto";

            // The table is filled with its header row before being appended to the body further
            // down.
            this.VisitorList = (HTMLTable)this.m_doc.createElement("table");

            this.VisitorList.cellSpacing = 1;
            this.VisitorList.cellPadding = 2;
            this.VisitorList.style.fontSize = "12px";
            this.VisitorList.style.fontFamily = "宋体, Verdana, Tahoma";
            this.VisitorList.style.color = "#000000";
            this.VisitorList.style.width = "100%";
            this.VisitorList.style.backgroundColor = "white";

            this.HTMLTableRow_Header = (HTMLTableRow)this.VisitorList.insertRow(-1);

            // The visible text is padded with spaces, but AttachLinkEvent receives the bare
            // caption. SortItemClick matches that caption or maps it to a SortItem name.
            this.HTMLTableCell_Temp = (HTMLTableCell)this.HTMLTableRow_Header.insertCell(-1);
            this.HTMLTableCell_Temp.style.whiteSpace = "nowrap";
            this.HTMLTableCell_Temp.innerText = " 名称 ";
            this.AttachLinkEvent(this.HTMLTableCell_Temp, "名称");
            this.HTMLTableCell_Temp = (HTMLTableCell)this.HTMLTableRow_Header.insertCell(-1);
            this.HTMLTableCell_Temp.style.whiteSpace = "nowrap";
            this.HTMLTableCell_Temp.innerText = " 状态 ";
            this.AttachLinkEvent(this.HTMLTableCell_Temp, "状态");
            this.HTMLTableCell_Temp = (HTMLTableCell)this.HTMLTableRow_Header.insertCell(-1);
            this.HTMLTableCell_Temp.style.whiteSpace = "nowrap";
            this.HTMLTableCell_Temp.innerText = " 计时 ";
            this.AttachLinkEvent(this.HTMLTableCell_Temp, "计时");
            this.HTMLTableCell_Temp = (HTMLTableCell)this.HTMLTableRow_Header.insertCell(-1);
            this.HTMLTableCell_Temp.style.whiteSpace = "nowrap";
            this.HTMLTableCell_Temp.innerText = " 支持 ";
            this.AttachLinkEvent(this.HTMLTableCell_Temp, "支持");
            this.HTMLTableCell_Temp = (HTMLTableCell)this.HTMLTableRow_Header.insertCell(-1);
            this.HTMLTableCell_Temp.style.whiteSpace = "nowrap";
            this.HTMLTableCell_Temp.innerText = " 次数 ";
            this.AttachLinkEvent(this.HTMLTableCell_Temp, "次数");
            this.HTMLTableCell_Temp = (HTMLTableCell)this.HTMLTableRow_Header.insertCell(-1);
            this.HTMLTableCell_Temp.style.whiteSpace = "nowrap";
            // With nowrap, a 1px width lets the IP column shrink to the width of its content.
            this.HTMLTableCell_Temp.style.width = "1px";
            this.HTMLTableCell_Temp.innerText = "IP";
            this.AttachLinkEvent(this.HTMLTableCell_Temp, "IP");
            this.HTMLTableCell_Temp = (HTMLTableCell)this.HTMLTableRow_Header.insertCell(-1);
            this.HTMLTableCell_Temp.style.whiteSpace = "nowrap";
            this.HTMLTableCell_Temp.innerText = " 地区 ";
            this.AttachLinkEvent(this.HTMLTableCell_Temp, "地区");
            this.HTMLTableCell_Temp = (HTMLTableCell)this.HTMLTableRow_Header.insertCell(-1);
            this.HTMLTableCell_Temp.style.whiteSpace = "nowrap";
            this.HTMLTableCell_Temp.innerText = " 系统 ";
            this.AttachLinkEvent(this.HTMLTableCell_Temp, "系统");
            this.HTMLTableCell_Temp = (HTMLTableCell)this.HTMLTableRow_Header.insertCell(-1);
            this.HTMLTableCell_Temp.style.whiteSpace = "nowrap";
            this.HTMLTableCell_Temp.innerText = " 域名 ";
            this.AttachLinkEvent(this.HTMLTableCell_Temp, "域名");
            // The last column has an empty sort name. Clicking it calls SortItemClick(""), which
            // matches no SortItem and shows the "不支持按此字段排序" message.
            this.HTMLTableCell_Temp = (HTMLTableCell)this.HTMLTableRow_Header.insertCell(-1);
            this.HTMLTableCell_Temp.width = "1px";
            this.HTMLTableCell_Temp.innerText = " ";
            this.AttachLinkEvent(this.HTMLTableCell_Temp, "");

            this.HTMLBody.appendChild(this.VisitorList);

            // Paired with the Disposed handler, which removes this subscription so that events no
            // longer reach a disposed control.
            MyApp.AppClient.AllEvent += this.AppClient_AllEvent;
            this.Disposed += new EventHandler(CustomerListBox_Disposed);

            // Sets the initial admin column state. Later changes arrive through MyInfoChanged in
            // AppClient_AllEvent.
            this.bAdmin = Convert.ToBoolean(MyApp.AppClient.MyInfo.PrivateProperties["IsAdmin"]);
            HTMLTableCell cell = (HTMLTableCell)this.HTMLTableRow_Header.cells.item(8, 0);
            cell.style.display = this.bAdmin ? "" : "none";

            this.Reload();
        }

        /// <summary>
        /// Appends the customer's department, agent and country to the filter boxes when they are
        /// not already listed. A null value is stored as "", which ValueEquals treats as matching a
        /// null customer field. The country is added only when IPInfo reports Loaded.
        /// </summary>
        private void ComboBoxAdd(ChatCustomer c)
        {
            string val = c.Department ?? "";
            if (!this.DepartmentFilter.Items.Contains(val))
            {
                this.DepartmentFilter.Items.Add(val);
            }
            val = c.AgentUserName ?? "";
            if (!this.AgentFilter.Items.Contains(val))
            {
                this.AgentFilter.Items.Add(val);
            }
            IPInfo info = new IPInfo(c.IPAddress);
            if (info.Loaded)
            {
                val = info.Country ?? "";
                if (!this.RegionFilter.Items.Contains(val))
                {
                    this.RegionFilter.Items.Add(val);
                }
            }
        }

        /// <summary>
        /// Removes both DOM rows of every entry, clears the dictionary, and then re-adds each
        /// client customer through UpdateRow, which re-applies all filters. No sort is re-applied,
        /// and each new row goes to index 1. For customers A then B, the result is B, B's second
        /// row, A, A's second row.
        /// </summary>
        public void Reload()
        {
            foreach (CustomerRow row in this.m_CustomerRows.Values)
            {
                row.TableRow.removeNode(true);
                row.SecondRow.removeNode(true);
            }
            this.m_CustomerRows.Clear();
            foreach (ChatCustomer customer in MyApp.AppClient.Customers)
            {
                UpdateRow(SupportCommand.CustomerChanged, customer);
            }
        }

        /// <summary>
        /// Hooks onclick on a header cell through DelegateDispatcher. The anonymous method captures
        /// name, so each cell sorts by its own caption. The cursor and underline styles make the
        /// cell look like a link.
        /// </summary>
        private void AttachLinkEvent(HTMLTableCell cell, string name)
        {
            cell.attachEvent("onclick", new DelegateDispatcher(new MethodInvoker(delegate()
            {
                this.SortItemClick(name);
            }), new object[0]));
            cell.style.cursor = "pointer";
            cell.style.textDecoration = "underline";
        }

        /// <summary>
        /// Does nothing for a null comparer. The rows themselves stay in place in the DOM, and only
        /// the customers assigned to them change.
        /// </summary>
        public void Sort(Comparison<ChatCustomer> comparer)
        {
            // 把List<HTMLTableRow>根据list<Customer>转换
            // 对后者排序
            // 然后把列表按照行号排序
            if (comparer != null)
            {
                // First orders the entries by the current DOM position of their main row, so the
                // two arrays below list the existing row slots from top to bottom.
                List<CustomerRow> rows = new List<CustomerRow>(this.m_CustomerRows.Values);
                rows.Sort(delegate(CustomerRow row1, CustomerRow row2) { return row1.TableRow.rowIndex - row2.TableRow.rowIndex; });

                var l_row = rows.ConvertAll(row => row.TableRow).ToArray();
                var l_row2 = rows.ConvertAll(row => row.SecondRow).ToArray();

                // Then orders the entries by customer. List.Sort is not stable, so customers with
                // equal keys can swap places between sorts.
                rows.Sort(delegate(CustomerRow row1, CustomerRow row2) { return comparer(row1.Customer, row2.Customer); });
                // The i-th customer in comparer order takes the i-th slot, and Update rewrites its
                // cells and data-customerid. For example, if A sits in rows 1 and 2 and B in rows
                // 3 and 4, and B compares first, B is written into rows 1 and 2 and A into rows 3
                // and 4.
                for (int i = 0; i < rows.Count; i++)
                {
                    rows[i].TableRow = l_row[i];
                    rows[i].SecondRow = l_row2[i];
                    rows[i].Update();
                }
            }
        }

        /// <summary>
        /// Header captions arrive here. Two of them are renamed to SortItem texts, and the matching
        /// item is then selected and sorted through sort_Click. Clicking 状态 twice therefore sorts
        /// by status ascending and then reversed.
        /// </summary>
        private void SortItemClick(string name)
        {
            if (name == "名称") name = "Name";    // 姓名(WEB)
            if (name == "支持") name = "Operator";// 客服姓名

            foreach (object v in this.SortOrder.Items)
            {
                SortItem item = v as SortItem;
                if (item != null)
                {
                    if (string.Equals(item.Text, name, StringComparison.OrdinalIgnoreCase))
                    {
                        this.SortOrder.SelectedItem = v;
                        this.sort_Click(this.ImgSortButton, EventArgs.Empty);
                        return;
                    }
                }
            }
            MessageBox.Show("不支持按此字段排序:" + name);
        }

        /// <summary>
        /// Checking the box only freezes the table. Unchecking it rebuilds the table, because
        /// AppClient_AllEvent skipped customer events while it was checked.
        /// </summary>
        private void showWatch_CheckedChanged(object sender, EventArgs e)
        {
            if (!showWatch.Checked)
            {
                this.Reload();
            }
        }

        /// <summary>
        /// Every second, rewrites the elapsed-time cell of all rows, hidden ones included. It
        /// pauses while showWatch is checked.
        /// </summary>
        private void OnVisitorList_UpdateTimer(object sender, EventArgs e)
        {
            if (!showWatch.Checked)
            {
                foreach (CustomerRow row in this.m_CustomerRows.Values)
                {
                    row.OnTimer();
                }
            }
        }

        /// <summary>
        /// Debounces filtering by 0.5 s. If "a" and then "ab" are typed quickly, the first callback
        /// finds the token already replaced and does nothing, and only the second runs
        /// UpdateVisible.
        /// </summary>
        private void VisitorList_Filter_TextChanged(object sender, EventArgs e)
        {
            Guid token = Guid.NewGuid();
            this.UpdateVisible_CurrentToken = token;

            TimeSpan dueTime = TimeSpan.FromSeconds(0.5);

            AsyncManager.SetTimeout(dueTime, () =>
                {
                    if (this.UpdateVisible_CurrentToken == token)
                    {
                        this.UpdateVisible();
                    }
                });
        }

        /// <summary>
        /// In watch mode this does a full Reload instead, which rebuilds the rows from the current
        /// client list. Otherwise each row re-evaluates ShouldHide.
        /// </summary>
        public void UpdateVisible()
        {
            if (showWatch.Checked)
            {
                this.Reload();
                return;
            }
            foreach (CustomerRow row in this.m_CustomerRows.Values)
            {
                row.UpdateVisible();
            }
        }

        /// <summary>
        /// Overload with the EventHandler signature, so that it can be attached to control events.
        /// </summary>
        public void UpdateVisible(object sender, EventArgs args)
        {
            this.UpdateVisible();
        }

        /// <summary>
        /// The department, agent and region selections take effect through this rebuild, because
        /// Reload runs every row through ShouldHide.
        /// </summary>
        private void filter_Click(object sender, EventArgs e)
        {
            this.Reload();
        }

        // 排序条件选择器
        private void sort_Click(object sender, EventArgs e)
        {
            SortItem Newitem = this.SortOrder.SelectedItem as SortItem;
            if (this.currentSortItem != Newitem)
            {
                this.currentSortItem = Newitem;
                this.SortReversed = false;
            }
            else
            {
                this.SortReversed = !this.SortReversed;
            }
            this.Sort(RealComparer);
        }

        /// <summary>
        /// string.Compare is culture-sensitive and orders a null string before any non-null string.
        /// The same applies to the other string comparers below.
        /// </summary>
        private static int CompareByName(ChatCustomer left, ChatCustomer right)
        {
            return string.Compare(left.DisplayName, right.DisplayName);
        }

        private static int CompareByStatus(ChatCustomer left, ChatCustomer right)
        {
            return string.Compare(left.Status, right.Status);
        }

        private static int CompareByBeginTime(ChatCustomer left, ChatCustomer right)
        {
            return left.BeginTime.CompareTo(right.BeginTime);
        }

        private static int CompareByAgent(ChatCustomer left, ChatCustomer right)
        {
            return string.Compare(left.AgentUserName, right.AgentUserName);
        }

        private static int CompareBySessionCount(ChatCustomer left, ChatCustomer right)
        {
            // Orders by SessionCount ascending. A negative difference puts left first.
            return left.SessionCount - right.SessionCount;
        }

        private static int CompareByIPAddress(ChatCustomer left, ChatCustomer right)
        {
            return string.Compare(left.IPAddress, right.IPAddress);
        }

        /// <summary>
        /// Orders by country, then by city when the countries are equal. IPInfo lookups are made
        /// for both customers on every comparison.
        /// </summary>
        private static int CompareByLocation(ChatCustomer left, ChatCustomer right)
        {
            IPInfo leftInfo = new IPInfo(left.IPAddress);
            IPInfo rightInfo = new IPInfo(right.IPAddress);
            int result = string.Compare(leftInfo.Country, rightInfo.Country);
            if (result != 0)
            {
                return result;
            }
            return string.Compare(leftInfo.City, rightInfo.City);
        }

        private static int CompareByCulture(ChatCustomer left, ChatCustomer right)
        {
            return string.Compare(left.Culture, right.Culture);
        }

        private static int CompareByPlatform(ChatCustomer left, ChatCustomer right)
        {
            return string.Compare(left.Platform, right.Platform);
        }

        private static int CompareByBrowser(ChatCustomer left, ChatCustomer right)
        {
            return string.Compare(left.Browser, right.Browser);
        }

        /// <summary>
        /// The hostname and keyword comparers recompute their values through ChatCustomer on every
        /// comparison.
        /// </summary>
        private static int CompareByHostname(ChatCustomer left, ChatCustomer right)
        {
            return string.Compare(left.CalcHostname(), right.CalcHostname());
        }

        private static int CompareByKeyword(ChatCustomer left, ChatCustomer right)
        {
            return string.Compare(left.CalcQueryKeyword(), right.CalcQueryKeyword());
        }

        // 真正的行排序器
        private int RealComparer(ChatCustomer left, ChatCustomer right)
        {
            if (this.SortReversed)
            {
                return currentSortItem.Comparer(right, left);
            }
            return currentSortItem.Comparer(left, right);
        }

        // 获得当前行
        public CustomerRow FindCurrentRow()
        {
            CustomerRow row;

            var ele = this.m_doc.activeElement;
            // Walks up from the focused element to the nearest TR that carries a
            // data-customerid attribute. It returns null when the walk reaches HTML without
            // finding one, and also when the id is no longer in the dictionary.
            while (ele.tagName != "HTML")
            {
                if (ele.tagName == "TR")
                {
                    // UpdateVisible writes this attribute on both the main and the second row, so
                    // focus inside either row resolves to the same customer.
                    object attr = ele.getAttribute("data-customerid", 0);
                    if (attr != null)
                    {
                        this.m_CustomerRows.TryGetValue(attr.ToString(), out row);
                        return row;
                    }
                }
                ele = ele.parentElement;
            }
            return null;
        }

        /// <summary>
        /// Any action other than CustomerRemoved adds or refreshes a row. A removal of a UserId
        /// that is not in the dictionary does nothing.
        /// </summary>
        private void UpdateRow(string action, ChatCustomer customer)
        {
            CustomerRow row;
            if (action != SupportCommand.CustomerRemoved)
            {
                if (this.m_CustomerRows.TryGetValue(customer.UserId, out row) == false)
                {
                    row = new CustomerRow { Parent = this };

                    // The header has 10 cells. The loop creates cells 0 to 8, and cells 4 and 5,
                    // the session count and IP, get extra right padding. The single insertCell
                    // after the loop adds cell 9.
                    int ncell = this.HTMLTableRow_Header.cells.length;
                    row.TableRow = (HTMLTableRow)this.VisitorList.insertRow(this.nSecondRow);
                    row.TableRow.style.backgroundColor = "white";

                    for (int i = 0; i < ncell - 1; i++)
                    {
                        HTMLTableCell cell = (HTMLTableCell)row.TableRow.insertCell(-1);
                        cell.style.whiteSpace = "nowrap";
                        switch (i)
                        {
                            case 4:
                            case 5:
                                cell.style.paddingRight = "24px";
                                break;
                        }
                    }
                    row.TableRow.insertCell(-1);
                    {
                        // Cell 8 follows the admin flag, like the header cell, so that new rows
                        // stay aligned with the header.
                        HTMLTableCell td = (HTMLTableCell)row.TableRow.cells.item(8, 0);
                        td.style.display = this.bAdmin ? "" : "none";
                    }


                    // Because nSecondRow is 1, the second row goes to index 2, directly below the
                    // main row just inserted at index 1.
                    row.SecondRow = (HTMLTableRow)this.VisitorList.insertRow(this.nSecondRow == 1 ? 2 : -1);
                    row.SecondRow.style.backgroundColor = "white";
                    // The second row has an empty first cell and one cell spanning ncell - 1 = 9
                    // columns. Together they match the header's 10 columns.
                    row.SecondRow.insertCell(-1);
                    ((HTMLTableCell)row.SecondRow.insertCell(-1)).colSpan = ncell - 1;

                    // The row is registered only after both DOM rows exist, so Reload and removal
                    // can always detach both.
                    this.m_CustomerRows.Add(customer.UserId, row);
                }
                // The customer object is replaced on each event, so Update and the filters always
                // read the latest data.
                row.Customer = customer;
                row.Update();
            }
            else
            {
                if (this.m_CustomerRows.TryGetValue(customer.UserId, out row))
                {
                    this.m_CustomerRows.Remove(customer.UserId);
                    row.TableRow.removeNode(true);
                    row.SecondRow.removeNode(true);
                }
            }
        }

        /// <summary>
        /// Undoes the AllEvent subscription made in CustomerListBox_Load.
        /// </summary>
        private void CustomerListBox_Disposed(object sender, EventArgs e)
        {
            MyApp.AppClient.AllEvent -= this.AppClient_AllEvent;
        }

        /// <summary>
        /// Binds one customer to a main row and a second row. CurrentCell is a scratch reference
        /// that Update, OnTimer and the IPInfo callback reuse. cachedFilter and cachedMatch memoize
        /// IsMatch per search text.
        /// </summary>
        public class CustomerRow
        {
            public ChatCustomer Customer;
            private string cachedFilter;
            private bool cachedMatch;
            public MyCustomerList Parent;
            public HTMLTableRow SecondRow;
            public HTMLTableRow TableRow;
            private HTMLTableCell CurrentCell;

            #region 项目是否匹配过滤器。匹配代表显示，反之隐藏。
            public bool IsMatch(string filter)
            {
                if (this.Customer.DisplayName.IndexOf(filter, StringComparison.OrdinalIgnoreCase) != -1)
                {
                    return true;
                }
                if (this.Customer.IPAddress.IndexOf(filter, StringComparison.OrdinalIgnoreCase) != -1)
                {
                    return true;
                }
                IPInfo info = new IPInfo(this.Customer.IPAddress);
                if (info.Loaded)
                {
                    if (info.Country.IndexOf(filter, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        return true;
                    }
                    if (info.City.IndexOf(filter, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        return true;
                    }
                }
                if ((this.Customer.Platform != null) && (this.Customer.Platform.IndexOf(filter, StringComparison.OrdinalIgnoreCase) != -1))
                {
                    return true;
                }
                if ((this.Customer.Browser != null) && (this.Customer.Browser.IndexOf(filter, StringComparison.OrdinalIgnoreCase) != -1))
                {
                    return true;
                }
                if ((this.Customer.Department != null) && (this.Customer.Department.IndexOf(filter, StringComparison.OrdinalIgnoreCase) != -1))
                {
                    return true;
                }
                if ((this.Customer.AgentUserName != null) && (this.Customer.AgentUserName.IndexOf(filter, StringComparison.OrdinalIgnoreCase) != -1))
                {
                    return true;
                }
                if ((this.Customer.Email != null) && (this.Customer.Email.IndexOf(filter, StringComparison.OrdinalIgnoreCase) != -1))
                {
                    return true;
                }
                if ((this.Customer.Url != null) && (this.Customer.Url.IndexOf(filter, StringComparison.OrdinalIgnoreCase) != -1))
                {
                    return true;
                }
                if ((this.Customer.Referrer != null) && (this.Customer.Referrer.IndexOf(filter, StringComparison.OrdinalIgnoreCase) != -1))
                {
                    return true;
                }
                string queryKeyword = this.Customer.CalcQueryKeyword();
                if ((queryKeyword != null) && (queryKeyword.IndexOf(filter, StringComparison.OrdinalIgnoreCase) != -1))
                {
                    return true;
                }
                return false;
            }
            #endregion

            /// <summary>
            /// Writes the first 8 characters of the elapsed TimeSpan into cell 2. For example, an
            /// elapsed time of 1 h 2 min 3.5 s converts to "01:02:03.5000000", which is shown as
            /// "01:02:03".
            /// </summary>
            public void OnTimer()
            {
                this.CurrentCell = (HTMLTableCell)this.TableRow.cells.item(2, 0);
                this.CurrentCell.innerText = Convert.ToString((DateTime.Now - this.Customer.BeginTime)).Substring(0, 8);
            }

            /// <summary>
            /// Writes the cells only when UpdateVisible reports the row as visible. Hidden rows
            /// keep stale text until UpdateVisible reveals them and calls Update again.
            /// </summary>
            public void Update()
            {
                if (this.UpdateVisible())
                {
                    this.CurrentCell = (HTMLTableCell)this.TableRow.cells.item(0, 0);
                    this.CurrentCell.innerText = this.Customer.DisplayName;
                    this.CurrentCell.title = this.Customer.UserId;
                    this.CurrentCell = (HTMLTableCell)this.TableRow.cells.item(1, 0);
                    this.CurrentCell.innerText = MyUtility.GetCustomerStatusText(this.Customer.Status);
                    string fcolor = "";
                    string bcolor = "white";
                    // Status picks the row colours. Any status not listed keeps an empty
                    // foreground colour and a white background.
                    switch (this.Customer.Status)
                    {
                        case "Browsing":
                            fcolor = "#00FF00";
                            bcolor = "gray";
                            break;
                        case "Waiting":
                            fcolor = "blue";
                            bcolor = "yellow";
                            break;
                        case "Accepted":
                            fcolor = "red";
                            bcolor = "pink";
                            break;
                        case "Inviting":
                            fcolor = "black";
                            bcolor = "white";
                            break;
                    }
                    this.TableRow.style.backgroundColor = bcolor;
                    this.TableRow.style.color = fcolor;
                    this.SecondRow.style.color = fcolor;

                    int i = 2;
                    this.CurrentCell = (HTMLTableCell)this.TableRow.cells.item(i, 0);
                    this.CurrentCell.innerText = Convert.ToString((DateTime.Now - this.Customer.BeginTime)).Substring(0, 8);
                    this.CurrentCell.title = this.Customer.ActiveTime.ToString("yyyy-MM-dd HH:mm:ss");
                    i++;

                    this.CurrentCell = (HTMLTableCell)this.TableRow.cells.item(i, 0);
                    // Shows the department and the agent joined by a dot, or whichever one is
                    // present, or nothing. For example, department "D1" and agent "a1" give
                    // "D1.a1", and agent "a1" alone gives "a1".
                    if (string.IsNullOrEmpty(this.Customer.Department))
                    {
                        if (string.IsNullOrEmpty(this.Customer.AgentUserName))
                        {
                            this.CurrentCell.innerText = "";
                        }
                        else
                        {
                            this.CurrentCell.innerText = this.Customer.AgentUserName;
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(this.Customer.AgentUserName))
                        {
                            this.CurrentCell.innerText = this.Customer.Department;
                        }
                        else
                        {
                            this.CurrentCell.innerText = this.Customer.Department + "." + this.Customer.AgentUserName;
                        }
                    }
                    i++;

                    this.CurrentCell = (HTMLTableCell)this.TableRow.cells.item(i, 0);
                    this.CurrentCell.innerText = this.Customer.SessionCount.ToString();
                    this.CurrentCell.title = "";
                    i++;

                    this.CurrentCell = (HTMLTableCell)this.TableRow.cells.item(i, 0);
                    this.CurrentCell.innerText = this.Customer.IPAddress;
                    this.CurrentCell.title = "";
                    i++;
                    // Cell 6 is cleared here and filled later by the IPInfo update callback. After
                    // this step i is 7, the platform column.
                    this.CurrentCell = (HTMLTableCell)this.TableRow.cells.item(i, 0);
                    this.CurrentCell.innerHTML = "";
                    this.CurrentCell.title = "";
                    i++;
                    IPInfo info = new IPInfo(this.Customer.IPAddress);
                    // The callback uses the fixed indexes 5 and 6 rather than i, and it catches
                    // every exception and drops it. It puts the country and city into the IP
                    // cell's tooltip and writes CountryAndCity into cell 6.
                    info.RunUpdateHandler((s, e) =>
                    {
                        try
                        {
                            this.CurrentCell = (HTMLTableCell)this.TableRow.cells.item(5, 0);
                            this.CurrentCell.title = this.Customer.IPAddress + "\r\n" + info.Country + "\t" + info.City;
                            this.CurrentCell = (HTMLTableCell)this.TableRow.cells.item(6, 0);
                            this.CurrentCell.innerText = info.CountryAndCity;
                        }
                        catch { }
                    });

                    this.CurrentCell = (HTMLTableCell)this.TableRow.cells.item(i, 0);
                    // Cell 7 holds the platform, browser and lower-cased culture, separated by
                    // tabs. Cell 8 holds the hostname and cell 9 the query keyword.
                    this.CurrentCell.innerText = this.Customer.Platform + "\t" + this.Customer.Browser + "\t" + this.Customer.Culture.ToLower();
                    i++;
                    this.CurrentCell = (HTMLTableCell)this.TableRow.cells.item(i, 0);
                    this.CurrentCell.innerText = this.Hostname;
                    i++;
                    this.CurrentCell = (HTMLTableCell)this.TableRow.cells.item(i, 0);
                    this.CurrentCell.innerText = this.Keyword;

                    // The URL and referrer are joined with a line break. With showService checked
                    // they become the main row's tooltip. Otherwise they are shown as text in the
                    // second row's spanning cell.
                    string tit = string.Format("{0}\r\n{1}", this.Customer.Url, this.Customer.Referrer);
                    if (this.Parent.showService.Checked)
                    {
                        this.TableRow.title = tit;
                    }
                    else
                    {
                        this.TableRow.title = "";
                        this.CurrentCell = (HTMLTableCell)this.SecondRow.cells.item(1, 0);
                        this.CurrentCell.innerText = tit;
                        this.CurrentCell.colSpan = 9;
                    }
                }
            }

            // 更新项可见性，并且返回是否可见
            public bool UpdateVisible()
            {
                this.TableRow.setAttribute("data-customerid", this.Customer.UserId, 0);
                this.SecondRow.setAttribute("data-customerid", this.Customer.UserId, 0);

                if (this.ShouldHide)
                {
                    this.TableRow.style.display = "none";
                    this.SecondRow.style.display = "none";
                    return false;
                }
                // The second row's display depends on showService: "block" when it is checked, the
                // default display otherwise.
                if (this.Parent.showService.Checked)
                {
                    this.SecondRow.style.display = "block";
                }
                else
                {
                    this.SecondRow.style.display = "";
                }
                if (this.TableRow.style.display == "none")
                {
                    this.TableRow.style.display = "";
                    this.Update();
                }
                return true;
            }

            /// <summary>
            /// A null customer value matches the "" entry that ComboBoxAdd stores for nulls. Other
            /// values must equal the selected string exactly.
            /// </summary>
            public static bool ValueEquals(ComboBox box, string val)
            {
                string val2 = (string)box.SelectedItem;
                if (val == null)
                {
                    return string.IsNullOrEmpty(val2);
                }
                return val == val2;
            }

            /// <summary>
            /// Both properties return "" when no customer is attached, and otherwise the value
            /// computed by ChatCustomer.
            /// </summary>
            public string Hostname
            {
                get
                {
                    if (this.Customer != null)
                    {
                        return this.Customer.CalcHostname();
                    }
                    return "";
                }
            }

            public string Keyword
            {
                get
                {
                    if (this.Customer != null)
                    {
                        return this.Customer.CalcQueryKeyword();
                    }
                    return "";
                }
            }

            /// <summary>
            /// Returns true at the first rule that applies. showAnon hides customers whose
            /// AgentUserId is not the current user's, showVisitor hides anonymous customers,
            /// showIgnore hides customers that IgnoreForm.IsIgnore reports, and showWaiting hides
            /// Accepted customers. After these come the text filter and the combo filters.
            /// </summary>
            public bool ShouldHide
            {
                get
                {
                    if (this.Parent.showAnon.Checked && !MyApp.AppClient.IsMyInfo(Customer.AgentUserId))
                    {
                        return true;
                    }
                    if (this.Parent.showVisitor.Checked && this.Customer.IsAnonymous)
                    {
                        return true;
                    }
                    if (this.Parent.showIgnore.Checked && IgnoreForm.IsIgnore(this.Customer))
                    {
                        return true;
                    }
                    if (this.Parent.showWaiting.Checked && (this.Customer.Status == "Accepted"))
                    {
                        return true;
                    }
                    // The search text is trimmed, and a blank result turns the text filter off.
                    // IsMatch runs again only when the trimmed text differs from the text cached
                    // by the last check.
                    string search = this.Parent.VisitorList_Filter.Text.Trim();

                    if (search != "")
                    {
                        if (this.cachedFilter != search)
                        {
                            this.cachedMatch = this.IsMatch(search);
                            this.cachedFilter = search;
                        }
                        if (!this.cachedMatch)
                        {
                            return true;
                        }
                    }
                    // Selected index 0 (or none) is treated as "no filter" for these three combo boxes. Each
                    // box is compared with the customer field that ComboBoxAdd fills it from.
                    if ((this.Parent.DepartmentFilter.SelectedIndex > 0) && !ValueEquals(this.Parent.DepartmentFilter, this.Customer.Department))
                    {
                        return true;
                    }
                    if ((this.Parent.AgentFilter.SelectedIndex > 0) && !ValueEquals(this.Parent.AgentFilter, this.Customer.AgentUserName))
                    {
                        return true;
                    }
                    // The region filter looks up the customer's country through IPInfo on every
                    // check.
                    return ((this.Parent.RegionFilter.SelectedIndex > 0) && !ValueEquals(this.Parent.RegionFilter, new IPInfo(this.Customer.IPAddress).Country));
                }
            }
        }

        /// <summary>
        /// Pairs a caption with a comparer. ToString returns Text, so the SortOrder combo box shows
        /// the caption.
        /// </summary>
        public class SortItem
        {
            public Comparison<ChatCustomer> Comparer;
            public string Text;

            public override string ToString()
            {
                return this.Text;
            }
        }
    }
}
