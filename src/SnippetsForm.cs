/*
 * Keeps a named collection of HTML snippets in an XML file beside the application and provides a
 * dialog to browse, edit, reorder and pick them. The static members load the XML document once
 * into a shared static field, and every change (set, delete, move) writes the whole document back
 * to disk at once. The dialog's handlers call those static members and then rebuild or adjust the
 * list box so its order mirrors the order of the snippet elements. On load, two HTML controls are
 * prepared: a preview of the selected snippet and an editable area whose body HTML is saved under
 * the typed name. Export and import go through the app client's settings, and the reply arrives
 * later through its AllEvent event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.IO;

using LiveSupport;

namespace LiveSupport
{
    public class SnippetsForm : CSharpWin.DialogSkinForm
    {
        // Static methods and properties.

        private static XmlDocument _snippetDoc;
        private static string _fileName;

        /// <summary>
        /// Loads the snippet XML on first access and caches it in a static field shared by every
        /// dialog instance. A missing file yields an empty snippets root, so callers always get a
        /// document element. Nothing is written to disk until Save runs.
        /// </summary>
        private static XmlElement SnippetsDoc
        {
            get
            {
                if (_snippetDoc == null)
                {
                    XmlDocument doc = new XmlDocument();
                    // With a null resolver the loader does not fetch external resources that the
                    // file refers to.
                    doc.XmlResolver = null;
                    if (File.Exists(FileName))
                    {
                        doc.Load(FileName);
                    }
                    else
                    {
                        doc.LoadXml("<snippets />");
                    }
                    _snippetDoc = doc;
                }
                return _snippetDoc.DocumentElement;
            }
        }

        /// <summary>
        /// Resolved once through MyApp.CombineBaseDir and then cached.
        /// </summary>
        private static string FileName
        {
            get
            {
                if (_fileName == null)
                {
                    _fileName = MyApp.CombineBaseDir("Snippets.xml");
                }
                return _fileName;
            }
        }

        private static void Save()
        {
            // If the document was never read or created, there is nothing to persist and the file
            // is left alone.
            if (_snippetDoc != null)
            {
                _snippetDoc.Save(FileName);
            }
        }

        /// <summary>
        /// Upserts by exact, case-sensitive name. The first snippet whose name attribute matches
        /// has its text replaced; otherwise a new element is appended at the end. The HTML is
        /// stored as InnerText, so its markup is escaped inside the XML rather than parsed into
        /// child elements.
        /// </summary>
        public static void SetSnippetHtml(string name, string html)
        {
            foreach (XmlElement e in SnippetsDoc.SelectNodes("snippet"))
            {
                if (string.Equals(name, e.GetAttribute("name")))
                {
                    e.InnerText = html;
                    Save();
                    return;
                }
            }
            XmlElement snippet = SnippetsDoc.OwnerDocument.CreateElement("snippet");
            snippet.SetAttribute("name", name);
            snippet.InnerText = html;
            SnippetsDoc.AppendChild(snippet);
            Save();
        }

        /// <summary>
        /// Stops after the first match, so at most one element is removed. An unknown name changes
        /// nothing and skips the save.
        /// </summary>
        public static void DeleteItem(string name)
        {
            foreach (XmlElement e in SnippetsDoc.SelectNodes("snippet"))
            {
                if (string.Equals(name, e.GetAttribute("name")))
                {
                    SnippetsDoc.RemoveChild(e);
                    Save();
                    break;
                }
            }
        }

        /// <summary>
        /// An unknown name returns an empty string rather than null, so the result can go straight
        /// into innerHTML.
        /// </summary>
        public static string GetSnippetHtml(string name)
        {
            foreach (XmlElement e in SnippetsDoc.SelectNodes("snippet"))
            {
                if (string.Equals(name, e.GetAttribute("name")))
                {
                    return e.InnerText;
                }
            }
            return "";
        }

        /// <summary>
        /// Names come back in document order, which is the order the list box shows and the index
        /// space that MoveItemUp uses.
        /// </summary>
        public static string[] GetSnippetNames()
        {
            List<string> names = new List<string>();
		    foreach (XmlElement e in SnippetsDoc.SelectNodes("snippet"))
            {
                names.Add(e.GetAttribute("name"));
            }
            return names.ToArray();
        }

        /// <summary>
        /// Swaps the element at index with the one before it by inserting it ahead of its
        /// predecessor. Index 0 is rejected because nothing precedes it. Example: with A,B,C and
        /// index 2 the order becomes A,C,B.
        /// </summary>
        public static void MoveItemUp(int index)
        {
            XmlNodeList snippets = SnippetsDoc.SelectNodes("snippet");
            if (index < 1 || index >= snippets.Count)
            {
                throw new ArgumentOutOfRangeException("index", index, "Index is out of range");
            }
            SnippetsDoc.InsertBefore(snippets[index], snippets[index - 1]);
            Save();
        }

        /// <summary>
        /// Returns the chosen snippet HTML, or null if the dialog closes with anything other than
        /// OK. SelectedSnippetHtml is set by a double-click or by the preview button, just before
        /// either sets OK.
        /// </summary>
        public static string ChooseSnippet(Control parent)
        {
            using (SnippetsForm form = new SnippetsForm())
            {
                form.StartPosition = FormStartPosition.CenterParent;
                if (DialogResult.OK != form.ShowDialog(parent))
                {
                    return null;
                }
                return form.SelectedSnippetHtml;
            }
        }

        /// <summary>
        /// Opens the same dialog for managing snippets, with the use button hidden; the dialog
        /// result is ignored.
        /// </summary>
        public static void ShowConfig(Control parent)
        {
            using (SnippetsForm form = new SnippetsForm())
            {
                form.StartPosition = FormStartPosition.CenterParent;
                form.btnPreview.Visible = false;
                form.ShowDialog(parent);
            }
        }

        // Instance methods and properties.

        public SnippetsForm()
        {
            InitializeComponent();
            Localizer.Instance.Register(this);
        }

        /// <summary>
        /// Assigned only just before DialogResult is set to OK; it stays null otherwise.
        /// </summary>
        private string _selectedSnippetHtml;
        public string SelectedSnippetHtml
        {
            get { return _selectedSnippetHtml; }
        }

        private Button btnSave;
        private Button btnDelete;
        private Button btnMoveDown;
        private Button btnExport;
        private Button btnImport;
        private Button btnPreview;
        private Button btnMoveUp;
        private IContainer components;
        private HtmlControl EditArea;
        private GroupBox gbxNames;
        private GroupBox gbxContent;
        private Label lblName;
        private ListBox lb_names;
        private Panel pnlEdit;
        private Panel pnlView;
        private Panel pnlListButtons;
        private HtmlControl ViewArea;
        private TextBox tbxName;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the names list is docked right with the reorder and delete buttons
        /// below it. The content group fills the rest, with the preview on top and the edit panel
        /// docked at the bottom. The export and import buttons start hidden.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SnippetsForm));
            gbxNames = new GroupBox();
            lb_names = new ListBox();
            pnlListButtons = new Panel();
            btnMoveDown = new Button();
            btnMoveUp = new Button();
            btnDelete = new Button();
            gbxContent = new GroupBox();
            pnlView = new Panel();
            ViewArea = new HtmlControl();
            btnPreview = new Button();
            pnlEdit = new Panel();
            btnExport = new Button();
            btnImport = new Button();
            btnSave = new Button();
            tbxName = new TextBox();
            lblName = new Label();
            EditArea = new HtmlControl();
            gbxNames.SuspendLayout();
            pnlListButtons.SuspendLayout();
            gbxContent.SuspendLayout();
            pnlView.SuspendLayout();
            pnlEdit.SuspendLayout();
            SuspendLayout();
            // 
            // gbxNames
            // 
            gbxNames.Controls.Add(lb_names);
            gbxNames.Controls.Add(pnlListButtons);
            gbxNames.Dock = DockStyle.Right;
            gbxNames.ForeColor = Color.White;
            gbxNames.Location = new Point(475, 30);
            gbxNames.Name = "gbxNames";
            gbxNames.Size = new Size(173, 301);
            gbxNames.TabIndex = 0;
            gbxNames.TabStop = false;
            gbxNames.Text = "Snippets";
            // 
            // lb_names
            // 
            lb_names.Dock = DockStyle.Fill;
            lb_names.ForeColor = Color.Black;
            lb_names.FormattingEnabled = true;
            lb_names.ItemHeight = 12;
            lb_names.Location = new Point(3, 17);
            lb_names.Name = "lb_names";
            lb_names.Size = new Size(167, 229);
            lb_names.TabIndex = 0;
            lb_names.SelectedIndexChanged += new EventHandler(lb_names_SelectedIndexChanged);
            lb_names.DoubleClick += new EventHandler(lb_names_DoubleClick);
            // 
            // pnlListButtons
            // 
            pnlListButtons.Controls.Add(btnMoveDown);
            pnlListButtons.Controls.Add(btnMoveUp);
            pnlListButtons.Controls.Add(btnDelete);
            pnlListButtons.Dock = DockStyle.Bottom;
            pnlListButtons.Location = new Point(3, 246);
            pnlListButtons.Name = "pnlListButtons";
            pnlListButtons.Size = new Size(167, 52);
            pnlListButtons.TabIndex = 1;
            // 
            // btnMoveDown
            // 
            btnMoveDown.ForeColor = Color.Black;
            btnMoveDown.Image = Properties.Resources.down;
            btnMoveDown.ImageAlign = ContentAlignment.MiddleLeft;
            btnMoveDown.Location = new Point(73, 3);
            btnMoveDown.Name = "btnMoveDown";
            btnMoveDown.Size = new Size(64, 21);
            btnMoveDown.TabIndex = 6;
            btnMoveDown.Text = "Down";
            btnMoveDown.TextImageRelation = TextImageRelation.ImageBeforeText;
            btnMoveDown.UseVisualStyleBackColor = true;
            btnMoveDown.Click += new EventHandler(btnMoveDown_Click);
            // 
            // btnMoveUp
            // 
            btnMoveUp.ForeColor = Color.Black;
            btnMoveUp.Image = Properties.Resources.up;
            btnMoveUp.ImageAlign = ContentAlignment.MiddleLeft;
            btnMoveUp.Location = new Point(3, 3);
            btnMoveUp.Name = "btnMoveUp";
            btnMoveUp.Size = new Size(64, 21);
            btnMoveUp.TabIndex = 5;
            btnMoveUp.Text = "Up";
            btnMoveUp.TextImageRelation = TextImageRelation.ImageBeforeText;
            btnMoveUp.UseVisualStyleBackColor = true;
            btnMoveUp.Click += new EventHandler(btnMoveUp_Click);
            // 
            // btnDelete
            // 
            btnDelete.ForeColor = Color.Black;
            btnDelete.Image = Properties.Resources.delete;
            btnDelete.ImageAlign = ContentAlignment.TopLeft;
            btnDelete.Location = new Point(3, 30);
            btnDelete.Name = "btnDelete";
            btnDelete.Size = new Size(134, 21);
            btnDelete.TabIndex = 4;
            btnDelete.Text = "Delete";
            btnDelete.TextImageRelation = TextImageRelation.ImageBeforeText;
            btnDelete.UseVisualStyleBackColor = true;
            btnDelete.Click += new EventHandler(btnDelete_Click);
            // 
            // gbxContent
            // 
            gbxContent.Controls.Add(pnlView);
            gbxContent.Controls.Add(pnlEdit);
            gbxContent.Dock = DockStyle.Fill;
            gbxContent.ForeColor = Color.White;
            gbxContent.Location = new Point(7, 30);
            gbxContent.Name = "gbxContent";
            gbxContent.Size = new Size(468, 301);
            gbxContent.TabIndex = 1;
            gbxContent.TabStop = false;
            gbxContent.Text = "Content";
            // 
            // pnlView
            // 
            pnlView.Controls.Add(ViewArea);
            pnlView.Controls.Add(btnPreview);
            pnlView.Dock = DockStyle.Fill;
            pnlView.Location = new Point(3, 17);
            pnlView.Name = "pnlView";
            pnlView.Padding = new Padding(4);
            pnlView.Size = new Size(462, 182);
            pnlView.TabIndex = 1;
            // 
            // ViewArea
            // 
            ViewArea.Dock = DockStyle.Fill;
            ViewArea.Location = new Point(4, 4);
            ViewArea.Name = "ViewArea";
            ViewArea.Size = new Size(454, 153);
            ViewArea.TabIndex = 3;
            // 
            // btnPreview
            // 
            btnPreview.Dock = DockStyle.Bottom;
            btnPreview.ForeColor = Color.Black;
            btnPreview.Location = new Point(4, 157);
            btnPreview.Name = "btnPreview";
            btnPreview.Size = new Size(454, 21);
            btnPreview.TabIndex = 4;
            btnPreview.Text = "Use this snippet";
            btnPreview.UseVisualStyleBackColor = true;
            btnPreview.Click += new EventHandler(btnPreview_Click);
            // 
            // pnlEdit
            // 
            pnlEdit.Controls.Add(btnExport);
            pnlEdit.Controls.Add(btnImport);
            pnlEdit.Controls.Add(btnSave);
            pnlEdit.Controls.Add(tbxName);
            pnlEdit.Controls.Add(lblName);
            pnlEdit.Controls.Add(EditArea);
            pnlEdit.Dock = DockStyle.Bottom;
            pnlEdit.Location = new Point(3, 199);
            pnlEdit.Name = "pnlEdit";
            pnlEdit.Padding = new Padding(4);
            pnlEdit.Size = new Size(462, 99);
            pnlEdit.TabIndex = 0;
            // 
            // btnExport
            // 
            btnExport.ForeColor = Color.Black;
            btnExport.Image = Properties.Resources.up;
            btnExport.Location = new Point(380, 72);
            btnExport.Name = "btnExport";
            btnExport.Size = new Size(75, 21);
            btnExport.TabIndex = 14;
            btnExport.Text = "Export";
            btnExport.TextImageRelation = TextImageRelation.ImageBeforeText;
            btnExport.UseVisualStyleBackColor = true;
            btnExport.Visible = false;
            btnExport.Click += new EventHandler(btnExport_Click);
            // 
            // btnImport
            // 
            btnImport.ForeColor = Color.Black;
            btnImport.Image = Properties.Resources.down;
            btnImport.Location = new Point(299, 72);
            btnImport.Name = "btnImport";
            btnImport.Size = new Size(75, 21);
            btnImport.TabIndex = 13;
            btnImport.Text = "Import";
            btnImport.TextImageRelation = TextImageRelation.ImageBeforeText;
            btnImport.UseVisualStyleBackColor = true;
            btnImport.Visible = false;
            btnImport.Click += new EventHandler(btnImport_Click);
            // 
            // btnSave
            // 
            btnSave.ForeColor = Color.Black;
            btnSave.Location = new Point(187, 72);
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(75, 21);
            btnSave.TabIndex = 7;
            btnSave.Text = "Save";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += new EventHandler(btnSave_Click);
            // 
            // tbxName
            // 
            tbxName.Location = new Point(50, 72);
            tbxName.Name = "tbxName";
            tbxName.Size = new Size(126, 21);
            tbxName.TabIndex = 6;
            // 
            // lblName
            // 
            lblName.Location = new Point(7, 72);
            lblName.Name = "lblName";
            lblName.Size = new Size(56, 21);
            lblName.TabIndex = 5;
            lblName.Text = "Name:";
            lblName.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // EditArea
            // 
            EditArea.Dock = DockStyle.Top;
            EditArea.Location = new Point(4, 4);
            EditArea.Name = "EditArea";
            EditArea.Size = new Size(454, 62);
            EditArea.TabIndex = 3;
            // 
            // SnippetsForm
            // 
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(655, 338);
            Controls.Add(gbxContent);
            Controls.Add(gbxNames);
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SnippetsForm";
            Padding = new Padding(4);
            Text = "Snippets";
            Load += new EventHandler(SnippetsForm_Load);
            gbxNames.ResumeLayout(false);
            pnlListButtons.ResumeLayout(false);
            gbxContent.ResumeLayout(false);
            pnlView.ResumeLayout(false);
            pnlEdit.ResumeLayout(false);
            pnlEdit.PerformLayout();
            ResumeLayout(false);
        }

        // Form Life Cycle...

        private void SnippetsForm_Load(object sender, EventArgs e)
        {
            // Each control first loads a blank page so a document exists before
            // SetupEditableHtmlArea rewrites it. Only the edit area's body is made editable.
            // RefreshItems runs last because it writes into the view area's body.
            ViewArea.LoadAboutBlank();
            EditArea.LoadAboutBlank();
            SetupEditableHtmlArea(ViewArea);
            SetupEditableHtmlArea(EditArea);
            ((mshtml.IHTMLElement3)((mshtml.DispHTMLDocument)EditArea.Document).body).contentEditable = "true";
            RefreshItems();
        }

        /// <summary>
        /// Replaces the document with a shell that links client.css, custom.css and SnippetsForm.js
        /// from MyApp.BaseUrl, so snippet HTML renders with those styles. The body is left empty to
        /// receive HTML later.
        /// </summary>
        private void SetupEditableHtmlArea(HtmlControl htmlEdit)
        {
            mshtml.IHTMLDocument2 doc = (mshtml.IHTMLDocument2)htmlEdit.Document;
            object nomiss = Type.Missing;
            doc.open("text/html", nomiss, nomiss, nomiss);
            doc.write("<html><head>");
            doc.write(@"<link href=""" + MyApp.BaseUrl + @"client.css"" rel=""stylesheet"" type=""text/css""></link>");
            doc.write(@"<link href=""" + MyApp.BaseUrl + @"custom.css"" rel=""stylesheet"" type=""text/css""></link>");
            doc.write(@"<script type=""text/javascript"" src=""" + MyApp.BaseUrl + @"SnippetsForm.js""></script>");
            doc.write("</head><body></body></html>");
            doc.close();
        }

        // Control Events...

        private void RefreshItems()
        {
            lb_names.Items.Clear();
            lb_names.Items.AddRange(GetSnippetNames());
            // Calling the handler directly refreshes the preview and button states for the
            // reloaded list.
            lb_names_SelectedIndexChanged(lb_names, EventArgs.Empty);
        }

        private void lb_names_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool itemSelected = false;
            string html = "";
            // The loop reads the selection; with nothing selected, html stays empty and the
            // preview is cleared.
            foreach (string name in lb_names.SelectedItems)
            {
                itemSelected = true;
                html = GetSnippetHtml(name);
            }
            ((mshtml.DispHTMLDocument)ViewArea.Document).body.innerHTML = html;
            btnMoveUp.Enabled = itemSelected;
            btnMoveDown.Enabled = itemSelected;
            btnDelete.Enabled = itemSelected;
            // The first item cannot move up and the last cannot move down, so with a single item
            // both are disabled. An empty list makes Count - 1 equal -1, which matches
            // SelectedIndex -1, so Down stays off.
            if (lb_names.SelectedIndex == 0)
            {
                btnMoveUp.Enabled = false;
            }
            if (lb_names.SelectedIndex == lb_names.Items.Count - 1)
            {
                btnMoveDown.Enabled = false;
            }
        }

        private void lb_names_DoubleClick(object sender, EventArgs e)
        {
            // Only the first selected name is used; a double-click with nothing selected leaves
            // the dialog open.
            foreach (string name in lb_names.SelectedItems)
            {
                _selectedSnippetHtml = GetSnippetHtml(name);
                DialogResult = DialogResult.OK;
                break;
            }
        }

        private void btnPreview_Click(object sender, EventArgs e)
        {
            // Takes the HTML from the preview body, so the caller receives what is displayed.
            _selectedSnippetHtml = ((mshtml.DispHTMLDocument)ViewArea.Document).body.innerHTML;
            DialogResult = DialogResult.OK;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // An empty trimmed name triggers the localized alert. Saving an existing name
            // overwrites that snippet in place, while a new name is appended at the end. After the
            // rebuild the previous index is reselected, which keeps the list position.
            string name = tbxName.Text.Trim();
            if (name.Length == 0)
            {
                MyApp.Alert(this, RequireName, RequireNameTitle);
                tbxName.Focus();
                return;
            }

            SetSnippetHtml(name, ((mshtml.DispHTMLDocument)EditArea.Document).body.innerHTML);
            int index = lb_names.SelectedIndex;
            lb_names.Items.Clear();
            lb_names.Items.AddRange(GetSnippetNames());
            if (index != -1)
            {
                lb_names.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Deletes the snippet by its selected name, then removes the same row from the list
        /// without reloading it.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (MyApp.Confirm(this, DeleteMessage, DeleteTitle))
            {
                DeleteItem((string)lb_names.SelectedItem);
                lb_names.Items.RemoveAt(lb_names.SelectedIndex);
            }
        }

        /// <summary>
        /// Moving item i down is the same as moving item i+1 up. Example: with index 1 selected,
        /// items 1 and 2 swap and the selection lands on index 1.
        /// </summary>
        private void btnMoveDown_Click(object sender, EventArgs e)
        {
            MoveListItemUp(lb_names.SelectedIndex + 1);
        }

        private void btnMoveUp_Click(object sender, EventArgs e)
        {
            int index = lb_names.SelectedIndex;
            MoveListItemUp(index);
        }

        /// <summary>
        /// The XML is moved first, so a range exception leaves the list box untouched. The list
        /// swap then mirrors the XML, and the item is reselected at its new position.
        /// </summary>
        private void MoveListItemUp(int index)
        {
            MoveItemUp(index);
            object o = lb_names.Items[index];
            lb_names.Items.RemoveAt(index);
            lb_names.Items.Insert(index - 1, o);
            lb_names.SelectedIndex = index - 1;
        }

        /// <summary>
        /// Only admins can export. After confirmation, the whole snippet XML is saved as the
        /// SETKEY_EXPSNIPPETS setting, and the success message comes later through AllEvent. The
        /// Disposed handler detaches the listener if the form goes away before a reply.
        /// </summary>
        private void btnExport_Click(object sender, EventArgs e)
        {
            if (!MyApp.AppClient.MyInfo.IsAdmin)
            {
                MyApp.Alert(this, ExportAdminOnly, ExportTitle);
                return;
            }

            if (!MyApp.Confirm(this, ExportConfirmMessage, ExportTitle))
            {
                return;
            }

            string xml = SnippetsDoc.OuterXml;
            MyApp.AppClient.SaveSetting(MyApp.SETKEY_EXPSNIPPETS, xml);
            MyApp.AppClient.AllEvent += new ChatEventHandler(MyClient_AllEvent);
            this.Disposed += delegate
            {
                MyApp.AppClient.AllEvent -= new ChatEventHandler(MyClient_AllEvent);
            };
        }

        /// <summary>
        /// Requests the stored setting; the XML arrives asynchronously and MyClient_AllEvent
        /// handles it.
        /// </summary>
        private void btnImport_Click(object sender, EventArgs e)
        {
            MyApp.AppClient.LoadSetting(MyApp.SETKEY_EXPSNIPPETS);
            MyApp.AppClient.AllEvent += new ChatEventHandler(MyClient_AllEvent);
            this.Disposed += delegate
            {
                MyApp.AppClient.AllEvent -= new ChatEventHandler(MyClient_AllEvent);
            };
        }

        /// <summary>
        /// Acts only on "data" events whose first detail string is the snippets key. The data field
        /// tells the replies apart: SETKEY_EXPSNIPPETS is the load reply, with the XML in args[1],
        /// and SETKEY_SAVESNIPPETS acknowledges a save. Each branch unsubscribes first, so a reply
        /// is handled once.
        /// </summary>
        private void MyClient_AllEvent(string evt, string data, object detail, object extra, object rawExtra)
        {
            if (evt != "data")
            {
                return;
            }

            string[] args = (string[])detail;

            if (data == MyApp.SETKEY_EXPSNIPPETS && args[0] == MyApp.SETKEY_EXPSNIPPETS)
            {
                MyApp.AppClient.AllEvent -= new ChatEventHandler(MyClient_AllEvent);
                string importXml = args[1];
                if (string.IsNullOrEmpty(importXml))
                {
                    MyApp.Alert(this, ImportNoData, ImportTitle);
                    return;
                }
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(importXml);
                // Each imported snippet goes through SetSnippetHtml. Same-named local snippets are
                // overwritten, new ones are appended, local-only ones are kept, and every call
                // saves the file.
                foreach (XmlElement ele in doc.DocumentElement.SelectNodes("snippet"))
                {
                    SetSnippetHtml(ele.GetAttribute("name"), ele.InnerText);
                }
                RefreshItems();
                MyApp.Alert(this, ImportSucceed, ImportTitle);
            }

            if (data == MyApp.SETKEY_SAVESNIPPETS && args[0] == MyApp.SETKEY_EXPSNIPPETS)
            {
                MyApp.AppClient.AllEvent -= new ChatEventHandler(MyClient_AllEvent);
                MyApp.Alert(this, ExportSucceed, ExportTitle);
            }
        }

        /// <summary>
        /// Texts for the alerts and confirmations used above; this class only reads them.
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
        public string RequireName;
        public string RequireNameTitle;
    }
}
