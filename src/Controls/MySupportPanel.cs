/*
 * A WinForms panel that shows one chat visitor: a toolbar with the visitor's name and status, a
 * rating label, a latest-note button and a tools menu, above an HTML pane filled from a template.
 * SetInfo must be called before anything else, because the event handlers and RefreshVisitor read
 * the customer and client it stores. SetInfo subscribes to the chat client's and the app client's
 * AllEvent, asks for the customer's notes, and queues the template fill. The incoming events then
 * update the toolbar. Both subscriptions are removed when the control is disposed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace LiveSupport.Controls {
	public class MySupportPanel : UserControl {
		ChatClient client;
		ChatCustomer customer;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Labels for grades 0 to 5. The constructor reads each one with ReadRegValue and a
		/// built-in default, and OnClientEvent shows the one matching the grade it receives.
		/// </summary>
		public string RatingLevel0;
		public string RatingLevel1;
		public string RatingLevel2;
		public string RatingLevel3;
		public string RatingLevel4;
		public string RatingLevel5;


		public MySupportPanel() {
			RatingLevel0 = LiveCustomDlg.ReadRegValue("RatingLevel0", "-");
			RatingLevel1 = LiveCustomDlg.ReadRegValue("RatingLevel1", "无效客户");
			RatingLevel2 = LiveCustomDlg.ReadRegValue("RatingLevel2", "需跟进客户");
			RatingLevel3 = LiveCustomDlg.ReadRegValue("RatingLevel3", "有效客户");
			RatingLevel4 = LiveCustomDlg.ReadRegValue("RatingLevel4", "重要客户");
			RatingLevel5 = LiveCustomDlg.ReadRegValue("RatingLevel5", "搁置客户");
			this.InitializeComponent();
			Localizer.Instance.Register(this);
		}

		/// <summary>
		/// Acts only on "eCRM"/"CustomerNote" events whose data array holds the action, a user id
		/// and customer-data XML. It also needs the action to be "Add" and the id to be this
		/// panel's customer.
		/// </summary>
		void OnAppClientEvent(string type, string name, object data, object from, object to) {
			if (type == "eCRM" && name == "CustomerNote") {
				string[] da = (string[])data;
				string act = da[0];
				if (act == "Add" && da[1] == customer.UserId) {
					CustomerData dataC = new CustomerData();
					dataC.FromXml(da[2]);

					// --里面没有客户备注
					if (dataC.Note.Count == 0)
					{
						this.btnLastNote.Text = "点此添加客户备注";
						this.btnLastNote.ToolTipText = "";
						return;
					}
					
					// --第一个按钮显示
					string subText= dataC.Note[dataC.Note.Count-1].NoteText.Trim();
					// Notes up to 12 characters stay whole. A 15-character note becomes its first
					// 10 characters plus "...", 13 characters in all.
					if (subText.Length > 12) {
						subText = subText.Substring(0, 10) + "...";
					}
					this.btnLastNote.Text = subText;

					//-- ToolTip显示所有备注
					StringBuilder sbNote = new StringBuilder();
					foreach (CustomerData.NoteRow rowNote in dataC.Note.Rows)
					{
						sbNote.Append(rowNote.NoteText).Append("\r\n");
					}
					// Trim drops the line break added after the final note.
					this.btnLastNote.ToolTipText = sbNote.ToString().Trim();
				}
			}
		}
		/// <summary>
		/// For "Grade" events, data[0] is parsed as an integer; int.Parse throws if it is not
		/// numeric. A grade outside 0 to 5 leaves the label unchanged.
		/// </summary>
		void OnClientEvent(string type, string name, object data, object from, object to) {
			if (type == "VisitorDataChanged") {
				RefreshVisitor();
			}
			if (type == "Visitor") {
				string[] ar = (string[])data;
				if (name == "Grade") {
					switch (int.Parse(ar[0])) {
						case 0: LblRatingLevel.Text = RatingLevel0 ; break;
						case 1: LblRatingLevel.Text = RatingLevel1 ; break;
						case 2: LblRatingLevel.Text = RatingLevel2 ; break;
						case 3: LblRatingLevel.Text = RatingLevel3 ; break;
						case 4: LblRatingLevel.Text = RatingLevel4 ; break;
						case 5: LblRatingLevel.Text = RatingLevel5 ; break;
						default: break;
					}
				}
			}
		}
		/// <summary>
		/// The dialog is modal, and the using block disposes it once it closes.
		/// </summary>
		void btnCustomerData_Click(object sender, EventArgs e) {
			using (CustomerDetailsForm frm = new CustomerDetailsForm(customer)) {
				frm.StartPosition = FormStartPosition.CenterParent;
				frm.ShowDialog(this);
			}
		}
		void btnCustomerData_MouseHover(object sender, EventArgs e) {
		}
		void btnCustomerData_MouseLeave(object sender, EventArgs e) {
		}
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton btnCustomerData;
		HtmlControl html;

		private void InitializeComponent() {
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.btnCustomerData = new System.Windows.Forms.ToolStripButton();
			this.LblRatingLevel = new System.Windows.Forms.ToolStripLabel();
			this.btnLastNote = new System.Windows.Forms.ToolStripButton();
			this.btnTools = new System.Windows.Forms.ToolStripDropDownButton();
			this.btnNudge = new System.Windows.Forms.ToolStripMenuItem();
			this.btnCoBrowse = new System.Windows.Forms.ToolStripMenuItem();
			this.html = new LiveSupport.HtmlControl();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip1
			// 
			this.toolStrip1.BackColor = System.Drawing.SystemColors.MenuBar;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnCustomerData,
            this.LblRatingLevel,
            this.btnLastNote,
            this.btnTools});
			this.toolStrip1.Location = new System.Drawing.Point(1, 1);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.toolStrip1.Size = new System.Drawing.Size(323, 25);
			this.toolStrip1.TabIndex = 0;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// btnCustomerData
			// 
			this.btnCustomerData.ForeColor = System.Drawing.Color.Black;
			this.btnCustomerData.Image = global::LiveSupport.Properties.Resources.profile;
			this.btnCustomerData.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnCustomerData.Name = "btnCustomerData";
			this.btnCustomerData.Size = new System.Drawing.Size(52, 22);
			this.btnCustomerData.Text = "资料";
			this.btnCustomerData.Click += new System.EventHandler(this.btnCustomerData_Click);
			this.btnCustomerData.MouseLeave += new System.EventHandler(this.btnCustomerData_MouseLeave);
			this.btnCustomerData.MouseHover += new System.EventHandler(this.btnCustomerData_MouseHover);
			// 
			// LblRatingLevel
			// 
			this.LblRatingLevel.ForeColor = System.Drawing.Color.Black;
			this.LblRatingLevel.Image = global::LiveSupport.Properties.Resources.option;
			this.LblRatingLevel.Name = "LblRatingLevel";
			this.LblRatingLevel.Size = new System.Drawing.Size(48, 22);
			this.LblRatingLevel.Text = "分级";
			// 
			// btnLastNote
			// 
			this.btnLastNote.ForeColor = System.Drawing.Color.Black;
			this.btnLastNote.Image = global::LiveSupport.Properties.Resources.note;
			this.btnLastNote.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnLastNote.Name = "btnLastNote";
			this.btnLastNote.Size = new System.Drawing.Size(52, 22);
			this.btnLastNote.Text = "备注";
			this.btnLastNote.Click += new System.EventHandler(this.btnLastNote_Click);
			// 
			// btnTools
			// 
			this.btnTools.BackColor = System.Drawing.SystemColors.MenuBar;
			this.btnTools.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnNudge,
            this.btnCoBrowse});
			this.btnTools.ForeColor = System.Drawing.Color.Black;
			this.btnTools.Image = global::LiveSupport.Properties.Resources.Organize;
			this.btnTools.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnTools.Name = "btnTools";
			this.btnTools.Size = new System.Drawing.Size(61, 22);
			this.btnTools.Text = "工具";
			// 
			// btnNudge
			// 
			this.btnNudge.Image = global::LiveSupport.Properties.Resources.nudge;
			this.btnNudge.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnNudge.Name = "btnNudge";
			this.btnNudge.Size = new System.Drawing.Size(152, 22);
			this.btnNudge.Text = "推送页面";
			this.btnNudge.Click += new System.EventHandler(this.btnNudge_Click);
			// 
			// btnCoBrowse
			// 
			this.btnCoBrowse.Name = "btnCoBrowse";
			this.btnCoBrowse.Size = new System.Drawing.Size(152, 22);
			this.btnCoBrowse.Text = "同步浏览";
			this.btnCoBrowse.Click += new System.EventHandler(this.btnCoBrowse_Click);
			// 
			// html
			// 
			this.html.ApplyControlStyle = true;
			this.html.Dock = System.Windows.Forms.DockStyle.Fill;
			this.html.Location = new System.Drawing.Point(1, 26);
			this.html.Margin = new System.Windows.Forms.Padding(0);
			this.html.Name = "html";
			this.html.Size = new System.Drawing.Size(323, 137);
			this.html.TabIndex = 1;
			// 
			// MySupportPanel
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.html);
			this.Controls.Add(this.toolStrip1);
			this.Name = "MySupportPanel";
			this.Padding = new System.Windows.Forms.Padding(1);
			this.Size = new System.Drawing.Size(325, 164);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		void btnLastNote_Click(object sender, EventArgs e) {
			using (LiveSupport.Forms.CustomerDataForm frm = new LiveSupport.Forms.CustomerDataForm()) {
				frm.LoadCustomer(customer);
				frm.ShowDialog(this);
			}
		}
		void btnNudge_Click(object sender, EventArgs e) {
			client.SendEmotion("nudge");
		}
		/// <summary>
		/// Raised by the co-browse menu item. If no handler is attached, the click does nothing.
		/// </summary>
		public event EventHandler CoBrowseClick;
		void btnCoBrowse_Click(object sender, EventArgs e) {
			if (CoBrowseClick != null) {
				CoBrowseClick(this, EventArgs.Empty);
			}
		}
		private System.Windows.Forms.ToolStripLabel LblRatingLevel;
		private System.Windows.Forms.ToolStripButton btnLastNote;
		private System.Windows.Forms.ToolStripDropDownButton btnTools;
		private System.Windows.Forms.ToolStripMenuItem btnNudge;
		private System.Windows.Forms.ToolStripMenuItem btnCoBrowse;

		/// <summary>
		/// Writes plain text into the template element with this id. A missing element is skipped,
		/// and null text is written as empty.
		/// </summary>
		void SetHtmlText(string id, string text) {
			mshtml.IHTMLElement elm = ((mshtml.DispHTMLDocument)html.Document).getElementById(id);
			if (elm != null) {
				elm.innerText = (text ?? "");
			}
		}
		public void SetInfo(ChatCustomer customer, ChatClient client, ChannelMsg msgctrl) {
			this.customer = customer;
			this.client = client;

			this.RefreshVisitor();
			client.AllEvent += OnClientEvent;
			MyApp.AppClient.AllEvent += OnAppClientEvent;
			// Detaching here stops both long-lived clients from keeping a reference to the
			// disposed panel and calling into it.
			this.Disposed += delegate {
				client.AllEvent -= OnClientEvent;
				MyApp.AppClient.AllEvent -= OnAppClientEvent;
			};
			MyApp.AppClient.PushCTSMessage("CrmNote", null, new string[] { "加载", customer.UserId });

			// The template load runs later through AsyncManager and is skipped if the app client
			// has closed by then.
			AsyncManager.AddCallback(delegate {
				if (MyApp.AppClient.Closed) return;
				html.LoadDocument(MyApp.CombineBaseDir("template/customerdata.htm"), true);
				this.SetHtmlText("cusName", customer.DisplayName);
				this.SetHtmlText("cusEmail", customer.Email);
				string cusData = MyApp.AppClient.GetProperty("CustomData");
				// If the app-level CustomData property is empty, the custom-data block is hidden
				// instead of filled.
				if (!string.IsNullOrEmpty(cusData)) {
					this.SetHtmlText("cusCustomData1", cusData);
					this.SetHtmlText("cusCustomData2", customer.CustomData);
				} else {
					mshtml.IHTMLElement elm = ((mshtml.DispHTMLDocument)html.Document).getElementById("CustomDataBlock");
					if (elm != null) {
						elm.style.display = "none";
					}
				}
				this.SetHtmlText("cusEntry", customer.Question);
				this.SetHtmlText("cusSofts", customer.Platform);
				this.SetHtmlText("cusBrowser", customer.Browser);
				this.SetHtmlText("cusLocale", customer.Culture);
				this.SetHtmlText("cusIp", customer.IPAddress);
				this.SetHtmlText("cusUrl", customer.Url);
				this.SetHtmlText("cusRefer", customer.Referrer);
				IPInfo info = new IPInfo(customer.IPAddress);
				this.SetHtmlText("cusLocation", info.CountryAndCity);
			});
		}
		/// <summary>
		/// Builds the button text from the display name. It appends status markers when the user's
		/// status differs from the online value, and an offline marker when the client cannot find
		/// the user. The text is assigned only when it changed.
		/// </summary>
		void RefreshVisitor() {
			string text = customer.DisplayName;
			ChatUser user = client.FindUser(customer.UserId);
			if (user != null) {
				if (user.OnlineStatus != "ONLINE_STATUS") {
					text = text + "STATUS_PREFIX" + user.OnlineStatus + "STATUS_SUFFIX";
				}
			} else {
				text += "OFFLINE_SUFFIX";
			}
			if (btnCustomerData.Text != text) {
				btnCustomerData.Text = text;
			}
		}
	}
}
