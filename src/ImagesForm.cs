/*
 * Keeps a shared list of image URLs in an XML file and provides a dialog for editing that list and
 * for picking one image for chat. Every static helper goes through the lazily loaded Doc root
 * element, which is cached in a static field shared by all instances. Each change is written
 * straight back to disk with Save. The dialog shows the same list in a ListView, either rebuilding
 * it with InitList or adjusting it in step with each XML edit. Import and export go through the
 * application client's settings calls, and the form learns the outcome from a later AllEvent,
 * which it subscribes to only while waiting for a reply.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using CSharpWin;
using System.ComponentModel;
using System.Drawing;
using LiveSupport;

namespace LiveSupport
{
	public class ImagesForm : DialogSkinForm
	{
		// chatfiles/images.txt
		static XmlDocument _doc;
		/// <summary>
		/// Cached result of the Path property, computed on first use from the application base
		/// directory.
		/// </summary>
		static string _path;
		/// <summary>
		/// URL handed back through SelectedImage; it is set only when OK passes validation or a
		/// list row is activated, and stays null otherwise.
		/// </summary>
		private string _selectedImage;

		private Button btnAdd;
		private Button btnDelete;
		private Button btnDown;
		private Button btnImport;
		private Button btnExport;
		private Button btnOK;
		private Button btnUp;
		private Button btnPreview;
		private ColumnHeader cols;
		private IContainer components;
		/// <summary>
		/// Texts shown in alerts and confirmations; DeleteMessage is used as a format string whose
		/// {0} receives the URL being deleted.
		/// </summary>
		public string DeleteMessage;
		public string DeleteTitle;
		public string ExportAdminOnly;
		public string ExportConfirmMessage;
		public string ExportSucceed;
		public string ExportTitle;
		public string ImportNoData;
		public string ImportSucceed;
		public string ImportTitle;
		public string InvalidUrlMessage;
		public string InvalidUrlTitle;
		private Label label1;
		private ListView lstImages;
		private PictureBox picPreview;
		public string SpecifyUrlMessage;
		public string SpecifyUrlTitle;
		private TextBox txtUrl;
		public string UrlFormatMessage;
		public string UrlFormatTitle;

		public ImagesForm()
		{
			InitComponents();
			Localizer.Instance.Register(this);
		}

		/// <summary>
		/// add an image to the list
		/// </summary>
		/// <param name="url"></param>
		public static void AddImage(string url)
		{
			// The duplicate check is an exact, case-sensitive comparison. A URL already stored
			// returns without changing or saving anything, while one that differs only in case is
			// added as a new entry.
			foreach (XmlElement img in Doc.SelectNodes("image"))
			{
				if (string.Equals(url, img.GetAttribute("url")))
				{
					return;
				}
			}
			// The element is created through the owning XmlDocument because Doc is the root
			// element, not the document itself.
			XmlElement imgAdd = Doc.OwnerDocument.CreateElement("image");
			imgAdd.SetAttribute("url", url);
			Doc.AppendChild(imgAdd);
			// Each added URL is written to disk at once, so importing n new URLs saves the file n
			// times.
			Save();
		}
		/// <summary>
		/// Handles settings replies for import and export; data is cast to a string array whose
		/// first item is the setting key and whose second is the stored value.
		/// </summary>
		private void AppClient_AllEvent(string subject, string name, object data, object value1, object value2)
		{
			if (subject == "settings")
			{
				string[] entry = (string[])data;
				if (name == "get" && entry[0] == "imageitems")
				{
					// Unsubscribes on the first matching reply so that later settings events are
					// ignored. Removing with a new delegate instance works because delegates
					// compare equal by target and method.
					MyApp.AppClient.AllEvent -= new ChatEventHandler(this.AppClient_AllEvent);
					string s = entry[1];
					if (string.IsNullOrEmpty(s))
					{
						MyApp.Alert(this, ImportNoData, ImportTitle);
					}
					else
					{
						XmlDocument doc = new XmlDocument();
						doc.XmlResolver = null;
						// The received text must be XML with image elements under its root. Each
						// URL passes through AddImage, so URLs already in the list are skipped.
						doc.LoadXml(s);
						// to be add
						foreach (XmlElement img in doc.DocumentElement.SelectNodes("image"))
						{
							AddImage(img.GetAttribute("url"));
						}
						// update display
						InitList();
						MyApp.Alert(this, ImportSucceed, ImportTitle);
					}
				}
				if (name == "set" && entry[0] == "imageitems")
				{
					MyApp.AppClient.AllEvent -= new ChatEventHandler(this.AppClient_AllEvent);
					MyApp.Alert(this, ExportSucceed, ExportTitle);
				}
			}
		}
		/// <summary>
		/// Validates the typed URL, appends it to the stored list unless it is already present,
		/// then rebuilds the list view.
		/// </summary>
		private void btnAdd_Click(object sender, EventArgs e)
		{
			if (CheckChanges())
			{
				AddImage(this.txtUrl.Text.Trim());
				InitList();
			}
		}
		private void btnDelete_Click(object sender, EventArgs e)
		{
			// MultiSelect is off, so at most one row is selected; the break ends the loop after
			// that row whether or not the deletion was confirmed.
			foreach (ListViewItem item in lstImages.SelectedItems)
			{
				string url = item.Text;
				if (MyApp.Confirm(this, string.Format(DeleteMessage, url), DeleteTitle))
				{
					DeleteItem(url);
					lstImages.Items.Remove(item);
				}
				break;
			}
		}
		private void btnDown_Click(object sender, EventArgs e)
		{
			// Moving the selected row down is done by moving the row below it up: with index 1
			// selected, MoveUp(2) swaps entries 1 and 2. Down is enabled only when a row exists
			// below, so index plus one is in range.
			MoveUp(lstImages.SelectedIndices[0] + 1);
		}
		private void btnExport_Click(object sender, EventArgs e)
		{
			if (!MyApp.AppClient.MyInfo.IsAdmin)
			{
				MyApp.Alert(this, ExportAdminOnly, ExportTitle);
			}
			else if (MyApp.Confirm(this, ExportConfirmMessage, ExportTitle))
			{
				// The whole root element, including its items wrapper, is sent as the setting
				// value; import later reads the image elements under whatever root it receives.
				string setting = Doc.OuterXml;
				MyApp.AppClient.SaveSetting("imageitems", setting);
				// Subscribes only after the request is sent; the Disposed handler removes the
				// subscription if the form goes away before a reply arrives.
				MyApp.AppClient.AllEvent += new ChatEventHandler(this.AppClient_AllEvent);
				this.Disposed += delegate
				{
					MyApp.AppClient.AllEvent -= new ChatEventHandler(this.AppClient_AllEvent);
				};
			}
		}
		private void btnImport_Click(object sender, EventArgs e)
		{
			// The reply comes back through AllEvent with the name "get", and the handler then
			// merges the URLs and refreshes the list.
			MyApp.AppClient.LoadSetting("imageitems");
			MyApp.AppClient.AllEvent += new ChatEventHandler(this.AppClient_AllEvent);
			this.Disposed += delegate
			{
				MyApp.AppClient.AllEvent -= new ChatEventHandler(this.AppClient_AllEvent);
			};
		}
		private void btnOK_Click(object sender, EventArgs e)
		{
			if (CheckChanges())
			{
				// The typed URL is returned even if it was never added to the stored list.
				_selectedImage = txtUrl.Text.Trim();
				this.DialogResult = DialogResult.OK;
			}
		}
		private void btnPreview_Click(object sender, EventArgs e)
		{
			if (CheckChanges())
			{
				// Only a URL that passes CheckChanges is loaded into the preview box.
				picPreview.ImageLocation = txtUrl.Text.Trim();
			}
		}
		private void btnUp_Click(object sender, EventArgs e)
		{
			// Up is enabled only when the selected index is above zero, which matches MoveItemUp's
			// lower bound of 1.
			MoveUp(lstImages.SelectedIndices[0]);
		}
		/// <summary>
		/// Checks the trimmed URL in the text box. On the first failed check it shows the matching
		/// alert, refocuses the box and returns false without changing anything.
		/// </summary>
		private bool CheckChanges()
		{
			string url = txtUrl.Text.Trim();
			if (url.Length == 0)
			{
				MyApp.Alert(this, SpecifyUrlMessage, SpecifyUrlTitle);
				txtUrl.Focus();
				return false;
			}
			if (!url.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase))
			{
				MyApp.Alert(this, UrlFormatMessage, UrlFormatTitle);
				txtUrl.Focus();
				return false;
			}
			string[] parts = url.Split(new char[] { '/' });
			if (parts.Length < 4)
			{
				MyApp.Alert(this, InvalidUrlMessage, InvalidUrlTitle);
				txtUrl.Focus();
				return false;
			}
			return true;
		}
		/// <summary>
		/// choose an image for chatting
		/// </summary>
		/// <param name="Parent"></param>
		/// <returns>image URL</returns>
		public static string ChooseImage(Control parent)
		{
			using (ImagesForm dlg = new ImagesForm())
			{
				dlg.StartPosition = FormStartPosition.CenterParent;
				// Any result other than OK, such as closing the window, yields null.
				if (DialogResult.OK != dlg.ShowDialog(parent))
				{
					return null;
				}
				return dlg.SelectedImage;
			}
		}
		/// <summary>
		/// delete an image from the list
		/// </summary>
		/// <param name="url"></param>
		public static void DeleteItem(string url)
		{
			// Removes only the first element whose URL matches exactly, then saves; an unknown URL
			// leaves the file untouched.
			foreach (XmlElement img in Doc.SelectNodes("image"))
			{
				if (string.Equals(url, img.GetAttribute("url")))
				{
					Doc.RemoveChild(img);
					Save();
					break;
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
		/// <summary>
		/// get all images in the list
		/// </summary>
		/// <returns></returns>
		public static string[] GetImages()
		{
			List<string> results = new List<string>();
			// The order follows the element order in the file, which the move operations change.
			foreach (XmlElement img in Doc.SelectNodes("image"))
			{
				results.Add(img.GetAttribute("url"));
			}
			return results.ToArray();
		}
		private void ImagesForm_Load(object sender, EventArgs e)
		{
			InitList();
		}
		/// <summary>
		/// Builds and positions the controls. Delete, Move Up and Move Down start disabled until a
		/// row is selected, and Export and Import start hidden.
		/// </summary>
		private void InitComponents()
		{

			ComponentResourceManager resources = new ComponentResourceManager(typeof(ImagesForm));
			this.btnOK = new Button();
			this.label1 = new Label();
			this.txtUrl = new TextBox();
			this.btnDelete = new Button();
			this.btnDown = new Button();
			this.btnUp = new Button();
			this.lstImages = new ListView();
			this.cols = new ColumnHeader();
			this.picPreview = new PictureBox();
			this.btnPreview = new Button();
			this.btnAdd = new Button();
			this.btnExport = new Button();
			this.btnImport = new Button();
			((System.ComponentModel.ISupportInitialize)(this.picPreview)).BeginInit();
			base.SuspendLayout();
			this.btnOK.ForeColor = Color.Black;
			this.btnOK.Location = new Point(0x8e, 0x138);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(0x4b, 0x15);
			this.btnOK.TabIndex = 20;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			this.btnPreview.ForeColor = Color.Black;
			this.btnPreview.Location = new Point(0x31, 0x138);
			this.btnPreview.Name = "btnPreview";
			this.btnPreview.Size = new Size(0x56, 0x15);
			this.btnPreview.TabIndex = 0x13;
			this.btnPreview.Text = "Preview";
			this.btnPreview.UseVisualStyleBackColor = true;
			this.btnPreview.Click += new EventHandler(this.btnPreview_Click);
			this.label1.AutoSize = true;
			this.label1.Location = new Point(12, 0x121);
			this.label1.Name = "label1";
			this.label1.Size = new Size(0x17, 12);
			this.label1.TabIndex = 0x10;
			this.label1.Text = "Url:";
			this.txtUrl.Location = new Point(0x34, 0x11e);
			this.txtUrl.Name = "txtUrl";
			this.txtUrl.Size = new Size(0x1b9, 0x15);
			this.txtUrl.TabIndex = 15;
			this.txtUrl.TextChanged += new EventHandler(this.txtUrl_TextChanged);
			this.btnDelete.Enabled = false;
			this.btnDelete.ForeColor = Color.Black;
			this.btnDelete.Image = Properties.Resources.delete;
			this.btnDelete.Location = new Point(0xba, 0xf8);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new Size(0x4b, 0x15);
			this.btnDelete.TabIndex = 14;
			this.btnDelete.Text = "Delete";
			this.btnDelete.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.btnDelete.UseVisualStyleBackColor = true;
			this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
			this.btnDown.Enabled = false;
			this.btnDown.ForeColor = Color.Black;
			this.btnDown.Image = Properties.Resources.down;
			this.btnDown.Location = new Point(0x5d, 0xf8);
			this.btnDown.Name = "btnDown";
			this.btnDown.Size = new Size(0x57, 0x15);
			this.btnDown.TabIndex = 13;
			this.btnDown.Text = "Move Down";
			this.btnDown.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.btnDown.UseVisualStyleBackColor = true;
			this.btnDown.Click += new EventHandler(this.btnDown_Click);
			this.btnUp.Enabled = false;
			this.btnUp.ForeColor = Color.Black;
			this.btnUp.Image = Properties.Resources.up;
			this.btnUp.Location = new Point(12, 0xf8);
			this.btnUp.Name = "btnUp";
			this.btnUp.Size = new Size(0x4b, 0x15);
			this.btnUp.TabIndex = 12;
			this.btnUp.Text = "Move Up";
			this.btnUp.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.btnUp.UseVisualStyleBackColor = true;
			this.btnUp.Click += new EventHandler(this.btnUp_Click);
			this.lstImages.Columns.AddRange(new ColumnHeader[] { this.cols });
			this.lstImages.FullRowSelect = true;
			this.lstImages.HideSelection = false;
			this.lstImages.Location = new Point(12, 0x27);
			this.lstImages.MultiSelect = false;
			this.lstImages.Name = "lstImages";
			this.lstImages.Size = new Size(0x13f, 0xcb);
			this.lstImages.TabIndex = 11;
			this.lstImages.UseCompatibleStateImageBehavior = false;
			this.lstImages.View = View.Details;
			this.lstImages.ItemActivate += new EventHandler(this.lstImages_ItemActivate);
			this.lstImages.SelectedIndexChanged += new EventHandler(this.lstImages_SelectedIndexChanged);
			this.cols.Text = "Image URLs";
			this.cols.Width = 0xf9;
			this.picPreview.Location = new Point(0x152, 40);
			this.picPreview.Name = "picPreview";
			this.picPreview.Size = new Size(0xf3, 0xca);
			this.picPreview.TabIndex = 0x16;
			this.picPreview.TabStop = false;
			this.btnAdd.ForeColor = Color.Black;
			this.btnAdd.Location = new Point(0x1f3, 0x11e);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new Size(0x4b, 0x15);
			this.btnAdd.TabIndex = 0x11;
			this.btnAdd.Text = "Add";
			this.btnAdd.UseVisualStyleBackColor = true;
			this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
			this.btnExport.ForeColor = Color.Black;
			this.btnExport.Image = Properties.Resources.up;
			this.btnExport.Location = new Point(0x1f3, 0xf8);
			this.btnExport.Name = "btnExport";
			this.btnExport.Size = new Size(0x4b, 0x15);
			this.btnExport.TabIndex = 0x18;
			this.btnExport.Text = "Export";
			this.btnExport.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.btnExport.UseVisualStyleBackColor = true;
			this.btnExport.Visible = false;
			this.btnExport.Click += new EventHandler(this.btnExport_Click);
			this.btnImport.ForeColor = Color.Black;
			this.btnImport.Image = Properties.Resources.down;
			this.btnImport.Location = new Point(0x1a2, 0xf8);
			this.btnImport.Name = "btnImport";
			this.btnImport.Size = new Size(0x4b, 0x15);
			this.btnImport.TabIndex = 0x17;
			this.btnImport.Text = "Import";
			this.btnImport.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.btnImport.UseVisualStyleBackColor = true;
			this.btnImport.Visible = false;
			this.btnImport.Click += new EventHandler(this.btnImport_Click);
			base.AutoScaleDimensions = new SizeF(6f, 12f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(0x251, 0x16c);
			base.Controls.Add(this.btnExport);
			base.Controls.Add(this.btnImport);
			base.Controls.Add(this.btnOK);
			base.Controls.Add(this.btnPreview);
			base.Controls.Add(this.btnAdd);
			base.Controls.Add(this.picPreview);
			base.Controls.Add(this.label1);
			base.Controls.Add(this.txtUrl);
			base.Controls.Add(this.btnDelete);
			base.Controls.Add(this.btnDown);
			base.Controls.Add(this.btnUp);
			base.Controls.Add(this.lstImages);
			base.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "ImagesForm";
			this.Text = "Image Items";
			base.Load += new EventHandler(this.ImagesForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.picPreview)).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		/// <summary>
		/// Double-clicking a row or pressing Enter on it picks its URL directly and closes the
		/// dialog with OK, without going through CheckChanges.
		/// </summary>
		private void lstImages_ItemActivate(object sender, EventArgs e)
		{
			foreach (ListViewItem item in lstImages.SelectedItems)
			{
				string url = item.Text;
				_selectedImage = url;
				this.DialogResult = DialogResult.OK;
				break;
			}
		}
		private void lstImages_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Everything is reset first, so with no selection all three buttons stay disabled and
			// the preview is cleared.
			btnUp.Enabled = false;
			btnDown.Enabled = false;
			btnDelete.Enabled = false;
			this.picPreview.ImageLocation = null;
			this.picPreview.Image = null;
			if (lstImages.SelectedIndices.Count > 0)
			{
				int index = lstImages.SelectedIndices[0];
				// With three rows, index 0 enables only Down, index 2 enables only Up, and index 1
				// enables both.
				if (index > 0)
				{
					btnUp.Enabled = true;
				}
				if (index < lstImages.Items.Count - 1)
				{
					btnDown.Enabled = true;
				}
				btnDelete.Enabled = true;
				picPreview.ImageLocation = lstImages.SelectedItems[0].Text;
			}
		}
		/// <summary>
		/// move an image up in the list
		/// </summary>
		/// <param name="index"></param>
		public static void MoveItemUp(int index)
		{
			// Valid indices run from 1 to count minus 1, since the element at index 0 has nothing
			// above it.
			XmlNodeList nodes = Doc.SelectNodes("image");
			if (index < 1 || index >= nodes.Count)
			{
				throw new ArgumentOutOfRangeException("index", index, "index is out of range");
			}
			// InsertBefore first removes the node from its current place, so the element at index
			// 2 lands ahead of index 1 and the two swap.
			Doc.InsertBefore(nodes[index], nodes[index - 1]);
			Save();
		}
		private void MoveUp(int index)
		{
			MoveItemUp(index);
			//jump the item down/up in list view
			var item = lstImages.Items[index];
			lstImages.Items.RemoveAt(index);
			lstImages.Items.Insert(index - 1, item);
		}
		/// <summary>
		/// save the settings to file
		/// </summary>
		private static void Save()
		{
			// Nothing is written when the document was never loaded, since no change can have been
			// made.
			if (_doc != null)
			{
				// The chatfiles folder does not come with the program; it is made on the first save.
				Directory.CreateDirectory(MyApp.CombineBaseDir("chatfiles"));
				_doc.Save(Path);
			}
		}
		/// <summary>
		/// open images form to modify images settings
		/// </summary>
		/// <param name="Parent"></param>
		public static void ShowConfig(Control parent)
		{
			using (ImagesForm dlg = new ImagesForm())
			{
				dlg.StartPosition = FormStartPosition.CenterParent;
				dlg.ShowDialog(parent);
			}
		}
		private void InitList()
		{
			lstImages.Items.Clear();
			foreach (string img in ImagesForm.GetImages())
			{
				lstImages.Items.Add(img);
			}
		}
		private void txtUrl_TextChanged(object sender, EventArgs e)
		{
		}
		private static XmlElement Doc
		{
			get
			{
				// Loaded once and then reused by every caller; later edits to the file on disk are
				// not read again.
				if (_doc == null)
				{
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					if (File.Exists(Path))
					{
						doc.Load(Path);
					}
					else
					{
						// A missing file starts as an empty items root, and the file itself is
						// created on the first Save.
						doc.LoadXml("<items />");
					}
					_doc = doc;
				}
				return _doc.DocumentElement;
			}
		}
		private static string Path
		{
			get
			{
				if (_path == null)
				{
					_path = MyApp.CombineBaseDir(@"chatfiles\images.txt");
				}
				return _path;
			}
		}
		public string SelectedImage
		{
			get
			{
				return _selectedImage;
			}
		}

	}
}
