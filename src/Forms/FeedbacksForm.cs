/*
 * Shows support feedbacks in a details list, newest inserted at the top, and lets an operator
 * read, reply to, mail, mark read or delete them. On load the form attaches DataEventHandler to
 * two chat event types, fills the list from the client's cached feedbacks, and detaches when
 * disposed. The button handlers only call client methods; the list itself changes only in the load
 * loop and in DataEventHandler's branches. Each row's Tag holds its SupportFeedback, which
 * selection, reply, mail and delete read back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LiveSupport.Forms {
	/// <summary>
	/// Summary description for FeedbacksForm.
	/// </summary>
	public class FeedbacksForm : System.Windows.Forms.Form {

        #region Designer

        /// <summary>
        /// Message texts for the confirm and alert dialogs raised by the button handlers below.
        /// </summary>
        public string AreYouSureDelete = "Are you sure to detete this feedback?";
        public string AreYouSureDeleteAll = "Are you sure to Delete all?";
        public string AreYouSureReadAll = "Are you sure to Mark all Read?";
        public string OnlyAdminCanDelete = "Only administrator can delete";

		private System.Windows.Forms.Button btReply;
		private System.Windows.Forms.ColumnHeader cTime;
		private System.Windows.Forms.ColumnHeader cName;
		private System.Windows.Forms.ColumnHeader cEmail;
		private System.Windows.Forms.ColumnHeader cTitle;
		private System.Windows.Forms.ColumnHeader cContent;
        private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView lvComments;
		private System.Windows.Forms.Panel pnContent;
		private System.Windows.Forms.TextBox txtContent;
		private System.Windows.Forms.TextBox txtComment;
		private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnReadAll;
        private System.Windows.Forms.ToolStripButton btnMail;
        private System.Windows.Forms.ToolStripButton btnRefresh;
        private System.Windows.Forms.ToolStripButton btnDelAll;
		private System.Windows.Forms.Button btnDel;

		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		public FeedbacksForm() {
			InitializeComponent();
			// Runs after InitializeComponent so the controls already exist when the form is
			// registered.
			Localizer.Instance.Register(this);
		}

		#region DataEvent

		/// <summary>
		/// Only p1 is read, cast to SupportFeedback in every branch except ClearAll; rows are
		/// matched to feedbacks by FeedbackId.
		/// </summary>
		private void DataEventHandler(string type, string action, object p1, object p2, object p3) {

			if (type == ChatEvent.SupportFeedback && action == ChatEventAction.Load) {
				SupportFeedback feedback = (SupportFeedback)p1;
				// Load and New both add a fresh row at the top without looking for an existing row
				// with the same FeedbackId.
				UpdateItem(feedback);
			}

			if (type == ChatEvent.SupportFeedback && action == ChatEventAction.Save) {
				SupportFeedback feedback = (SupportFeedback)p1;
				// Save rewrites the matching row in place; if no row has that id, nothing changes.
				foreach (ListViewItem lvi in lvComments.Items) {
					SupportFeedback current = (SupportFeedback)lvi.Tag;
					if (current.FeedbackId == feedback.FeedbackId) {
						CreateItem(feedback, lvi);
						break;
					}
				}
			}

			if (type == ChatEvent.SupportFeedback && action == ChatEventAction.Delete) {
				SupportFeedback feedback = (SupportFeedback)p1;
				foreach (ListViewItem lvi in lvComments.Items) {
					SupportFeedback current = (SupportFeedback)lvi.Tag;
					if (current.FeedbackId == feedback.FeedbackId) {
						// Removing inside the foreach is only possible because the loop breaks
						// right after, before the enumerator moves on.
						lvComments.Items.Remove(lvi);
						break;
					}
				}
			}

			if (type == ChatEvent.SupportFeedbackList && action == ChatEventAction.ClearAll) {
				lvComments.Items.Clear();
				// Also empties the side panel and disables Reply and Del, since no row can stay
				// selected.
				ClearFeedbackInfo();
			}

			if (type == ChatEvent.SupportFeedbackList && action == ChatEventAction.New) {
				SupportFeedback feedback = (SupportFeedback)p1;
				UpdateItem(feedback);
			}
		}


		#endregion

		#region DebugCode

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void FeedbacksForm_Load(object sender, System.EventArgs e) {
			// Both event types go to the same handler, which tells them apart by its type
			// argument.
			MyApp.AppClient.AttachChatEvent(ChatEvent.SupportFeedback, new ChatEventHandler(DataEventHandler));
			MyApp.AppClient.AttachChatEvent(ChatEvent.SupportFeedbackList, new ChatEventHandler(DataEventHandler));
			// Hooked here so the handlers attached above are detached when the form goes away.
			this.Disposed += new EventHandler(FeedbacksForm_Disposed);

			// load
			SupportFeedback[] feedbacks = MyApp.AppClient.Feedbacks;
			// Each feedback is inserted at index 0, so the array order is reversed: [A, B, C]
			// shows C, B, A.
			foreach (SupportFeedback feedback in feedbacks) {
				UpdateItem(feedback);
			}

			// Starts with Reply and Del disabled until a row is selected.
			ClearFeedbackInfo();
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FeedbacksForm));
			this.lvComments = new System.Windows.Forms.ListView();
			this.cContent = new System.Windows.Forms.ColumnHeader();
			this.cName = new System.Windows.Forms.ColumnHeader();
			this.cEmail = new System.Windows.Forms.ColumnHeader();
			this.cTitle = new System.Windows.Forms.ColumnHeader();
			this.cTime = new System.Windows.Forms.ColumnHeader();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.btnRefresh = new System.Windows.Forms.ToolStripButton();
			this.btnMail = new System.Windows.Forms.ToolStripButton();
			this.btnReadAll = new System.Windows.Forms.ToolStripButton();
			this.btnDelAll = new System.Windows.Forms.ToolStripButton();
			this.pnContent = new System.Windows.Forms.Panel();
			this.btnDel = new System.Windows.Forms.Button();
			this.btReply = new System.Windows.Forms.Button();
			this.txtComment = new System.Windows.Forms.TextBox();
			this.txtContent = new System.Windows.Forms.TextBox();
			this.toolStrip1.SuspendLayout();
			this.pnContent.SuspendLayout();
			this.SuspendLayout();
			// 
			// lvComments
			// 
			this.lvComments.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.cTime,
            this.cName,
            this.cEmail,
            this.cTitle,
            this.cContent});
			this.lvComments.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvComments.FullRowSelect = true;
			this.lvComments.HideSelection = false;
			this.lvComments.Location = new System.Drawing.Point(0, 25);
			this.lvComments.MultiSelect = false;
			this.lvComments.Name = "lvComments";
			this.lvComments.Size = new System.Drawing.Size(592, 385);
			this.lvComments.TabIndex = 7;
			this.lvComments.UseCompatibleStateImageBehavior = false;
			this.lvComments.View = System.Windows.Forms.View.Details;
			this.lvComments.SelectedIndexChanged += new System.EventHandler(this.lvComments_SelectedIndexChanged);
			// 
			// cContent
			// 
			this.cContent.Text = "Reply";
			this.cContent.Width = 215;
			// 
			// cName
			// 
			this.cName.Text = "Name";
			this.cName.Width = 86;
			// 
			// cEmail
			// 
			this.cEmail.Text = "Email";
			this.cEmail.Width = 85;
			// 
			// cTitle
			// 
			this.cTitle.Text = "Title";
			this.cTitle.Width = 74;
			// 
			// cTime
			// 
			this.cTime.Text = "Time";
			this.cTime.Width = 124;
			// 
			// toolStrip1
			// 
			this.toolStrip1.BackColor = System.Drawing.SystemColors.Menu;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnRefresh,
            this.btnMail,
            this.btnReadAll,
            this.btnDelAll});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.toolStrip1.Size = new System.Drawing.Size(792, 25);
			this.toolStrip1.TabIndex = 8;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// btnRefresh
			// 
			this.btnRefresh.Image = global::LiveSupport.Properties.Resources.redo;
			this.btnRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.Size = new System.Drawing.Size(52, 22);
			this.btnRefresh.Text = "Refresh";
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			// 
			// btnMail
			// 
			this.btnMail.Image = global::LiveSupport.Properties.Resources.mail;
			this.btnMail.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnMail.Name = "btnMail";
			this.btnMail.Size = new System.Drawing.Size(64, 22);
			this.btnMail.Text = "To Mail";
			this.btnMail.Click += new System.EventHandler(this.btnMail_Click);
			// 
			// btnReadAll
			// 
			this.btnReadAll.Image = global::LiveSupport.Properties.Resources.note;
			this.btnReadAll.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnReadAll.Name = "btnReadAll";
			this.btnReadAll.Size = new System.Drawing.Size(76, 22);
			this.btnReadAll.Text = "Read All";
			this.btnReadAll.Click += new System.EventHandler(this.btnReadAll_Click);
			// 
			// btnDelAll
			// 
			this.btnDelAll.Image = global::LiveSupport.Properties.Resources.delete;
			this.btnDelAll.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnDelAll.Name = "btnDelAll";
			this.btnDelAll.Size = new System.Drawing.Size(76, 22);
			this.btnDelAll.Text = "Delete All";
			this.btnDelAll.Click += new System.EventHandler(this.btnDelAll_Click);
			// 
			// pnContent
			// 
			this.pnContent.Controls.Add(this.btnDel);
			this.pnContent.Controls.Add(this.btReply);
			this.pnContent.Controls.Add(this.txtComment);
			this.pnContent.Controls.Add(this.txtContent);
			this.pnContent.Dock = System.Windows.Forms.DockStyle.Right;
			this.pnContent.Location = new System.Drawing.Point(592, 25);
			this.pnContent.Name = "pnContent";
			this.pnContent.Size = new System.Drawing.Size(200, 385);
			this.pnContent.TabIndex = 9;
			// 
			// btnDel
			// 
			this.btnDel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDel.Image = global::LiveSupport.Properties.Resources.delete;
			this.btnDel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnDel.Location = new System.Drawing.Point(104, 352);
			this.btnDel.Name = "btnDel";
			this.btnDel.Size = new System.Drawing.Size(84, 21);
			this.btnDel.TabIndex = 3;
			this.btnDel.Text = "Del";
			this.btnDel.UseVisualStyleBackColor = true;
			this.btnDel.Click += new System.EventHandler(this.btnDel_Click);
			// 
			// btReply
			// 
			this.btReply.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.btReply.Image = global::LiveSupport.Properties.Resources.message;
			this.btReply.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btReply.Location = new System.Drawing.Point(6, 352);
			this.btReply.Name = "btReply";
			this.btReply.Size = new System.Drawing.Size(78, 21);
			this.btReply.TabIndex = 2;
			this.btReply.Text = "Reply";
			this.btReply.UseVisualStyleBackColor = true;
			this.btReply.Click += new System.EventHandler(this.btnReply_Click);
			// 
			// txtComment
			// 
			this.txtComment.Location = new System.Drawing.Point(6, 194);
			this.txtComment.Multiline = true;
			this.txtComment.Name = "txtComment";
			this.txtComment.Size = new System.Drawing.Size(182, 155);
			this.txtComment.TabIndex = 1;
			// 
			// txtContent
			// 
			this.txtContent.Location = new System.Drawing.Point(6, 3);
			this.txtContent.Multiline = true;
			this.txtContent.Name = "txtContent";
			this.txtContent.ReadOnly = true;
			this.txtContent.Size = new System.Drawing.Size(182, 186);
			this.txtContent.TabIndex = 0;
			// 
			// FeedbacksForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(792, 410);
			this.Controls.Add(this.lvComments);
			this.Controls.Add(this.pnContent);
			this.Controls.Add(this.toolStrip1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "FeedbacksForm";
			this.Text = "Feedbacks";
			this.Load += new System.EventHandler(this.FeedbacksForm_Load);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.pnContent.ResumeLayout(false);
			this.pnContent.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		#endregion

		/// <summary>
		/// Always adds a new row; it never replaces an existing one.
		/// </summary>
		private void UpdateItem(SupportFeedback feedback) {
            ListViewItem lvi = new ListViewItem();
			CreateItem(feedback, lvi);
			lvComments.Items.Insert(0, lvi);
		}

		private void lvComments_SelectedIndexChanged(object sender, System.EventArgs e) {
			ClearFeedbackInfo();

			// MultiSelect is off, so this takes the one selected row; when the selection is
			// cleared the loop doesn't run and the panel stays cleared.
			foreach (ListViewItem lvi in lvComments.SelectedItems) {
				SupportFeedback feedback = (SupportFeedback)lvi.Tag;
				txtContent.Text = feedback.Content;
				txtComment.Text = feedback.Comment;
				btReply.Enabled = true;
				btnDel.Enabled = true;
				break;
			}
		}

		private void ClearFeedbackInfo() {
			txtContent.Text = null;
			txtComment.Text = null;
			btReply.Enabled = false;
			btnDel.Enabled = false;
		}

		/// <summary>
		/// Marks every unread listed feedback (one with no CommentBy) read by saving it with its own
		/// reply; feedbacks already replied to keep their reply.
		/// </summary>
		private void btnReadAll_Click(object sender, EventArgs e) {
			if (MyApp.Confirm(this, AreYouSureReadAll, "Confirm")) {
				foreach (ListViewItem lvi in lvComments.Items) {
					SupportFeedback feedback = (SupportFeedback)lvi.Tag;
					// Only feedbacks with no CommentBy are sent, and each is sent with its current
					// Comment.
					if (string.IsNullOrEmpty(feedback.CommentBy)) {
						MyApp.AppClient.SetFeedbackComment(feedback.FeedbackId, feedback.Comment);
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the row in place: the row's own text is the time, then name, email, title and
		/// "CommentBy: Comment" follow, under the headers Time, Name, Email, Title, Reply.
		/// </summary>
		private static void CreateItem(SupportFeedback feedback, ListViewItem lvi) {
			// Clearing first lets Save reuse an existing row without the adds below stacking onto
			// old columns.
			lvi.SubItems.Clear();
			// create sub items
			lvi.Tag = feedback;
			lvi.Text = feedback.FbTime.ToString(SimpleUpdater.Configuration.DateTimeFormat);
			lvi.SubItems.Add(feedback.DisplayName);
			lvi.SubItems.Add(feedback.Email);
			lvi.SubItems.Add(feedback.Title);
			// With no CommentBy, the Reply column stays empty even if Comment has text.
			if (string.IsNullOrEmpty(feedback.CommentBy)) {
				lvi.SubItems.Add("");
			} else {
				lvi.SubItems.Add(feedback.CommentBy + ": " + feedback.Comment);
			}
		}

		private void btnMail_Click(object sender, EventArgs e) {
			foreach (ListViewItem lvi in lvComments.SelectedItems) {
				SupportFeedback feedback = (SupportFeedback)lvi.Tag;
				SendMailForm sendMailForm = new SendMailForm();
				try {
					sendMailForm.SendTo = feedback.Email;
					sendMailForm.ShowDialog(this);
				} finally {
					// The dialog is disposed even if ShowDialog throws.
					sendMailForm.Dispose();
				}
				break;
			}
		}

		private void btnRefresh_Click(object sender, EventArgs e) {
			// The list isn't touched here; it changes only through the events handled in
			// DataEventHandler.
			MyApp.AppClient.LoadFeedbackHistory();
		}

		private void btnReply_Click(object sender, EventArgs e) {
			foreach (ListViewItem lvi in lvComments.SelectedItems) {
				SupportFeedback feedback = (SupportFeedback)lvi.Tag;
				// Sends whatever is in the text box, edited or not; the row is updated only when a
				// Save event comes back.
				MyApp.AppClient.SetFeedbackComment(feedback.FeedbackId, txtComment.Text);
				break;
			}
		}

		private void btnDel_Click(object sender, EventArgs e) {
			foreach (ListViewItem lvi in lvComments.SelectedItems) {
				SupportFeedback feedback = (SupportFeedback)lvi.Tag;
				// A non-admin gets one alert and the loop stops.
				if (!MyApp.AppClient.MyInfo.IsAdmin) {
					MyApp.Alert(this, OnlyAdminCanDelete, "Warning");
					break;
				}
				if (MyApp.Confirm(this, AreYouSureDelete, "Confirm")) {
					MyApp.AppClient.DeleteFeedback(feedback.FeedbackId);
				}
			}
		}

		private void btnDelAll_Click(object sender, EventArgs e) {
			if (!MyApp.AppClient.MyInfo.IsAdmin) {
				MyApp.Alert(this, OnlyAdminCanDelete, "Warning");
			} else {
				if (MyApp.Confirm(this, AreYouSureDeleteAll, "Confirm")) {
					// One confirmation covers every row; DeleteFeedback is called once per listed
					// feedback.
					foreach (ListViewItem lvi in lvComments.Items) {
						SupportFeedback feedback = (SupportFeedback)lvi.Tag;
						MyApp.AppClient.DeleteFeedback(feedback.FeedbackId);
					}
				}
			}
		}

		private void FeedbacksForm_Disposed(object sender, EventArgs e) {
            // New delegates wrapping the same method and target, matching the ones attached in
            // FeedbacksForm_Load.
            MyApp.AppClient.DetachChatEvent(ChatEvent.SupportFeedback, new ChatEventHandler(DataEventHandler));
			MyApp.AppClient.DetachChatEvent(ChatEvent.SupportFeedbackList, new ChatEventHandler(DataEventHandler));
		}
		
	}
}
