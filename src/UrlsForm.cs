/*
 * Keeps favourite URLs with display text in an XML document that is loaded once into static state
 * and written back to disk after every change. One dialog serves two modes: a chooser that returns
 * a URL, and a manager without the use button. The static methods read and change the document;
 * the dialog's handlers call them and then update the ListView to match, so row positions stay
 * equal to document order. Edits are checked for a well-formed absolute URL first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using CSharpWin;

namespace LiveSupport
{
    /// <summary>
    /// 常用 URL：本地 Urls.xml（程序目录）中的链接及其显示文字，以及管理/选择对话框。
    /// 文件格式：&lt;urls&gt;&lt;url href="..." text="..."/&gt;...&lt;/urls&gt;，文档顺序即列表顺序。
    /// </summary>
    public class UrlsForm : DialogSkinForm
    {
        /// <summary>
        /// Loaded on first use by Doc and shared by every dialog and static call; null until then.
        /// </summary>
        private static XmlDocument _doc;
        /// <summary>
        /// Cached result of FilePath.
        /// </summary>
        private static string _path;

        /// <summary>
        /// 返回全部 URL，按列表顺序。
        /// </summary>
        public static string[] GetUrls()
        {
            List<string> results = new List<string>();
            // Selects the url children of the root in document order; an element without href
            // yields an empty string.
            foreach (XmlElement ele in Doc.SelectNodes("url"))
            {
                results.Add(ele.GetAttribute("href"));
            }
            return results.ToArray();
        }

        /// <summary>
        /// 返回 URL 的显示文字；没有保存该 URL 时返回 null。
        /// </summary>
        public static string GetUrlText(string url)
        {
            XmlElement ele = Find(url);
            // A saved entry without a text attribute gives an empty string, not null.
            return ele == null ? null : ele.GetAttribute("text");
        }

        /// <summary>
        /// 打开对话框选择一个 URL；取消时返回 null。
        /// </summary>
        public static string ChooseUrl(Control parent)
        {
            using (UrlsForm form = new UrlsForm())
            {
                form.StartPosition = FormStartPosition.CenterParent;
                // Cancel, Escape (btnCancel is the CancelButton) and closing the window all end
                // here with null.
                if (DialogResult.OK != form.ShowDialog(parent))
                {
                    return null;
                }
                return form.SelectedUrl;
            }
        }

        /// <summary>
        /// 打开对话框管理常用 URL。
        /// </summary>
        public static void ShowConfig(Control parent)
        {
            using (UrlsForm form = new UrlsForm())
            {
                form.StartPosition = FormStartPosition.CenterParent;
                // Managing only: there is no "use" action.
                form.btnOK.Visible = false;
                form.ShowDialog(parent);
            }
        }

        /// <summary>
        /// 保存一个 URL：已有的更新显示文字，新的加到末尾。
        /// </summary>
        public static void SetUrl(string url, string text)
        {
            // Find matches the first element whose href equals url exactly, so with duplicate
            // hrefs only the first one is updated.
            XmlElement ele = Find(url);
            if (ele == null)
            {
                // Doc is the root element, so new elements come from its owner document and go
                // after the last child.
                ele = Doc.OwnerDocument.CreateElement("url");
                ele.SetAttribute("href", url);
                Doc.AppendChild(ele);
            }
            // A null text is stored as an empty string.
            ele.SetAttribute("text", text ?? "");
            Save();
        }

        public static void DeleteItem(string url)
        {
            XmlElement ele = Find(url);
            if (ele != null)
            {
                Doc.RemoveChild(ele);
                Save();
            }
        }

        public static void MoveItemUp(int index)
        {
            XmlNodeList nodes = Doc.SelectNodes("url");
            // Index 0 has nothing above it; with three entries only 1 and 2 are valid.
            if (index < 1 || index >= nodes.Count)
            {
                throw new ArgumentOutOfRangeException("index", index, "index is out of range");
            }
            // Both nodes are read before the move; with A, B, C and index 2 the order becomes A,
            // C, B.
            Doc.InsertBefore(nodes[index], nodes[index - 1]);
            Save();
        }

        private static XmlElement Find(string url)
        {
            foreach (XmlElement ele in Doc.SelectNodes("url"))
            {
                if (string.Equals(url, ele.GetAttribute("href")))
                {
                    return ele;
                }
            }
            return null;
        }

        private static void Save()
        {
            // Every caller reads Doc before calling this, so the document exists; the file is
            // overwritten as a whole.
            if (_doc != null)
            {
                _doc.Save(FilePath);
            }
        }

        private static XmlElement Doc
        {
            get
            {
                if (_doc == null)
                {
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, Load does not fetch external resources that the file
                    // refers to.
                    doc.XmlResolver = null;
                    if (File.Exists(FilePath))
                    {
                        // If the file is not well-formed XML, Load throws and _doc stays null, so
                        // the next access tries again.
                        doc.Load(FilePath);
                    }
                    else
                    {
                        // A missing file starts an empty list; the file is written on the first save.
                        doc.LoadXml("<urls />");
                    }
                    _doc = doc;
                }
                return _doc.DocumentElement;
            }
        }

        private static string FilePath
        {
            get
            {
                if (_path == null)
                {
                    // Computed once and reused for every load and save.
                    _path = MyApp.CombineBaseDir("Urls.xml");
                }
                return _path;
            }
        }

        // Instance

        private string _selectedUrl;
        private IContainer components;
        private ListView lstUrls;
        private ColumnHeader colText;
        private ColumnHeader colUrl;
        private Label lblText;
        private TextBox txtText;
        private Label lblUrl;
        private TextBox txtUrl;
        private Button btnSave;
        private Button btnDelete;
        private Button btnUp;
        private Button btnDown;
        private Button btnOK;
        private Button btnCancel;

        /// <summary>
        /// Default message texts; DeleteMessage receives the URL as {0}.
        /// </summary>
        public string DeleteMessage = "确定要删除 {0} 吗？";
        public string DeleteTitle = "删除常用URL";
        public string SpecifyUrlMessage = "请输入URL。";
        public string InvalidUrlMessage = "URL格式不正确，例如 http://www.example.com/";
        public string UrlTitle = "常用URL";

        public UrlsForm()
        {
            InitializeComponent();
            Localizer.Instance.Register(this);
        }

        public string SelectedUrl
        {
            get { return _selectedUrl; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void UrlsForm_Load(object sender, EventArgs e)
        {
            InitList();
        }

        private void InitList()
        {
            lstUrls.Items.Clear();
            foreach (string url in GetUrls())
            {
                // Display text goes in the first column and the URL in the second; Tag holds the
                // URL, which the handlers use to map a row back to its entry.
                ListViewItem item = new ListViewItem(GetUrlText(url));
                item.SubItems.Add(url);
                item.Tag = url;
                lstUrls.Items.Add(item);
            }
            UpdateButtons();
        }

        private bool CheckUrl()
        {
            // Trimmed, so text made only of spaces counts as empty.
            string url = txtUrl.Text.Trim();
            if (url.Length == 0)
            {
                MyApp.Alert(this, SpecifyUrlMessage, UrlTitle);
                txtUrl.Focus();
                return false;
            }
            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                MyApp.Alert(this, InvalidUrlMessage, UrlTitle);
                txtUrl.Focus();
                return false;
            }
            return true;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (CheckUrl())
            {
                string url = txtUrl.Text.Trim();
                // Rebuilds the list so that a new URL appears at the end, then reselects the saved
                // row, which also refills both boxes.
                SetUrl(url, txtText.Text.Trim());
                InitList();
                foreach (ListViewItem item in lstUrls.Items)
                {
                    if ((string)item.Tag == url)
                    {
                        item.Selected = true;
                        break;
                    }
                }
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (lstUrls.SelectedItems.Count == 0)
            {
                return;
            }
            ListViewItem item = lstUrls.SelectedItems[0];
            string url = (string)item.Tag;
            if (MyApp.Confirm(this, string.Format(DeleteMessage, url), DeleteTitle))
            {
                // Removes only the chosen row instead of rebuilding, because the other rows keep
                // their order.
                DeleteItem(url);
                lstUrls.Items.Remove(item);
                UpdateButtons();
            }
        }

        private void btnUp_Click(object sender, EventArgs e)
        {
            // The button is enabled only when the selection is past the first row (UpdateButtons),
            // so a selection exists and MoveItemUp's range check holds.
            MoveUp(lstUrls.SelectedIndices[0]);
        }

        private void btnDown_Click(object sender, EventArgs e)
        {
            // Moving an item down is moving the next one up; the selection stays on the moved item.
            int index = lstUrls.SelectedIndices[0];
            // With the third of five rows selected (index 2), entry 3 moves above entry 2, which
            // is the same swap.
            MoveItemUp(index + 1);
            ListViewItem item = lstUrls.Items[index];
            lstUrls.Items.RemoveAt(index);
            lstUrls.Items.Insert(index + 1, item);
            item.Selected = true;
            UpdateButtons();
        }

        private void MoveUp(int index)
        {
            MoveItemUp(index);
            ListViewItem item = lstUrls.Items[index];
            lstUrls.Items.RemoveAt(index);
            lstUrls.Items.Insert(index - 1, item);
            item.Selected = true;
            UpdateButtons();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (CheckUrl())
            {
                // Takes the typed URL, which does not have to be a saved entry.
                _selectedUrl = txtUrl.Text.Trim();
                this.DialogResult = DialogResult.OK;
            }
        }

        private void lstUrls_ItemActivate(object sender, EventArgs e)
        {
            // In the chooser a double-click picks the URL; in the manager it only fills the boxes.
            if (btnOK.Visible && lstUrls.SelectedItems.Count > 0)
            {
                _selectedUrl = (string)lstUrls.SelectedItems[0].Tag;
                this.DialogResult = DialogResult.OK;
            }
        }

        private void lstUrls_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstUrls.SelectedItems.Count > 0)
            {
                string url = (string)lstUrls.SelectedItems[0].Tag;
                txtUrl.Text = url;
                txtText.Text = GetUrlText(url);
            }
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            // -1 means no selection; for the last of three rows (index 2), delete and up are
            // enabled but down is not.
            int index = lstUrls.SelectedIndices.Count > 0 ? lstUrls.SelectedIndices[0] : -1;
            btnDelete.Enabled = index >= 0;
            btnUp.Enabled = index > 0;
            btnDown.Enabled = index >= 0 && index < lstUrls.Items.Count - 1;
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.lstUrls = new ListView();
            this.colText = new ColumnHeader();
            this.colUrl = new ColumnHeader();
            this.lblText = new Label();
            this.txtText = new TextBox();
            this.lblUrl = new Label();
            this.txtUrl = new TextBox();
            this.btnSave = new Button();
            this.btnDelete = new Button();
            this.btnUp = new Button();
            this.btnDown = new Button();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lstUrls
            // 
            this.lstUrls.Columns.AddRange(new ColumnHeader[] { this.colText, this.colUrl });
            this.lstUrls.FullRowSelect = true;
            this.lstUrls.HideSelection = false;
            this.lstUrls.Location = new Point(12, 12);
            this.lstUrls.MultiSelect = false;
            this.lstUrls.Name = "lstUrls";
            this.lstUrls.Size = new Size(456, 200);
            this.lstUrls.TabIndex = 0;
            this.lstUrls.UseCompatibleStateImageBehavior = false;
            this.lstUrls.View = View.Details;
            this.lstUrls.ItemActivate += new EventHandler(this.lstUrls_ItemActivate);
            this.lstUrls.SelectedIndexChanged += new EventHandler(this.lstUrls_SelectedIndexChanged);
            this.colText.Text = "链接文字";
            this.colText.Width = 150;
            this.colUrl.Text = "URL";
            this.colUrl.Width = 290;
            // 
            // btnUp
            // 
            this.btnUp.Image = Properties.Resources.up;
            this.btnUp.Location = new Point(12, 218);
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new Size(75, 23);
            this.btnUp.TabIndex = 1;
            this.btnUp.Text = "上移";
            this.btnUp.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btnUp.UseVisualStyleBackColor = true;
            this.btnUp.Click += new EventHandler(this.btnUp_Click);
            // 
            // btnDown
            // 
            this.btnDown.Image = Properties.Resources.down;
            this.btnDown.Location = new Point(93, 218);
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new Size(75, 23);
            this.btnDown.TabIndex = 2;
            this.btnDown.Text = "下移";
            this.btnDown.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btnDown.UseVisualStyleBackColor = true;
            this.btnDown.Click += new EventHandler(this.btnDown_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Image = Properties.Resources.delete;
            this.btnDelete.Location = new Point(174, 218);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new Size(75, 23);
            this.btnDelete.TabIndex = 3;
            this.btnDelete.Text = "删除";
            this.btnDelete.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            // 
            // lblText
            // 
            this.lblText.AutoSize = true;
            this.lblText.Location = new Point(12, 254);
            this.lblText.Name = "lblText";
            this.lblText.Text = "文字:";
            // 
            // txtText
            // 
            this.txtText.Location = new Point(60, 251);
            this.txtText.Name = "txtText";
            this.txtText.Size = new Size(408, 21);
            this.txtText.TabIndex = 4;
            // 
            // lblUrl
            // 
            this.lblUrl.AutoSize = true;
            this.lblUrl.Location = new Point(12, 281);
            this.lblUrl.Name = "lblUrl";
            this.lblUrl.Text = "URL:";
            // 
            // txtUrl
            // 
            this.txtUrl.Location = new Point(60, 278);
            this.txtUrl.Name = "txtUrl";
            this.txtUrl.Size = new Size(408, 21);
            this.txtUrl.TabIndex = 5;
            // 
            // btnSave
            // 
            this.btnSave.Location = new Point(231, 310);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(75, 23);
            this.btnSave.TabIndex = 6;
            this.btnSave.Text = "保存";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(312, 310);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 7;
            this.btnOK.Text = "使用";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(393, 310);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "关闭";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // UrlsForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(480, 345);
            this.Controls.Add(this.lstUrls);
            this.Controls.Add(this.btnUp);
            this.Controls.Add(this.btnDown);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.txtText);
            this.Controls.Add(this.lblUrl);
            this.Controls.Add(this.txtUrl);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UrlsForm";
            this.ShowInTaskbar = false;
            this.Text = "常用URL";
            this.Load += new EventHandler(this.UrlsForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
