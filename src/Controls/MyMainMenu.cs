/*
 * Provides the top menu bar of the support client as a docked user control, with a second tool
 * strip that shows the agent's own presence status and lets them change it. Menu clicks either
 * open forms or call MyApp.AppClient to connect, disconnect or set an online status. After
 * loading, the control subscribes to the client's connected, disconnected and user-information
 * events, and each one re-runs SetupComponent. SetupComponent reads MyInfo to relabel the status
 * button and to decide whether the status strip is shown. The subscriptions are removed when the
 * control is disposed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CSharpWin;
using LiveSupport.Forms;
using LiveSupport.Management;
using LiveSupport.Properties;

namespace LiveSupport.Controls
{
	public class MyMainMenu : UserControl
	{
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem offlineToolStripMenuItem_TSMenuItem4;
		private System.Windows.Forms.ToolStripMenuItem offlineToolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem isAwayToolStripMenuItem_TSMenuItem4;
		private System.Windows.Forms.ToolStripMenuItem isAwayToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem isBlockedToolStripMenuItem_TSMenuItem4;
		private System.Windows.Forms.ToolStripMenuItem isBlockedToolStripMenuItem;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStripMenuItem setOnlineToolStripMenuItem_TSMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem toolStripMemberStatus;
		private System.Windows.Forms.ToolStripMenuItem debugMenu;
		private System.Windows.Forms.ToolStripMenuItem disConnectToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem previousSessionsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem resourceGeneratorToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem helpMenu;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.ToolStripMenuItem membersToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem showProperties;
		private System.Windows.Forms.MenuStrip mainMenu;
		private System.Windows.Forms.ToolStripMenuItem serverStatusToolStripMenuItem;
		private System.Windows.Forms.ToolStripDropDownButton toolbtnMemberStatus;
		private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem cannedImgToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem cannedMsgToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem cannedurlToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem isOnlineToolStripMenuItem_TSMenuItem4;
		private System.Windows.Forms.ToolStripMenuItem isOnlineToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem soundToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem historyToolStripMenuItem_TSMenuItem5;
		private System.Windows.Forms.ToolStripMenuItem propertyGridToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem debugToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem toolBarMenu;
		private System.Windows.Forms.ToolStripMenuItem dataToolStripMenuItem;
		private System.Windows.Forms.ToolStrip toolMemberStatus;
		private System.Windows.Forms.ToolStripLabel txtMemberStatus;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripMenuItem feedbackToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem agentSessionsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem felicitationsToolStripMenuItem;
		
		/// <summary>
		/// The constructor uses base.Dock because the Dock override also writes mainMenu.Dock and
		/// toolMemberStatus.Dock, and those are still null until InitializeComponent runs. The
		/// status strip starts hidden, and SetupComponent shows it later if needed.
		/// </summary>
		public MyMainMenu()
		{
			base.Dock = DockStyle.Top;
			this.AutoSize = true;
			
			this.InitializeComponent();
			
			toolMemberStatus.Visible = false;
			
			Localizer.Instance.Register(this);
		}
		
		void application_About(object sender, EventArgs e)
		{
			using (AboutForm form = new AboutForm())
			{
				form.ShowDialog(this);
			}
		}
		
		/// <summary>
		/// The three subscribed events all lead to the same full refresh. Any other event name does
		/// nothing here.
		/// </summary>
		private void OnChatEvent(string evt, string name, object param1, object param2, object param3)
		{
			if (evt == ChatClientOpCodes.ev_Connected)
				SetupComponent();

			if (evt == ChatClientOpCodes.ev_Disconnected)
				SetupComponent();

			if (evt == ChatEvents.UserInformationChanged)
				SetupComponent();
		}
		
		/// <summary>
		/// The menu-bar status items and the matching *_TSMenuItem4 items on the status strip's
		/// drop-down send the same SetOnlineStatus values, so both paths end in the same client
		/// call.
		/// </summary>
		void isOnlineToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MyApp.AppClient.SetOnlineStatus(LCC.Data.ChatBuddy.Status_Online);
		}
		
		void isAwayToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MyApp.AppClient.SetOnlineStatus(LCC.Data.ChatBuddy.Status_Away);
		}
		
		void isBlockedToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MyApp.AppClient.SetOnlineStatus(LCC.Data.ChatBuddy.Status_Blocked);
		}
		
		void offlineToolStripMenuItem1_Click(object sender, EventArgs e)
		{
			MyApp.AppClient.SetOnlineStatus(LCC.Data.ChatBuddy.Status_Offline);
		}
		
		void setOnlineToolStripMenuItem_TSMenuItem1_Click(object sender, EventArgs e)
		{
			MyApp.AppClient.Connect();
		}
		
		/// <summary>
		/// Runs each time the first menu opens, so login and logout are enabled according to the
		/// connection state at that moment. Exactly one of the two is enabled.
		/// </summary>
		void connectToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
		{
			setOnlineToolStripMenuItem_TSMenuItem1.Enabled = !MyApp.AppClient.IsConnected();
			disConnectToolStripMenuItem.Enabled = MyApp.AppClient.IsConnected();
		}
		
		void disConnectToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MyApp.AppClient.Disconnect(true);
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		private void exitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MyApp.MainForm.CloseAndExit();
		}
		
		/// <summary>
		/// Opens the same SessionsForm type as previousSessionsToolStripMenuItem_Click_1, but
		/// switched to admin mode rather than agent mode.
		/// </summary>
		void previousSessionsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MyApp.ShowSingletonForm<SessionsForm>().SetAdminMode();
		}
		
		/// <summary>
		/// ShowDialog does not dispose a modal form when it closes, so the using block disposes it
		/// once the dialog returns. The other dialog handlers follow the same pattern.
		/// </summary>
		void resourceGeneratorToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using (ResourceGenerator form = new ResourceGenerator())
			{
				form.StartPosition = FormStartPosition.CenterParent;
				form.ShowDialog(this);
			}
		}
		
		/// <summary>
		/// Builds the menu tree and sets up the status strip. Each item's Click or DropDownOpening
		/// event is wired to a handler in this class. Layout is suspended while the items are added
		/// and resumed at the end. The controls are added label first and menu last, so under Top
		/// docking the menu strip sits above the status strip and the label sits below both.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu = new System.Windows.Forms.MenuStrip();
			this.toolStripMemberStatus = new System.Windows.Forms.ToolStripMenuItem();
			this.setOnlineToolStripMenuItem_TSMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.disConnectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.membersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolBarMenu = new System.Windows.Forms.ToolStripMenuItem();
			this.isOnlineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.isAwayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.isBlockedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.offlineToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.showProperties = new System.Windows.Forms.ToolStripMenuItem();
			this.soundToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.serverStatusToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.previousSessionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.dataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.historyToolStripMenuItem_TSMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.felicitationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.agentSessionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.feedbackToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.cannedurlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.cannedImgToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.cannedMsgToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpMenu = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.debugMenu = new System.Windows.Forms.ToolStripMenuItem();
			this.debugToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.propertyGridToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.resourceGeneratorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolMemberStatus = new System.Windows.Forms.ToolStrip();
			this.txtMemberStatus = new System.Windows.Forms.ToolStripLabel();
			this.toolbtnMemberStatus = new System.Windows.Forms.ToolStripDropDownButton();
			this.isOnlineToolStripMenuItem_TSMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
			this.isAwayToolStripMenuItem_TSMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
			this.isBlockedToolStripMenuItem_TSMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
			this.offlineToolStripMenuItem_TSMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
			this.lblStatus = new System.Windows.Forms.Label();
			this.mainMenu.SuspendLayout();
			this.toolMemberStatus.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu
			// 
			this.mainMenu.BackColor = System.Drawing.SystemColors.Menu;
			this.mainMenu.GripMargin = new System.Windows.Forms.Padding(2);
			this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.toolStripMemberStatus,
									this.toolBarMenu,
									this.showProperties,
									this.dataToolStripMenuItem,
									this.helpMenu,
									this.debugMenu});
			this.mainMenu.Location = new System.Drawing.Point(0, 0);
			this.mainMenu.Name = "mainMenu";
			this.mainMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.mainMenu.ShowItemToolTips = true;
			this.mainMenu.Size = new System.Drawing.Size(675, 25);
			this.mainMenu.TabIndex = 0;
			this.mainMenu.Text = "mainMenu";
			// 
			// toolStripMemberStatus
			// 
			this.toolStripMemberStatus.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.setOnlineToolStripMenuItem_TSMenuItem1,
									this.disConnectToolStripMenuItem,
									this.toolStripSeparator2,
									this.membersToolStripMenuItem,
									this.toolStripSeparator5,
									this.exitToolStripMenuItem});
			this.toolStripMemberStatus.Name = "toolStripMemberStatus";
			this.toolStripMemberStatus.Size = new System.Drawing.Size(56, 21);
			this.toolStripMemberStatus.Text = "telnono&G";
			this.toolStripMemberStatus.DropDownOpening += new System.EventHandler(this.connectToolStripMenuItem_DropDownOpening);
			// 
			// setOnlineToolStripMenuItem_TSMenuItem1
			// 
			this.setOnlineToolStripMenuItem_TSMenuItem1.Image = global::LiveSupport.Properties.Resources.connect2;
			this.setOnlineToolStripMenuItem_TSMenuItem1.Name = "setOnlineToolStripMenuItem_TSMenuItem1";
			this.setOnlineToolStripMenuItem_TSMenuItem1.Size = new System.Drawing.Size(152, 22);
			this.setOnlineToolStripMenuItem_TSMenuItem1.Text = "登录&I";
			this.setOnlineToolStripMenuItem_TSMenuItem1.Click += new System.EventHandler(this.setOnlineToolStripMenuItem_TSMenuItem1_Click);
			// 
			// disConnectToolStripMenuItem
			// 
			this.disConnectToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.icon_disconnect;
			this.disConnectToolStripMenuItem.Name = "disConnectToolStripMenuItem";
			this.disConnectToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.disConnectToolStripMenuItem.Text = "注销&O";
			this.disConnectToolStripMenuItem.Click += new System.EventHandler(this.disConnectToolStripMenuItem_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(149, 6);
			// 
			// membersToolStripMenuItem
			// 
			this.membersToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.managers_default;
			this.membersToolStripMenuItem.Name = "membersToolStripMenuItem";
			this.membersToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.membersToolStripMenuItem.Text = "客服人员&M";
			this.membersToolStripMenuItem.Click += new System.EventHandler(this.membersToolStripMenuItem_Click);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size(149, 6);
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.exit;
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.exitToolStripMenuItem.Text = "退出&X";
			this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
			// 
			// toolBarMenu
			// 
			this.toolBarMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.isOnlineToolStripMenuItem,
									this.isAwayToolStripMenuItem,
									this.isBlockedToolStripMenuItem,
									this.offlineToolStripMenuItem1});
			this.toolBarMenu.Name = "toolBarMenu";
			this.toolBarMenu.Size = new System.Drawing.Size(44, 21);
			this.toolBarMenu.Text = "Bar&B";
			// 
			// isOnlineToolStripMenuItem
			// 
			this.isOnlineToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.im_online;
			this.isOnlineToolStripMenuItem.Name = "isOnlineToolStripMenuItem";
			this.isOnlineToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
			this.isOnlineToolStripMenuItem.Text = "是在线&O";
			this.isOnlineToolStripMenuItem.Click += new System.EventHandler(this.isOnlineToolStripMenuItem_Click);
			// 
			// isAwayToolStripMenuItem
			// 
			this.isAwayToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.im_away;
			this.isAwayToolStripMenuItem.Name = "isAwayToolStripMenuItem";
			this.isAwayToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.isAwayToolStripMenuItem.Text = "不在线&A";
			this.isAwayToolStripMenuItem.Click += new System.EventHandler(this.isAwayToolStripMenuItem_Click);
			// 
			// isBlockedToolStripMenuItem
			// 
			this.isBlockedToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.im_blocked;
			this.isBlockedToolStripMenuItem.Name = "isBlockedToolStripMenuItem";
			this.isBlockedToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.isBlockedToolStripMenuItem.Text = "不接受会话&B";
			this.isBlockedToolStripMenuItem.Click += new System.EventHandler(this.isBlockedToolStripMenuItem_Click);
			// 
			// offlineToolStripMenuItem1
			// 
			this.offlineToolStripMenuItem1.Image = global::LiveSupport.Properties.Resources.im_offline;
			this.offlineToolStripMenuItem1.Name = "offlineToolStripMenuItem1";
			this.offlineToolStripMenuItem1.Size = new System.Drawing.Size(152, 22);
			this.offlineToolStripMenuItem1.Text = "离线&O";
			this.offlineToolStripMenuItem1.Click += new System.EventHandler(this.offlineToolStripMenuItem1_Click);
			// 
			// showProperties
			// 
			this.showProperties.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.soundToolStripMenuItem,
									this.serverStatusToolStripMenuItem,
									this.previousSessionsToolStripMenuItem});
			this.showProperties.Name = "showProperties";
			this.showProperties.Size = new System.Drawing.Size(44, 21);
			this.showProperties.Text = "工具&T";
			// 
			// soundToolStripMenuItem
			// 
			this.soundToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.sound_on;
			this.soundToolStripMenuItem.Name = "soundToolStripMenuItem";
			this.soundToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
			this.soundToolStripMenuItem.Text = "发布通知公告&A";
			this.soundToolStripMenuItem.Click += new System.EventHandler(this.soundToolStripMenuItem_Click);
			// 
			// serverStatusToolStripMenuItem
			// 
			this.serverStatusToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.server;
			this.serverStatusToolStripMenuItem.Name = "serverStatusToolStripMenuItem";
			this.serverStatusToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
			this.serverStatusToolStripMenuItem.Text = "服务统计&S";
			this.serverStatusToolStripMenuItem.Visible = false;
			this.serverStatusToolStripMenuItem.Click += new System.EventHandler(this.serverStatusToolStripMenuItem_Click);
			// 
			// previousSessionsToolStripMenuItem
			// 
			this.previousSessionsToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.history;
			this.previousSessionsToolStripMenuItem.Name = "previousSessionsToolStripMenuItem";
			this.previousSessionsToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
			this.previousSessionsToolStripMenuItem.Text = "查看聊天记录&H";
			this.previousSessionsToolStripMenuItem.Click += new System.EventHandler(this.previousSessionsToolStripMenuItem_Click);
			// 
			// dataToolStripMenuItem
			// 
			this.dataToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.historyToolStripMenuItem_TSMenuItem5,
									this.toolStripSeparator3,
									this.felicitationsToolStripMenuItem,
									this.agentSessionsToolStripMenuItem,
									this.feedbackToolStripMenuItem,
									this.toolStripSeparator4,
									this.optionsToolStripMenuItem,
									this.cannedurlToolStripMenuItem,
									this.cannedImgToolStripMenuItem,
									this.cannedMsgToolStripMenuItem});
			this.dataToolStripMenuItem.Name = "dataToolStripMenuItem";
			this.dataToolStripMenuItem.Size = new System.Drawing.Size(44, 21);
			this.dataToolStripMenuItem.Text = "常用&C";
			this.dataToolStripMenuItem.DropDownOpening += new System.EventHandler(this.dataToolStripMenuItem_DropDownOpening);
			// 
			// historyToolStripMenuItem_TSMenuItem5
			// 
			this.historyToolStripMenuItem_TSMenuItem5.Name = "historyToolStripMenuItem_TSMenuItem5";
			this.historyToolStripMenuItem_TSMenuItem5.Size = new System.Drawing.Size(240, 22);
			this.historyToolStripMenuItem_TSMenuItem5.Text = "显示当前会话";
			this.historyToolStripMenuItem_TSMenuItem5.Click += new System.EventHandler(this.ToggleAgentsChatVisibility);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(237, 6);
			// 
			// felicitationsToolStripMenuItem
			// 
			this.felicitationsToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.customer;
			this.felicitationsToolStripMenuItem.Name = "felicitationsToolStripMenuItem";
			this.felicitationsToolStripMenuItem.Size = new System.Drawing.Size(240, 22);
			this.felicitationsToolStripMenuItem.Text = "批量发送通知邮件给访客用户&M";
			this.felicitationsToolStripMenuItem.Click += new System.EventHandler(this.felicitationsToolStripMenuItem_Click);
			// 
			// agentSessionsToolStripMenuItem
			// 
			this.agentSessionsToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.history;
			this.agentSessionsToolStripMenuItem.Name = "agentSessionsToolStripMenuItem";
			this.agentSessionsToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.agentSessionsToolStripMenuItem.Text = "查看客服登陆记录&R";
			this.agentSessionsToolStripMenuItem.Click += new System.EventHandler(this.previousSessionsToolStripMenuItem_Click_1);
			// 
			// feedbackToolStripMenuItem
			// 
			this.feedbackToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.feedback;
			this.feedbackToolStripMenuItem.Name = "feedbackToolStripMenuItem";
			this.feedbackToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.feedbackToolStripMenuItem.Text = "查看意见反馈&F";
			this.feedbackToolStripMenuItem.Click += new System.EventHandler(this.feedbackToolStripMenuItem_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(237, 6);
			// 
			// optionsToolStripMenuItem
			// 
			this.optionsToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.Organize;
			this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
			this.optionsToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.optionsToolStripMenuItem.Text = "选项&O";
			this.optionsToolStripMenuItem.Click += new System.EventHandler(this.optionsToolStripMenuItem_Click);
			// 
			// cannedurlToolStripMenuItem
			// 
			this.cannedurlToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.cannedurl;
			this.cannedurlToolStripMenuItem.Name = "cannedurlToolStripMenuItem";
			this.cannedurlToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.cannedurlToolStripMenuItem.Text = "管理常用URL&U";
			this.cannedurlToolStripMenuItem.Click += new System.EventHandler(this.cannedurlToolStripMenuItem_Click);
			// 
			// cannedImgToolStripMenuItem
			// 
			this.cannedImgToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.cannedImg;
			this.cannedImgToolStripMenuItem.Name = "cannedImgToolStripMenuItem";
			this.cannedImgToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.cannedImgToolStripMenuItem.Text = "管理常用图片&I";
			this.cannedImgToolStripMenuItem.Click += new System.EventHandler(this.cannedImgToolStripMenuItem_Click);
			// 
			// cannedMsgToolStripMenuItem
			// 
			this.cannedMsgToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.cannedmsg;
			this.cannedMsgToolStripMenuItem.Name = "cannedMsgToolStripMenuItem";
			this.cannedMsgToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.cannedMsgToolStripMenuItem.Text = "管理常用语&S";
			this.cannedMsgToolStripMenuItem.Click += new System.EventHandler(this.cannedMsgToolStripMenuItem_Click);
			// 
			// helpMenu
			// 
			this.helpMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.helpToolStripMenuItem});
			this.helpMenu.Name = "helpMenu";
			this.helpMenu.Size = new System.Drawing.Size(44, 21);
			this.helpMenu.Text = "帮助&H";
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.Image = global::LiveSupport.Properties.Resources.help;
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.helpToolStripMenuItem.Text = "关于&A";
			this.helpToolStripMenuItem.Click += new System.EventHandler(this.application_About);
			// 
			// debugMenu
			// 
			this.debugMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.debugToolStripMenuItem,
									this.propertyGridToolStripMenuItem,
									this.resourceGeneratorToolStripMenuItem});
			this.debugMenu.Name = "debugMenu";
			this.debugMenu.Size = new System.Drawing.Size(59, 21);
			this.debugMenu.Text = "调试&D";
			// 
			// debugToolStripMenuItem
			// 
			this.debugToolStripMenuItem.Name = "debugToolStripMenuItem";
			this.debugToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
			this.debugToolStripMenuItem.Text = "Debug出错信息界面";
			this.debugToolStripMenuItem.Click += new System.EventHandler(this.debugToolStripMenuItem_Click);
			// 
			// propertyGridToolStripMenuItem
			// 
			this.propertyGridToolStripMenuItem.Name = "propertyGridToolStripMenuItem";
			this.propertyGridToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
			this.propertyGridToolStripMenuItem.Text = "客户端用户列表";
			this.propertyGridToolStripMenuItem.Click += new System.EventHandler(this.propertyGridToolStripMenuItem_Click);
			// 
			// resourceGeneratorToolStripMenuItem
			// 
			this.resourceGeneratorToolStripMenuItem.Name = "resourceGeneratorToolStripMenuItem";
			this.resourceGeneratorToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
			this.resourceGeneratorToolStripMenuItem.Text = "资源编辑器&R";
			this.resourceGeneratorToolStripMenuItem.Click += new System.EventHandler(this.resourceGeneratorToolStripMenuItem_Click);
			// 
			// toolMemberStatus
			// 
			this.toolMemberStatus.BackColor = System.Drawing.SystemColors.Menu;
			this.toolMemberStatus.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.txtMemberStatus,
									this.toolbtnMemberStatus});
			this.toolMemberStatus.Location = new System.Drawing.Point(0, 25);
			this.toolMemberStatus.Name = "toolMemberStatus";
			this.toolMemberStatus.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.toolMemberStatus.Size = new System.Drawing.Size(675, 25);
			this.toolMemberStatus.TabIndex = 1;
			this.toolMemberStatus.Text = "toolStrip1";
			// 
			// txtMemberStatus
			// 
			this.txtMemberStatus.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtMemberStatus.ForeColor = System.Drawing.Color.Red;
			this.txtMemberStatus.Image = global::LiveSupport.Properties.Resources.help;
			this.txtMemberStatus.Name = "Member status";
			this.txtMemberStatus.Size = new System.Drawing.Size(239, 22);
			this.txtMemberStatus.Text = "未登录 您尚未进入 悦客服 系统.";
			// 
			// toolbtnMemberStatus
			// 
			this.toolbtnMemberStatus.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.isOnlineToolStripMenuItem_TSMenuItem4,
									this.isAwayToolStripMenuItem_TSMenuItem4,
									this.isBlockedToolStripMenuItem_TSMenuItem4,
									this.offlineToolStripMenuItem_TSMenuItem4});
			this.toolbtnMemberStatus.Image = global::LiveSupport.Properties.Resources.icon_members1;
			this.toolbtnMemberStatus.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolbtnMemberStatus.Name = "toolbtnMemberStatus";
			this.toolbtnMemberStatus.Size = new System.Drawing.Size(61, 22);
			this.toolbtnMemberStatus.Text = "在线";
			// 
			// isOnlineToolStripMenuItem_TSMenuItem4
			// 
			this.isOnlineToolStripMenuItem_TSMenuItem4.Image = global::LiveSupport.Properties.Resources.im_online;
			this.isOnlineToolStripMenuItem_TSMenuItem4.Name = "isOnlineToolStripMenuItem_TSMenuItem4";
			this.isOnlineToolStripMenuItem_TSMenuItem4.Size = new System.Drawing.Size(152, 22);
			this.isOnlineToolStripMenuItem_TSMenuItem4.Text = "是在线";
			this.isOnlineToolStripMenuItem_TSMenuItem4.Click += new System.EventHandler(this.isOnlineToolStripMenuItem_TSMenuItem4_Click);
			// 
			// isAwayToolStripMenuItem_TSMenuItem4
			// 
			this.isAwayToolStripMenuItem_TSMenuItem4.Image = global::LiveSupport.Properties.Resources.im_away;
			this.isAwayToolStripMenuItem_TSMenuItem4.Name = "isAwayToolStripMenuItem_TSMenuItem4";
			this.isAwayToolStripMenuItem_TSMenuItem4.Size = new System.Drawing.Size(152, 22);
			this.isAwayToolStripMenuItem_TSMenuItem4.Text = "首在线";
			this.isAwayToolStripMenuItem_TSMenuItem4.Click += new System.EventHandler(this.isAwayToolStripMenuItem_TSMenuItem4_Click);
			// 
			// isBlockedToolStripMenuItem_TSMenuItem4
			// 
			this.isBlockedToolStripMenuItem_TSMenuItem4.Image = global::LiveSupport.Properties.Resources.im_blocked;
			this.isBlockedToolStripMenuItem_TSMenuItem4.Name = "isBlockedToolStripMenuItem_TSMenuItem4";
			this.isBlockedToolStripMenuItem_TSMenuItem4.Size = new System.Drawing.Size(152, 22);
			this.isBlockedToolStripMenuItem_TSMenuItem4.Text = "不接受会话";
			this.isBlockedToolStripMenuItem_TSMenuItem4.Click += new System.EventHandler(this.isBlockedToolStripMenuItem_TSMenuItem4_Click);
			// 
			// offlineToolStripMenuItem_TSMenuItem4
			// 
			this.offlineToolStripMenuItem_TSMenuItem4.Image = global::LiveSupport.Properties.Resources.im_offline;
			this.offlineToolStripMenuItem_TSMenuItem4.Name = "offlineToolStripMenuItem_TSMenuItem4";
			this.offlineToolStripMenuItem_TSMenuItem4.Size = new System.Drawing.Size(152, 22);
			this.offlineToolStripMenuItem_TSMenuItem4.Text = "离线";
			this.offlineToolStripMenuItem_TSMenuItem4.Click += new System.EventHandler(this.offlineToolStripMenuItem_TSMenuItem4_Click);
			// 
			// lblStatus
			// 
			this.lblStatus.BackColor = System.Drawing.SystemColors.Menu;
			this.lblStatus.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblStatus.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.lblStatus.ForeColor = System.Drawing.Color.Red;
			this.lblStatus.Location = new System.Drawing.Point(0, 50);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(675, 18);
			this.lblStatus.TabIndex = 2;
			this.lblStatus.Text = "Status";
			this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblStatus.Visible = false;
			// 
			// MyMainMenu
			// 
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.toolMemberStatus);
			this.Controls.Add(this.mainMenu);
			this.Name = "MyMainMenu";
			this.Size = new System.Drawing.Size(675, 119);
			this.Load += new System.EventHandler(this.MyMainMenu_Load);
			this.mainMenu.ResumeLayout(false);
			this.mainMenu.PerformLayout();
			this.toolMemberStatus.ResumeLayout(false);
			this.toolMemberStatus.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		/// <summary>
		/// Logoff is set before CloseAndExit, so the flag is already true while the close runs.
		/// This is the only difference from the plain exit item.
		/// </summary>
		void membersToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MyApp.Logoff = true;
			MyApp.MainForm.CloseAndExit();
		}
		
		void serverStatusToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using (MonitorServerStatusForm form = new MonitorServerStatusForm())
			{
				form.StartPosition = FormStartPosition.CenterParent;
				form.ShowDialog(this);
			}
		}
		
		//设置公告
		void soundToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using (SendAnnouncementForm form = new SendAnnouncementForm())
			{
				form.StartPosition = FormStartPosition.CenterParent;
				form.ShowDialog(this);
			}
		}
		
		void debugToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MyApp.ShowDebugForm();
		}
		
		/// <summary>
		/// All runtime setup is skipped in the designer, where MyApp.AppClient cannot be used. The
		/// tools menu is visible only when MyInfo exists and IsAdmin is true. The Disposed handler
		/// is attached only on this path, so detaching happens only when attaching did.
		/// SetupComponent then brings the status strip into line with the current state.
		/// </summary>
		void MyMainMenu_Load(object sender, EventArgs e)
		{
			if (!MyUtility.IsDesignMode(this))
			{
				debugMenu.Visible = false;
				
				if (MyApp.AppClient.MyInfo == null)
					showProperties.Visible = false;
				else
					showProperties.Visible = MyApp.AppClient.MyInfo.IsAdmin;
				
				MyApp.AppClient.AttachChatEvent(ChatClientOpCodes.ev_Connected, new ChatEventHandler(this.OnChatEvent));
				MyApp.AppClient.AttachChatEvent(ChatClientOpCodes.ev_Disconnected, new ChatEventHandler(this.OnChatEvent));
				MyApp.AppClient.AttachChatEvent(ChatEvents.UserInformationChanged, new ChatEventHandler(this.OnChatEvent));
				
				this.Disposed += new EventHandler(this.MyMainMenu_Disposed);
				
				SetupComponent();
			}
		}
		
		/// <summary>
		/// Each new delegate for this.OnChatEvent equals the one attached in MyMainMenu_Load,
		/// because delegate equality compares target and method. Without this detach, the client
		/// would keep calling into a disposed control.
		/// </summary>
		private void MyMainMenu_Disposed(object sender, EventArgs e)
		{
			MyApp.AppClient.DetachChatEvent(ChatClientOpCodes.ev_Connected, new ChatEventHandler(this.OnChatEvent));
			MyApp.AppClient.DetachChatEvent(ChatClientOpCodes.ev_Disconnected, new ChatEventHandler(this.OnChatEvent));
			MyApp.AppClient.DetachChatEvent(ChatEvents.UserInformationChanged, new ChatEventHandler(this.OnChatEvent));
		}
		
		/// <summary>
		/// Relabels the toggle item each time its menu opens, so the text reflects the state that
		/// ToggleAgentsChatVisibility will flip.
		/// </summary>
		private void dataToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
		{
			if (MyApp.ChatTabGroup.HasAgentsChat())
			{
				historyToolStripMenuItem_TSMenuItem5.Text = "隐藏当前会话";
			}
			else
			{
				historyToolStripMenuItem_TSMenuItem5.Text = "显示当前会话";
			}
		}
		
		void cannedMsgToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SnippetsForm.ShowConfig(this);
		}
		
		void cannedImgToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ImagesForm.ShowConfig(this);
		}
		
		void cannedurlToolStripMenuItem_Click(object sender, EventArgs e)
		{
			UrlsForm.ShowConfig(this);
		}
		
		//设置在线模式
		void isOnlineToolStripMenuItem_TSMenuItem4_Click(object sender, EventArgs e)
		{
			MyApp.AppClient.SetOnlineStatus(LCC.Data.ChatBuddy.Status_Online);
		}
		
		void isAwayToolStripMenuItem_TSMenuItem4_Click(object sender, EventArgs e)
		{
			MyApp.AppClient.SetOnlineStatus(LCC.Data.ChatBuddy.Status_Away);
		}
		
		void isBlockedToolStripMenuItem_TSMenuItem4_Click(object sender, EventArgs e)
		{
			MyApp.AppClient.SetOnlineStatus(LCC.Data.ChatBuddy.Status_Blocked);
		}
		
		//设置离线模式
		void offlineToolStripMenuItem_TSMenuItem4_Click(object sender, EventArgs e)
		{
			MyApp.AppClient.SetOnlineStatus(LCC.Data.ChatBuddy.Status_Offline);
		}
		
		//访客列表
		void felicitationsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MyApp.ShowSingletonForm<VisitorsForm>();
		}
		
		//显示当前会话
		void ToggleAgentsChatVisibility(object sender, EventArgs e)
		{
			if (MyApp.ChatTabGroup.HasAgentsChat())
			{
				MyApp.ChatTabGroup.CloseAgentsChat();
			}
			else
			{
				MyApp.ChatTabGroup.OpenAgentsChat();
			}
		}
		
		void propertyGridToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MyApp.ShowPropertyGrid(LiveConstants.ResStrings.PropGridTitle, MyApp.AppClient);
		}
		
		/// <summary>
		/// The status button always gets a text and image, and the strip is hidden only when both
		/// hold: the status is Online and the client is connected. AppearOffline wins over
		/// OnlineStatus. An unrecognised status keeps its raw text with the away image. With MyInfo
		/// null, the button is left as it was, isOnline stays false and the strip is shown. For
		/// example, if the status is Status_Online but IsConnected() returns false, the button
		/// reads online, yet the strip stays visible.
		/// </summary>
		private void SetupComponent()
		{
			bool isOnline = false;
			
			if (MyApp.AppClient.MyInfo != null)
			{
				showProperties.Visible = MyApp.AppClient.MyInfo.IsAdmin;
				
				string statusText = MyApp.AppClient.MyInfo.OnlineStatus;
				Image statusImage = isAwayToolStripMenuItem_TSMenuItem4.Image;
				
				if (MyApp.AppClient.MyInfo.AppearOffline)
				{
					statusText = "离线";
					statusImage = offlineToolStripMenuItem_TSMenuItem4.Image;
				}
				else if (statusText == LCC.Data.ChatBuddy.Status_Online)
				{
					statusText = "在线";
					isOnline = true;
					statusImage = isOnlineToolStripMenuItem_TSMenuItem4.Image;
				}
				else if (statusText == LCC.Data.ChatBuddy.Status_Away)
				{
					statusText = "不在线";
					statusImage = isAwayToolStripMenuItem_TSMenuItem4.Image;
				}
				else if (statusText == LCC.Data.ChatBuddy.Status_Blocked)
				{
					statusText = "不接受会话";
					statusImage = isBlockedToolStripMenuItem_TSMenuItem4.Image;
				}
				
				toolbtnMemberStatus.Text = statusText;
				toolbtnMemberStatus.Image = statusImage;
			}
			
			if (!MyApp.AppClient.IsConnected())
				isOnline = false;
			
			toolMemberStatus.Visible = !isOnline;
		}
		
		//查看客服登陆记录
		void previousSessionsToolStripMenuItem_Click_1(object sender, EventArgs e)
		{
			MyApp.ShowSingletonForm<SessionsForm>().SetAgentMode();
		}
		
		// 查看意见反馈记录
		void feedbackToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MyApp.ShowSingletonForm<FeedbacksForm>();
		}
		
		/// <summary>
		/// The DefaultValue attribute matches the true value set in the constructor, so the
		/// designer treats true as the default and does not write it out.
		/// </summary>
		[System.ComponentModel.DefaultValue(true)]
		public override bool AutoSize {
			get {
				return base.AutoSize;
			}
			set {
				base.AutoSize = value;
			}
		}
		
		/// <summary>
		/// Only the four edge styles are accepted, and the new value is copied to both inner
		/// strips. Fill and None are silently ignored, leaving every Dock value unchanged.
		/// lblStatus keeps its own Top docking.
		/// </summary>
		[System.ComponentModel.DefaultValue(DockStyle.Top)]
		public override DockStyle Dock {
			get {
				return base.Dock;
			}
			set {
				switch (value) {
					case DockStyle.Left:
					case DockStyle.Right:
					case DockStyle.Top:
					case DockStyle.Bottom:
						base.Dock = value;
						mainMenu.Dock = value;
						toolMemberStatus.Dock = value;
						break;
				}
			}
		}
		
		void optionsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using (OptionsForm form = new OptionsForm())
			{
				form.ShowDialog(this);
			}
		}
	}
}
