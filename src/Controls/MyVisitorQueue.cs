/*
 * Shows a WinForms list of visitors waiting for help and keeps it in step with the chat client's
 * customer notifications. On load it subscribes to the client's Connected and CustomerChanged
 * events and detaches them again when the control is disposed. Each customer notification first
 * runs the agent's automatic accept or invite rules, then removes, refreshes or adds the visitor's
 * row depending on status. A one-second timer raises a balloon and a sound for the first
 * non-ignored visitor who has waited more than a minute.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Threading;
using System.Collections.Specialized;
using CSharpWin;

namespace LiveSupport.Controls
{
	/// <summary>
	/// 客户列表
	/// </summary>
	public class MyVisitorQueue : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Each item's Tag holds the ChatCustomer it shows. Subitems 1 and 2 hold department and
		/// agent name, which updateListViewItem indexes directly.
		/// </summary>
		private System.Windows.Forms.ListView lstVisitors;
		private System.Windows.Forms.Panel toolbar;
		private System.Windows.Forms.ColumnHeader VisitorIdHeader;
		private System.Windows.Forms.ColumnHeader DepartmentHeader;
		private System.Windows.Forms.ColumnHeader AgentHeader;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Enabled with a 1000 ms interval in InitializeComponent; drives timer1_Tick.
		/// </summary>
		private System.Windows.Forms.Timer timer1;
		private CSharpWin.ButtonEx btnAcceptVisitor;
		/// <summary>
		/// Accepts the first non-ignored row in list order, whatever is selected; btnAcceptVisitor
		/// accepts only the selected row.
		/// </summary>
		private CSharpWin.ButtonEx cmdAcceptVisitor;
		private CSharpWin.ButtonEx btnShowVisitorInfo;
		/// <summary>
		/// Format strings with one {0} placeholder; timer1_Tick joins CustomerWaitingForHelp and
		/// CustomerWaitedSeconds into one balloon text.
		/// </summary>
		public string CustomerWaitedSeconds;
		public string CustomerWaitingForHelp;
		public string TextIgnored;
		private CSharpWin.ButtonEx cmdOptions;
		private CSharpWin.ButtonEx btnIgnore;

		public MyVisitorQueue()
		{
			this.CustomerWaitedSeconds = "顾客已等待{0}秒";
			this.CustomerWaitingForHelp = "顾客{0}正在等待人工帮助";
			this.TextIgnored = " (已忽略)";

			InitializeComponent();
			Localizer.Instance.Register(this);
		}

		private void MyVisitorQueue_Load(object sender, System.EventArgs e)
		{
			// Subscriptions are made on Load rather than in the constructor and are undone in
			// Control_Disposed.
			MyApp.AppClient.Connected +=new EventHandler(handleConnected);
			MyApp.AppClient.AttachChatEvent(ChatEvents.CustomerChanged, new ChatEventHandler(handleChatEvent));
			MyApp.AppClient.AttachChatEvent("BeforeSendText", new ChatEventHandler(setAcceptMode));
			this.Disposed += new EventHandler(Control_Disposed);

			// When the client is already connected, the list is filled now instead of waiting for
			// a Connected event.
			if (MyApp.AppClient.IsConnected())
			{
				handleConnected(sender, e);
			}
		}
		private void handleConnected(object sender, System.EventArgs e)
		{
			// Rebuilds the list from scratch. Waiting and Accepted customers both pass through
			// handleChatEvent as Added, so the automatic rules run for each, but only Waiting ones
			// end up as rows.
			lstVisitors.Items.Clear();
			foreach(ChatCustomer c in MyApp.AppClient.Customers)
			{
				if (c.Status == "Waiting")
				{
					handleChatEvent(ChatEvents.CustomerChanged,ChatActions.Added,c,null,null);
				}
				if (c.Status == "Accepted")
				{
					handleChatEvent(ChatEvents.CustomerChanged, ChatActions.Added, c,null,null);
				}
			}
			// The list was just rebuilt with no selection, so the selection buttons start
			// disabled.
			this.btnAcceptVisitor.Enabled = false;
			this.btnShowVisitorInfo.Enabled = false;
			this.cmdAcceptVisitor.Enabled = lstVisitors.Items.Count > 0;
		}

		/// <summary>
		/// 当WORKSTATION收到ChatEvents.CustomerChanged的通知时，做相应的处理。
		/// </summary>
		/// <param name="eventType">固定为ChatEvents.CustomerChanged</param>
		/// <param name="notifyType">通知类型，ChatActions.Added、Changed、Removed之一：增加、更新、删除</param>
		/// <param name="notifyData"> ChatCustomer类型对象</param>
		/// <param name="param2"></param>
		/// <param name="param3"></param>
		private void handleChatEvent(string eventType, string notifyType, object notifyData, object param2, object param3)
		{
			// Notifications whose data is not a ChatCustomer are ignored.
			ChatCustomer c = notifyData as ChatCustomer;
			if(c != null)
			{
				// The automatic rules run on every notification, Removed included, before the list
				// is touched.
				handleWaitingQueueChange(notifyType , c );
				// A customer who is no longer Waiting, or was removed, loses its row; rows match
				// on UserId ignoring case, and only the first match is removed.
				if (c.Status != "Waiting" || notifyType == ChatActions.Removed)
				{
				    foreach (ListViewItem p in this.lstVisitors.Items)
				    {
				        ChatCustomer c2 = (ChatCustomer)p.Tag;
				        if (string.Equals(c2.UserId, c.UserId, StringComparison.InvariantCultureIgnoreCase))
				        {
				            this.lstVisitors.Items.Remove(p);
				            this.cmdAcceptVisitor.Enabled = this.lstVisitors.Items.Count > 0;
				            break;
				        }
				    }
				}
				//如果访客已经进入排队
				if (c.Status == "Waiting" && notifyType != ChatActions.Removed)
				{
					//判断是否已经在显示
				    foreach (ListViewItem p in this.lstVisitors.Items)
				    {
				        // An existing row gets the new customer object and refreshed text, and the
				        // method returns, so no duplicate row is added and the main window is not
				        // raised again.
				        ChatCustomer c2 = (ChatCustomer)p.Tag;
				        if (string.Equals(c2.UserId, c.UserId, StringComparison.InvariantCultureIgnoreCase))
				        {
				            p.Tag = c;
				            updateListViewItem(p);
				            return;
				        }
				    }
		
					//判断是否该由当前座席提示
		
					if(MyApp.AppClient.GetProperty("TransferDispatchType") == "Scripts")
					{
						// In script dispatch mode the first Department element whose Name matches
						// the customer's department decides: if no Operator in it has this agent's
						// UserId, the visitor is not shown. When no department matches, the
						// visitor is shown.
						XmlDocument docObj = new XmlDocument();
						// With no resolver, loading the XML resolves no external entities or DTDs.
						docObj.XmlResolver = null;
						docObj.LoadXml(MyApp.AppClient.LastDepartmentXml);
						foreach(XmlElement objDepartmentElement in docObj.DocumentElement.SelectNodes("Department"))
						{
							if(string.Equals(objDepartmentElement.GetAttribute("Name"),c.Department,StringComparison.OrdinalIgnoreCase))
							{
								bool isInQueue = false;
								foreach(XmlElement objOperatorElement in objDepartmentElement.SelectNodes("Operator"))
								{
									if(string.Equals(objOperatorElement.GetAttribute("UserId"),MyApp.AppClient.MyInfo.UserId,StringComparison.OrdinalIgnoreCase))
									{
										isInQueue = true;
									}
								}
								// Leaving the department loop falls through to adding the row.
								if(isInQueue)
								{
									break;
								}
								else
								{
									return;
								}
							}
						}
					}
					ListViewItem item=new ListViewItem();
					item.Tag=c;
					item.Text=c.DisplayName;
					item.SubItems.Add(c.Department);
					item.SubItems.Add(c.AgentUserName);
					this.lstVisitors.Items.Add(item);
					this.cmdAcceptVisitor.Enabled = this.lstVisitors.Items.Count > 0;
		
					// A visitor who is not ignored brings the main window forward. It waits in the
					// queue for the agent, or for the auto mode in handleWaitingQueueChange.
					if(!LiveSupport.Forms.IgnoreForm.IsIgnore(c))
					{
						MyApp.MainForm.Show();
						MyApp.MainForm.Focus();
						this.lstVisitors.Focus();
					}
				}
		
			}
		}
		//当进线时，设置进线方式
		private void setAcceptMode(string eventType,string notifyType,object notifyData,object param2 ,object param3)
		{
		}
		
		/// <summary>
		/// Picks a settings prefix by status, AcceptMode for Accepted and InviteMode for Waiting,
		/// and drops it when the mode is not enabled, the agent is not Online, or VisitorOnly
		/// excludes an anonymous customer. Changed notifications then test text and URL patterns;
		/// Added notifications test the waiting time. For example, with InviteMode.Enabled "true",
		/// status Waiting and TextMatch "vip|guest", a Changed customer named "VIP" matches and
		/// DoAcceptCustomer is called.
		/// </summary>
		private static void handleWaitingQueueChange(string notifyType , ChatCustomer c)
		{
			//忽略的访客不做额外处理
			if(!LiveSupport.Forms.IgnoreForm.IsIgnore(c))
			{
				//判断是否还可以接受访客
				#region 如果还可以接受访客
				NameValueCollection myInfo = MyApp.AppClient.MyInfo.PrivateProperties ;
				// A null key means no rule applies; each later step tests it.
				string settingKey = null;
				if (c.Status == "Accepted")
				{
					settingKey = "AppClient.AcceptMode";
				}
				else if (c.Status == "Waiting")
				{
					settingKey = "AppClient.InviteMode" ;
				}
				// The rule applies only while the mode's Enabled flag is "true" and the agent is
				// Online.
				if(settingKey != null
					&& (myInfo[settingKey + ".Enabled"] != "true"
					|| MyApp.AppClient.MyInfo.OnlineStatus != "Online")
					)
				{
					settingKey = null;
				}
				if(settingKey != null
					&& myInfo[settingKey + ".VisitorOnly"] == "true"
					&& c.IsAnonymous)
				{
					settingKey = null;
				}
				if(settingKey != null && notifyType==ChatActions.Changed)
				{
					#region 如果满足访客发言直接进粗
					// Checked in order: UserName or DisplayName must equal a TextMatch entry,
					// while Url or Referrer need only contain a UrlMatch entry.
					bool isMatch = false;
					if(matchPattern(myInfo[settingKey+".TextMatch"],c.UserName,true))
						isMatch = true;
					else if(matchPattern(myInfo[settingKey+".TextMatch"],c.DisplayName,true))
						isMatch = true;
					else if(matchPattern(myInfo[settingKey+".UrlMatch"],c.Url,false))
						isMatch = true;
					else if(matchPattern(myInfo[settingKey+".UrlMatch"],c.Referrer,false))
						isMatch = true;
					if(isMatch)
					{
						// Nothing happens unless MyApp.CanHandleMoreCustomer allows another
						// customer.
						if(MyApp.CanHandleMoreCustomer())
						{
							if(c.Status=="Waiting")
							{
								MyApp.DoAcceptCustomer(c.UserId);
							}
							if(c.Status == "Accepted")
							{
								MyApp.DoInviteCustomer(c.UserId);
							}
						}
					}
					#endregion
				}
				if(settingKey != null && notifyType==ChatActions.Added)
				{
					#region 如果访客等待时间超过设定时间，那么直接进粗。
					int seconds ;
					// A missing or non-numeric ElapsedSeconds skips the check, and zero or less
					// disables it. With 30, a customer whose BeginTime is 45 s ago qualifies.
					if(int.TryParse(myInfo[settingKey+".ElapsedSeconds"],out seconds))
					{
						if(seconds > 0 && DateTime.Now - c.BeginTime > TimeSpan.FromSeconds(seconds)
							&& MyApp.CanHandleMoreCustomer())
						{
							if(c.Status == "Waiting")
							{
								MyApp.DoAcceptCustomer(c.UserId);
							}
							if(c.Status == "Accepted")
							{
								MyApp.DoInviteCustomer(c.UserId);
							}
						}
					}
					#endregion
				}
				#endregion
			}
		
			
		}
		private void mnuAcceptVisitor(object sender, System.EventArgs e)
		{
			// MultiSelect is false, so at most one customer is accepted.
			foreach(ListViewItem li in this.lstVisitors.SelectedItems)
			{
				ChatCustomer cust = (ChatCustomer)li.Tag;
				MyApp.DoAcceptCustomer(cust.UserId);
			}
		}
		private void cmdAcceptVisitor_Click(object sender, System.EventArgs e)
		{
			// Does nothing if every row is ignored or the list is empty.
			foreach(ListViewItem li in this.lstVisitors.Items)
			{
				ChatCustomer cust = (ChatCustomer)li.Tag;
				if(!LiveSupport.Forms.IgnoreForm.IsIgnore(cust))
				{
					MyApp.DoAcceptCustomer(cust.UserId);
					break;
				}
			}
		}

		private void cmdOptions_Click(object sender, System.EventArgs e)
		{
            using (OptionsForm form = new OptionsForm())
            {
                // The tab index is set from a callback registered with AsyncManager before the
                // modal dialog is shown.
                AsyncManager.AddCallback(delegate
                {
                    form.SetTabPageIndex("4");
                });
                form.ShowDialog(this);
            }
		}

		
		private void mnuShowVisitorInfo(object sender, System.EventArgs e)
		{
			// Opens one modal details dialog per selected row, one after another.
			foreach(ListViewItem li in this.lstVisitors.SelectedItems)
			{
				ChatCustomer c = (ChatCustomer)li.Tag;
				using (CustomerDetailsForm form = new CustomerDetailsForm(c))
				{
				    form.ShowDialog(this);
				}
			}
		}
		private void btnIgnore_Click(object sender, System.EventArgs e)
		{
			foreach(ListViewItem item in lstVisitors.SelectedItems)
			{
				ChatCustomer c = (ChatCustomer)item.Tag;
				LiveSupport.Forms.IgnoreForm.ShowIgnoreDialog(c);
				// Refreshes the row so the ignored suffix reflects the dialog's outcome; the
				// button state is recomputed afterwards.
				updateListViewItem(item);
			}
			lstVisitors_SelectedIndexChanged(lstVisitors,System.EventArgs.Empty);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components !=null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		#region 代码由窗体设计器出具

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lstVisitors = new System.Windows.Forms.ListView();
			this.VisitorIdHeader = new System.Windows.Forms.ColumnHeader();
			this.DepartmentHeader = new System.Windows.Forms.ColumnHeader();
			this.AgentHeader = new System.Windows.Forms.ColumnHeader();
			this.toolbar = new System.Windows.Forms.Panel();
			this.cmdOptions = new CSharpWin.ButtonEx();
			this.btnIgnore = new CSharpWin.ButtonEx();
			this.btnShowVisitorInfo = new CSharpWin.ButtonEx();
			this.btnAcceptVisitor = new CSharpWin.ButtonEx();
			this.cmdAcceptVisitor = new CSharpWin.ButtonEx();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.toolbar.SuspendLayout();
			this.SuspendLayout();
			// 
			// lstVisitors
			// 
			this.lstVisitors.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						  this.VisitorIdHeader,
																						  this.DepartmentHeader,
																						  this.AgentHeader});
			this.lstVisitors.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstVisitors.ForeColor = System.Drawing.Color.Firebrick;
			this.lstVisitors.FullRowSelect = true;
			this.lstVisitors.Location = new System.Drawing.Point(0, 0);
			this.lstVisitors.MultiSelect = false;
			this.lstVisitors.Name = "lstVisitors";
			this.lstVisitors.Size = new System.Drawing.Size(246, 204);
			this.lstVisitors.TabIndex = 0;
			this.lstVisitors.UseCompatibleStateImageBehavior = false;
			this.lstVisitors.View = System.Windows.Forms.View.Details;
			this.lstVisitors.SelectedIndexChanged += new System.EventHandler(this.lstVisitors_SelectedIndexChanged);
			// 
			// VisitorIdHeader
			// 
			this.VisitorIdHeader.Text = "访客";

			this.VisitorIdHeader.Width = 85;
			// 
			// DepartmentHeader
			// 
			this.DepartmentHeader.Text = "部门";
			this.DepartmentHeader.Width = 80;
			// 
			// AgentHeader
			// 
			this.AgentHeader.Text = "座席";
			this.AgentHeader.Width = 70;
			// 
			// toolbar
			// 
			this.toolbar.Controls.Add(this.cmdAcceptVisitor);
			this.toolbar.Controls.Add(this.cmdOptions);
			this.toolbar.Controls.Add(this.btnIgnore);
			this.toolbar.Controls.Add(this.btnShowVisitorInfo);
			this.toolbar.Controls.Add(this.btnAcceptVisitor);
			this.toolbar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.toolbar.Location = new System.Drawing.Point(0, 204);
			this.toolbar.Name = "toolbar";
			this.toolbar.Size = new System.Drawing.Size(246, 64);
			this.toolbar.TabIndex = 1;
			// 
			// cmdOptions
			// 
			this.cmdOptions.ForeColor = System.Drawing.Color.White;
			this.cmdOptions.Image = global::LiveSupport.Properties.Resources.history;
			this.cmdOptions.Location = new System.Drawing.Point(125, 6);
			this.cmdOptions.Name = "cmdOptions";
			this.cmdOptions.Size = new System.Drawing.Size(110, 24);
			this.cmdOptions.TabIndex = 6;
			this.cmdOptions.Text = "历史记录";
			this.cmdOptions.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.cmdOptions.UseVisualStyleBackColor = true;
			this.cmdOptions.Click += new System.EventHandler(this.cmdOptions_Click);
			// 
			// btnIgnore
			// 
			this.btnIgnore.Enabled = false;
			this.btnIgnore.ForeColor = System.Drawing.Color.White;
			this.btnIgnore.Image = global::LiveSupport.Properties.Resources.icon_ignore;
			this.btnIgnore.Location = new System.Drawing.Point(163, 34);
			this.btnIgnore.Name = "btnIgnore";
			this.btnIgnore.Size = new System.Drawing.Size(72, 24);
			this.btnIgnore.TabIndex = 5;
			this.btnIgnore.Text = "忽略";
			this.btnIgnore.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.btnIgnore.UseVisualStyleBackColor = true;
			this.btnIgnore.Click += new System.EventHandler(this.btnIgnore_Click);
			// 
			// btnShowVisitorInfo
			// 
			this.btnShowVisitorInfo.ForeColor = System.Drawing.Color.White;
			this.btnShowVisitorInfo.Image = global::LiveSupport.Properties.Resources.profile;
			this.btnShowVisitorInfo.Location = new System.Drawing.Point(86, 34);
			this.btnShowVisitorInfo.Name = "btnShowVisitorInfo";
			this.btnShowVisitorInfo.Size = new System.Drawing.Size(72, 24);
			this.btnShowVisitorInfo.TabIndex = 4;
			this.btnShowVisitorInfo.Text = "详情";
			this.btnShowVisitorInfo.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.btnShowVisitorInfo.UseVisualStyleBackColor = true;
			this.btnShowVisitorInfo.Click += new System.EventHandler(this.mnuShowVisitorInfo);
			// 
			// btnAcceptVisitor
			// 
			this.btnAcceptVisitor.ForeColor = System.Drawing.Color.White;
			this.btnAcceptVisitor.Image = global::LiveSupport.Properties.Resources.accept;
			this.btnAcceptVisitor.Location = new System.Drawing.Point(5, 35);
			this.btnAcceptVisitor.Name = "btnAcceptVisitor";
			this.btnAcceptVisitor.Size = new System.Drawing.Size(72, 24);
			this.btnAcceptVisitor.TabIndex = 3;
			this.btnAcceptVisitor.Text = "开始";
			this.btnAcceptVisitor.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.btnAcceptVisitor.UseVisualStyleBackColor = true;
			this.btnAcceptVisitor.Click += new System.EventHandler(this.mnuAcceptVisitor);
			// 
			// cmdAcceptVisitor
			// 
			this.cmdAcceptVisitor.ForeColor = System.Drawing.Color.White;
			this.cmdAcceptVisitor.Image = global::LiveSupport.Properties.Resources.accept;
			this.cmdAcceptVisitor.Location = new System.Drawing.Point(5, 6);
			this.cmdAcceptVisitor.Name = "btnAcceptVisitor";
			this.cmdAcceptVisitor.Size = new System.Drawing.Size(110, 24);
			this.cmdAcceptVisitor.TabIndex = 1;
			this.cmdAcceptVisitor.Text = "接入客户";
			this.cmdAcceptVisitor.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.cmdAcceptVisitor.UseVisualStyleBackColor = true;
			this.cmdAcceptVisitor.Click += new System.EventHandler(this.cmdAcceptVisitor_Click);
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 1000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// MyVisitorQueue
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lstVisitors,
																		  this.toolbar});
			this.Name = "MyVisitorQueue";
			this.Size = new System.Drawing.Size(246, 268);
			this.Load += new System.EventHandler(this.MyVisitorQueue_Load);
			this.toolbar.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		
		#region 辅助
		private static bool matchPattern(string matchText , string searchText, bool bMustEqual)
		{
			if(matchText == null || matchText.Length == 0)
			{
				return false;
			}
			if(searchText == null || searchText.Length == 0)
				return false;
			searchText = searchText.ToLower();
			
			foreach(string s in matchText.Split('|',',','/','\r','\n'))
			{
				string key = s.Trim().ToLower();
				if(key.Length == 0)
				{
					continue;
				}
				if(bMustEqual)
				{
					if(searchText.Equals(key))
					{
						return true;
					}
				}
				else
				{
					if(searchText.Contains(key))
					{
						return true;
					}
				}
			}
			return false;
		}
		#endregion

		private void lstVisitors_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.btnAcceptVisitor.Enabled = false;
			this.btnShowVisitorInfo.Enabled = false;
			this.btnIgnore.Enabled = false;

			// The loop only detects that at least one row is selected; with none, all three
			// buttons stay disabled.
			foreach(ListViewItem li in this.lstVisitors.SelectedItems)
			{
				this.btnIgnore.Enabled = true;
				this.btnAcceptVisitor.Enabled = true;
				this.btnShowVisitorInfo.Enabled = true;
			}
		}

		/// <summary>
		/// 定时器每秒提醒等待超过一分钟的访客。
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
            // Created lazily on the first balloon of this tick.
            EventHandler handler = null;
            foreach (ListViewItem item in this.lstVisitors.Items)
            {
                TimeSpan span;
                ChatCustomer customer = (ChatCustomer) item.Tag;
                if (!LiveSupport.Forms.IgnoreForm.IsIgnore(customer))
                {
                    span = DateTime.Now - customer.BeginTime;
                    // Only the first qualifying row in list order gets a balloon before the loop
                    // stops; since the timer fires every second, the balloon repeats each tick
                    // while that visitor waits. The waited time is truncated to whole seconds, so
                    // 75.4 s shows as 75.
                    if (span.TotalSeconds > 60)
                    {
                        if (handler == null)
                        {
                            handler = new EventHandler(this.ShowMainWindowFromBalloon);
                        }
                        MyApp.ShowBalloonInfo(customer.Department,
                            string.Format(this.CustomerWaitingForHelp, customer.DisplayName) +
                            string.Format(this.CustomerWaitedSeconds, (int)span.TotalSeconds), handler);
                        // Plays the sound only when the clock's current second is a multiple of 5,
                        // so about every fifth tick.
                        if ((DateTime.Now.Second % 5) == 0)
                        {
                            MyApp.PlaySound("sound1");
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Assumes the item has at least two subitems, as rows built in handleChatEvent do; ignored
        /// customers get TextIgnored appended to their name.
        /// </summary>
        private void updateListViewItem(ListViewItem item)
        {
            ChatCustomer customer = (ChatCustomer) item.Tag;
            item.Text = customer.DisplayName;
            item.SubItems[1].Text = customer.Department;
            item.SubItems[2].Text = customer.AgentUserName;
            if (LiveSupport.Forms.IgnoreForm.IsIgnore(customer))
            {
                item.Text = customer.DisplayName + this.TextIgnored;
            }
        }
		private void ShowMainWindow(object sender , System.EventArgs e)
		{
			MyApp.MainForm.Show();
			MyApp.MainForm.Focus();
			this.lstVisitors.Focus();
		}
		/// <summary>
		/// Removes the handlers attached in MyVisitorQueue_Load so the client stops calling into a
		/// disposed control.
		/// </summary>
		private void Control_Disposed(object sender, System.EventArgs e)
		{
			MyApp.AppClient.Connected -= new EventHandler(handleConnected);
			MyApp.AppClient.DetachChatEvent(ChatEvents.CustomerChanged, new ChatEventHandler(handleChatEvent));
			MyApp.AppClient.DetachChatEvent("BeforeSendText", new ChatEventHandler(setAcceptMode));
		}
		/// <summary>
		/// Runs when the waiting-visitor balloon from timer1_Tick is clicked.
		/// </summary>
		private void ShowMainWindowFromBalloon(object sender , System.EventArgs e)
		{
			MyApp.MainForm.Show();
			MyApp.MainForm.Focus();
			this.lstVisitors.Focus();
		}
	}
}
