/*
 * Wraps an editable MSHTML document in a user control with two tool strips that act on it. The
 * constructor builds the strips and the browser. The Load handler then writes a blank page with a
 * base URL and a stylesheet, makes its body editable and hooks the keydown and keyup handlers, so
 * every member that touches Document.body depends on Load having run. Toolbar clicks either run
 * execCommand on the document or build HTML and paste it at the caret through InsertHTML, while
 * the content setters replace the whole body, move the caret to the end and call OnContentChanged.
 * The link, snippet and image drop-downs rebuild their items from UrlsForm, SnippetsForm and
 * ImagesForm each time they open, and spell checking works on a plain-text copy whose word events
 * edit the body in place.
 */
namespace LiveSupport {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;
    using mshtml;
    using NetSpell.SpellChecker;
    using NetSpell.SpellChecker.Dictionary;

    /// <summary>
    /// Content is read and written through HTMLContent (markup) and TextContent (plain text). Both
    /// go straight to the live body, so reading one after writing the other shows the browser's own
    /// conversion between the two forms.
    /// </summary>
    public class HtmlBox: UserControl {
        private IContainer components;
        private ToolStrip mTopToolBar;
        private ToolStripButton mCutButton;
        private ToolStripButton mCopyButton;
        private ToolStripButton mPasteButton;
        private ToolStripButton mClearButton;
        private ToolStripSeparator mSeparator1;
        private ToolStripButton mUndoButton;
        private ToolStripButton mRedoButton;
        private ToolStripSeparator mSeparator2;
        private ToolStripButton mInsertUrlButton;
        private ToolStripDropDownButton mInsertSnippetButton;
        private ToolStripDropDownButton mInsertUrlButton2;
        private ToolStripDropDownButton mInsertImageButton;
        private ToolStripButton mDeleteButton;
        private ToolStripDropDownButton mSpecialCharButton;
        private ToolStripButton mKeyboardButton;
        private ToolStrip mBottomToolBar;
        private ToolStripButton mBoldButton;
        private ToolStripButton mItalicButton;
        private ToolStripButton mUnderlineButton;
        private ToolStripButton mStrikeButton;
        private ToolStripSeparator mSeparator3;
        private ToolStripButton mRemoveFormatButton;
        private ToolStripButton mSuperScriptButton;
        private ToolStripButton mSubScriptButton;
        private ToolStripButton mInsertDateTimeButton;
        private ToolStripButton mInsertTimeButton;
        /// <summary>
        /// Hosts the editable document that the toolbar commands, the pastes and the spell-check
        /// edits act on. It is docked to fill the space under the two tool strips.
        /// </summary>
        private HtmlControl mBrowser;
        /// <summary>
        /// Created once in the constructor and reused by each ShowSpellCheck call, so its event
        /// subscriptions persist from one check to the next.
        /// </summary>
        private Spelling mSpell;

        /// <summary>
        /// Raised from the keydown hook only for Enter pressed without Shift or Ctrl, after the
        /// browser's default action for that key has been cancelled.
        /// </summary>
        public event EventHandler HTMLEnterKeyPress;

        /// <summary>
        /// Raised from the keydown hook for each key pressed in the document, before the Enter test
        /// runs, so it also fires for Enter.
        /// </summary>
        public event EventHandler HTMLKeyPress;

        /// <summary>
        /// Same strip as SecondToolBar, and AddButton appends to it. Like the other properties
        /// here, it is hidden from the property grid and the designer does not serialize it.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ToolStrip BottomToolStrip {
            get {
                return mBottomToolBar;
            }
        }

        /// <summary>
        /// The live document of the hosted browser. Callers that edit it directly bypass
        /// OnContentChanged.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public HTMLDocument Document {
            get {
                return mBrowser.Document;
            }
        }

        /// <summary>
        /// The getter returns the body's markup as the browser serializes it, which need not match
        /// the exact string that was set.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public string HTMLContent {
            get {
                return mBrowser.Document.body.innerHTML;
            }
            set {
                if(value == null) {
                    value = "";
                }
                // Replacing innerHTML discards the old body content and the caret position. The
                // caret is therefore put back at the end before the change hook runs, and
                // ClearButton_Click and both snippet handlers rely on this path.
                mBrowser.Document.body.innerHTML = value;
                FocusToEndDocument();
                OnContentChanged(EventArgs.Empty);
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ToolStrip SecondToolBar {
            get {
                return mBottomToolBar;
            }
        }

        /// <summary>
        /// Setting innerText stores the string as literal text: setting "a&lt;b" makes HTMLContent
        /// read back "a&amp;lt;b". removeFormatToolStripMenuItem_Click reads this property and
        /// writes it back to strip all markup.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string TextContent {
            get {
                return mBrowser.Document.body.innerText;
            }
            set {
                if(value == null) {
                    value = "";
                }
                mBrowser.Document.body.innerText = value;
                FocusToEndDocument();
                OnContentChanged(EventArgs.Empty);
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ToolStrip ToolBar {
            get {
                return mTopToolBar;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public ToolStrip TopToolStrip {
            get {
                return mTopToolBar;
            }
        }

        /// <summary>
        /// The speller is created before InitComponents. Registration with Localizer.Instance comes
        /// last, when every tool strip item already exists.
        /// </summary>
        public HtmlBox() {
            this.mSpell = new Spelling();
            InitComponents();
            Localizer.Instance.Register(this);
        }
        /// <summary>
        /// The formatting commands pass false for showUI, so they toggle the style on the current
        /// selection without opening a dialog.
        /// </summary>
        private void BoldButton_Click(object sender, EventArgs e) {
            mBrowser.Document.execCommand("Bold", false, null);
        }

        /// <summary>
        /// The item is appended after the bottom strip's existing items, including any earlier
        /// AddButton items.
        /// </summary>
        public void AddButton(ToolStripItem item) {
            mBottomToolBar.Items.Add(item);
        }

        /// <summary>
        /// The link text comes from UrlsForm.GetUrlText. When that text is null or empty, the URL
        /// itself is used, so a URL U with no stored text becomes a link whose visible text is also
        /// U.
        /// </summary>
        private void AddLinkToHTML(string url) {
            string urlText = UrlsForm.GetUrlText(url);
            if(string.IsNullOrEmpty(urlText)) {
                urlText = url;
            }
            InsertHTML("<a href=\"" + url + "\" ? Target=\"_blank\">" + urlText + "</a>");
        }

        /// <summary>
        /// The clipboard, delete, link, undo and redo commands pass true for showUI, unlike the
        /// formatting buttons. They act on the current selection in the document.
        /// </summary>
        private void CutButton_Click(object sender, EventArgs e) {
            mBrowser.Document.execCommand("Cut", true, null);
        }

        /// <summary>
        /// Shared by the items that HtmlBox_Load builds from the InsertImageMenus setting. Each
        /// item's Tag holds one configured string, which is pasted at the caret as raw HTML.
        /// </summary>
        private void SpecialCharMenuItem_Click(object sender, EventArgs e) {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            InsertHTML((string)item.Tag);
        }

        private void mSpecialCharButton_DropDownOpening(object sender, EventArgs e) {
        }

        /// <summary>
        /// Goes through the HTMLContent setter, so the body is emptied, the caret moved to the end
        /// and OnContentChanged called.
        /// </summary>
        private void ClearButton_Click(object sender, EventArgs e) {
            this.HTMLContent = "";
        }

        private void CopyButton_Click(object sender, EventArgs e) {
            mBrowser.Document.execCommand("Copy", true, null);
        }

        /// <summary>
        /// components is disposed only on an explicit Dispose call, when disposing is true. The
        /// child controls added in InitComponents are released by base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Attached to the document's onkeydown in HtmlBox_Load. The window's current event object
        /// describes the key being handled, and keyCode 13 is Enter.
        /// </summary>
        private void HtmlBox_EnterKeyPressed(object sender, EventArgs e) {
            if(this.HTMLKeyPress != null) {
                this.HTMLKeyPress(this, EventArgs.Empty);
            }
            // Setting returnValue to false cancels the browser's default action, so a plain Enter
            // inserts no line break and HTMLEnterKeyPress fires instead. Shift+Enter and
            // Ctrl+Enter fail this test and keep the default behaviour.
            if(((IHTMLWindow2)mBrowser.Window).@event.keyCode == 13 && (!((IHTMLWindow2)mBrowser.Window).@event.shiftKey && !((IHTMLWindow2)mBrowser.Window).@event.ctrlKey)) {
                ((IHTMLWindow2)mBrowser.Window).@event.returnValue = false;
                if(this.HTMLEnterKeyPress != null) {
                    this.HTMLEnterKeyPress(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Runs on every keyup. It checks the text
        /// just before the caret for a known shortcut and replaces it in place.
        /// </summary>
        private void HtmlBox_KeyUp(object sender, EventArgs e) {
            string suffix;
            int index;
            IHTMLTxtRange docSelection = mBrowser.Document.selection.createRange() as IHTMLTxtRange;
            if(docSelection == null) {
                // A selected picture or control gives a control range: there is no text before a caret.
                this.OnContentChanged(EventArgs.Empty);
                return;
            }
            // The window is built on a copy so the user's selection stays as it is. move collapses
            // the copy and shifts it back six characters, and moveEnd stretches it forward six, so
            // after typing "see abcdef" the window text is "abcdef".
            IHTMLTxtRange qRange = docSelection.duplicate();
            qRange.move("character", -6);
            qRange.moveEnd("character", 6);
            // TryMatchSuffix inspects the window text and, on success, returns the matched suffix
            // and an index. Only the suffix length decides how many characters are replaced.
            if(SuffixLookup.SuffixTable.TryMatchSuffix(qRange.text, out suffix, out index)) {
                // A fresh copy is measured back by exactly the suffix length. If the window is "xy
                // abc" and the suffix is "abc", only those three characters are selected and
                // replaced, and "xy " is left untouched.
                qRange = docSelection.duplicate();
                qRange.move("character", -suffix.Length);
                qRange.moveEnd("character", suffix.Length);
                qRange.select();
                // The matched suffix becomes the href and the index becomes the visible text of a
                // link that opens in a new window. The select call moves the visible selection
                // onto the replaced characters.
                qRange.pasteHTML("<a target=\"_blank\" href=\"" + suffix + "\">" + index + "</a>");
            }
            // Both exits of this method call OnContentChanged, so the hook sees every keyup,
            // including keys such as arrows that change nothing.
            this.OnContentChanged(EventArgs.Empty);
        }

        private void HtmlBox_Load(object sender, EventArgs e) {
            // In the designer the method stops before it reads configuration or writes into the
            // browser.
            if(MyUtility.IsDesignMode(this)) {
                return;
            }
            // The setting is split on '|' and ',' with empty pieces dropped, so "a.gif,,b.gif|c"
            // gives three items: a.gif, b.gif and c. A missing or empty setting adds no items. The
            // items go to the special-character drop-down once per Load, and that list is not
            // rebuilt when it opens.
            string imageNames = ConfigurationManager.AppSettings["InsertImageMenus"];
            if(!string.IsNullOrEmpty(imageNames)) {
                string[] images = imageNames.Split(new char[] { '|', ',' }, StringSplitOptions.RemoveEmptyEntries);
                for(int i = 0; i < images.Length; i++) {
                    string image = images[i];
                    ToolStripMenuItem item = new ToolStripMenuItem();
                    item.Text = image;
                    item.Tag = image;
                    item.Click += new EventHandler(this.SpecialCharMenuItem_Click);
                    mSpecialCharButton.DropDownItems.Add(item);
                }
            }
            // The document has to exist and be rewritten before its body can be styled or made
            // editable, so these steps come first. Missing.Value fills the optional COM arguments
            // of open that are not used.
            this.mBrowser.EnsureDocument();
            object omittedValue = Missing.Value;
            IHTMLDocument2 doc = (IHTMLDocument2)this.mBrowser.Document;
            doc.open("text/html", omittedValue, omittedValue, omittedValue);
            doc.write(new object[] { "<html>" });
            // The base element makes relative src and href values resolve against MyApp.BaseUrl.
            // The stylesheet path has its backslashes turned into forward slashes so that it works
            // as a URL.
            doc.write(new object[] { "<base href=\"" + MyApp.BaseUrl + "\" />" });
            doc.write(new object[] { "<link href=\"" + MyApp.CombineBaseDir("Editor.css").Replace('\\', '/') + "\" rel=\"stylesheet\" type=\"text/css\" />" });
            doc.write(new object[] { "<body></body></html>" });
            doc.close();
            // After close the body exists. It gets a 4px margin on each side, contentEditable
            // turns the whole body into the editing area, and attachEvent routes keydown to
            // HtmlBox_EnterKeyPressed and keyup to HtmlBox_KeyUp through DelegateDispatcher with
            // the fixed arguments (this, EventArgs.Empty).
            this.mBrowser.Document.body.style.margin = "4px 4px 4px 4px";
            ((IHTMLElement3)((DispHTMLDocument)this.mBrowser.Document).body).contentEditable = "true";
            ((DispHTMLDocument)this.mBrowser.Document).attachEvent("onkeydown", new DelegateDispatcher(new EventHandler(this.HtmlBox_EnterKeyPressed), new Object[] { this, EventArgs.Empty }));
            ((DispHTMLDocument)this.mBrowser.Document).attachEvent("onkeyup", new DelegateDispatcher(new EventHandler(this.HtmlBox_KeyUp), new Object[] { this, EventArgs.Empty }));
        }

        /// <summary>
        /// The item's Tag is used as the src exactly as it stands. A relative name resolves against
        /// the base href written in HtmlBox_Load.
        /// </summary>
        private void ImageMenuItem_Click(object sender, EventArgs e) {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            this.InsertHTML("<img src=\"" + ((string)item.Tag) + "\">");
        }

        /// <summary>
        /// The list is cleared and rebuilt from ImagesForm.GetImages on each opening, so changes to
        /// the image list show the next time it opens. The Organize entry is appended after the
        /// images and opens ImagesForm.ChooseImage.
        /// </summary>
        private void insertImgToolStripMenuItem_DropDownOpening(object sender, EventArgs e) {
            mInsertImageButton.DropDownItems.Clear();
            string[] images = ImagesForm.GetImages();
            for(int i = 0; i < images.Length; i++) {
                string image = images[i];
                ToolStripMenuItem item = new ToolStripMenuItem();
                item.Text = image;
                item.Tag = image;
                MyUtility.LoadImageForMenuItem(item, image);
                item.Click += new EventHandler(this.ImageMenuItem_Click);
                mInsertImageButton.DropDownItems.Add(item);
            }
            ToolStripMenuItem menu = new ToolStripMenuItem();
            menu.Text = "&organize";
            menu.ToolTipText = "Organize image files";
            menu.Image = Properties.Resources.Organize;
            menu.Click += new EventHandler(this.subInsertImgOrganize_Click);
            mInsertImageButton.DropDownItems.Add(menu);
        }

        /// <summary>
        /// Builds both tool strips and the browser with layout suspended, so the property changes
        /// here cause no intermediate layouts. ResumeLayout(false) followed by PerformLayout at the
        /// end applies them in one pass.
        /// </summary>
        private void InitComponents() {
            this.mTopToolBar = new ToolStrip();
            this.mCutButton = new ToolStripButton();
            this.mCopyButton = new ToolStripButton();
            this.mPasteButton = new ToolStripButton();
            this.mClearButton = new ToolStripButton();
            this.mSeparator1 = new ToolStripSeparator();
            this.mUndoButton = new ToolStripButton();
            this.mRedoButton = new ToolStripButton();
            this.mSeparator2 = new ToolStripSeparator();
            this.mInsertUrlButton = new ToolStripButton();
            this.mInsertSnippetButton = new ToolStripDropDownButton();
            this.mInsertUrlButton2 = new ToolStripDropDownButton();
            this.mInsertImageButton = new ToolStripDropDownButton();
            this.mDeleteButton = new ToolStripButton();
            this.mSpecialCharButton = new ToolStripDropDownButton();
            this.mKeyboardButton = new ToolStripButton();
            this.mBottomToolBar = new ToolStrip();
            this.mBoldButton = new ToolStripButton();
            this.mItalicButton = new ToolStripButton();
            this.mUnderlineButton = new ToolStripButton();
            this.mStrikeButton = new ToolStripButton();
            this.mSeparator3 = new ToolStripSeparator();
            this.mRemoveFormatButton = new ToolStripButton();
            this.mSuperScriptButton = new ToolStripButton();
            this.mSubScriptButton = new ToolStripButton();
            this.mInsertDateTimeButton = new ToolStripButton();
            this.mInsertTimeButton = new ToolStripButton();
            this.mBrowser = new HtmlControl();
            this.mTopToolBar.SuspendLayout();
            this.mBottomToolBar.SuspendLayout();
            base.SuspendLayout();
            this.mTopToolBar.BackColor = SystemColors.MenuBar;
            // The top strip holds twelve items in this order: the clipboard buttons and Clear,
            // then Undo and Redo, then the link, snippet, URL and image inserts. Separators count
            // as items in the array.
            ToolStripItem[] itemArray1 = new ToolStripItem[12];
            itemArray1[0] = this.mCutButton;
            itemArray1[1] = this.mCopyButton;
            itemArray1[2] = this.mPasteButton;
            itemArray1[3] = this.mClearButton;
            itemArray1[4] = this.mSeparator1;
            itemArray1[5] = this.mUndoButton;
            itemArray1[6] = this.mRedoButton;
            itemArray1[7] = this.mSeparator2;
            itemArray1[8] = this.mInsertUrlButton;
            itemArray1[9] = this.mInsertSnippetButton;
            itemArray1[10] = this.mInsertUrlButton2;
            itemArray1[11] = this.mInsertImageButton;
            this.mTopToolBar.Items.AddRange(itemArray1);
            this.mTopToolBar.Location = new Point(0, 0);
            this.mTopToolBar.Name = "mTopToolBar";
            this.mTopToolBar.RenderMode = ToolStripRenderMode.Professional;
            // 0x1fa by 0x19 is 506 by 25 pixels. The second strip starts at y = 0x19 = 25,
            // directly under the first, and the whole control is 0x4b = 75 high, leaving the rest
            // for the browser.
            this.mTopToolBar.Size = new Size(0x1fa, 0x19);
            this.mTopToolBar.TabIndex = 6;
            this.mTopToolBar.Text = "toolStrip1";
            this.mCutButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.mCutButton.Image = Properties.Resources.cut;
            this.mCutButton.ImageTransparentColor = Color.Magenta;
            this.mCutButton.Name = "mCutButton";
            this.mCutButton.Size = new Size(0x17, 0x16);
            this.mCutButton.Text = "Cut";
            this.mCutButton.Click += new EventHandler(this.CutButton_Click);
            this.mCopyButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.mCopyButton.Image = Properties.Resources.copy;
            this.mCopyButton.ImageTransparentColor = Color.Magenta;
            this.mCopyButton.Name = "mCopyButton";
            this.mCopyButton.Size = new Size(0x17, 0x16);
            this.mCopyButton.Text = "Copy";
            this.mCopyButton.Click += new EventHandler(this.CopyButton_Click);
            this.mPasteButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.mPasteButton.Image = Properties.Resources.paste;
            this.mPasteButton.ImageTransparentColor = Color.Magenta;
            this.mPasteButton.Name = "mPasteButton";
            this.mPasteButton.Size = new Size(0x17, 0x16);
            this.mPasteButton.Text = "Paste";
            this.mPasteButton.Click += new EventHandler(this.mPasteButton_Click);
            this.mClearButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.mClearButton.Image = Properties.Resources.cleanup;
            this.mClearButton.ImageTransparentColor = Color.Magenta;
            this.mClearButton.Name = "mClearButton";
            this.mClearButton.Size = new Size(0x17, 0x16);
            this.mClearButton.Text = "Clear";
            this.mClearButton.Click += new EventHandler(this.ClearButton_Click);
            this.mSeparator1.Name = "mSeparator1";
            this.mSeparator1.Size = new Size(6, 0x19);
            this.mUndoButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.mUndoButton.Image = Properties.Resources.undo;
            this.mUndoButton.ImageTransparentColor = Color.Magenta;
            this.mUndoButton.Name = "mUndoButton";
            this.mUndoButton.Size = new Size(0x17, 0x16);
            this.mUndoButton.Text = "Undo";
            this.mUndoButton.Click += new EventHandler(this.Undo_Click);
            this.mRedoButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.mRedoButton.Image = Properties.Resources.redo;
            this.mRedoButton.ImageTransparentColor = Color.Magenta;
            this.mRedoButton.Name = "mRedoButton";
            this.mRedoButton.Size = new Size(0x17, 0x16);
            this.mRedoButton.Text = "Redo";
            this.mRedoButton.Click += new EventHandler(this.Redo_Click);
            this.mSeparator2.Name = "mSeparator2";
            this.mSeparator2.Size = new Size(6, 0x19);
            this.mInsertUrlButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.mInsertUrlButton.Image = Properties.Resources.link;
            this.mInsertUrlButton.ImageTransparentColor = Color.Magenta;
            this.mInsertUrlButton.Name = "mInsertUrlButton";
            this.mInsertUrlButton.Size = new Size(0x17, 0x16);
            this.mInsertUrlButton.Text = "Insert Hyperlink";
            this.mInsertUrlButton.Click += new EventHandler(this.mInsertUrlButton_Click);
            this.mInsertSnippetButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.mInsertSnippetButton.Image = Properties.Resources.cannedmsg;
            this.mInsertSnippetButton.ImageTransparentColor = Color.Magenta;
            this.mInsertSnippetButton.Name = "mInsertSnippetButton";
            this.mInsertSnippetButton.Size = new Size(0x1d, 0x16);
            this.mInsertSnippetButton.Text = "Insert Snippet Txt";
            this.mInsertSnippetButton.DropDownOpening += new EventHandler(this.mInsertSnippetButton_DropDownOpening);
            this.mInsertUrlButton2.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.mInsertUrlButton2.Image = Properties.Resources.cannedurl;
            this.mInsertUrlButton2.ImageTransparentColor = Color.Magenta;
            this.mInsertUrlButton2.Name = "mInsertUrlButton2";
            this.mInsertUrlButton2.Size = new Size(0x1d, 0x16);
            this.mInsertUrlButton2.Text = "Insert Hyperlink";
            this.mInsertUrlButton2.DropDownOpening += new EventHandler(this.insertLinkToolStripMenuItem_DropDownOpening);
            this.mInsertImageButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.mInsertImageButton.Image = Properties.Resources.cannedImg;
            this.mInsertImageButton.ImageTransparentColor = Color.Magenta;
            this.mInsertImageButton.Name = "mInsertImageButton";
            this.mInsertImageButton.Size = new Size(0x1d, 0x16);
            this.mInsertImageButton.Text = "Insert Image";
            this.mInsertImageButton.DropDownOpening += new EventHandler(this.insertImgToolStripMenuItem_DropDownOpening);
            this.mSpecialCharButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.mSpecialCharButton.Image = Properties.Resources.specialchar;
            this.mSpecialCharButton.ImageTransparentColor = Color.Magenta;
            this.mSpecialCharButton.Name = "mSpecialCharButton";
            this.mSpecialCharButton.Size = new Size(0x1d, 0x16);
            this.mSpecialCharButton.Text = "Insert Special Char";
            this.mSpecialCharButton.DropDownOpening += new EventHandler(this.mSpecialCharButton_DropDownOpening);
            this.mDeleteButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.mDeleteButton.Image = Properties.Resources.delete;
            this.mDeleteButton.ImageTransparentColor = Color.Magenta;
            this.mDeleteButton.Name = "mDeleteButton";
            this.mDeleteButton.Size = new Size(0x17, 0x16);
            this.mDeleteButton.Text = "Del";
            this.mDeleteButton.Click += new EventHandler(this.mDeleteButton_Click);
            this.mKeyboardButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.mKeyboardButton.Image = Properties.Resources.keyboard;
            this.mKeyboardButton.ImageTransparentColor = Color.Magenta;
            this.mKeyboardButton.Name = "mKeyboardButton";
            this.mKeyboardButton.Size = new Size(0x17, 0x16);
            this.mKeyboardButton.Text = "Keyboard";
            this.mKeyboardButton.Click += new EventHandler(this.mKeyboardButton_Click);
            this.mBottomToolBar.BackColor = SystemColors.MenuBar;
            // The bottom strip holds the four style toggles, remove-format, superscript and
            // subscript, the date and time inserts, then the special-character drop-down and the
            // keyboard button.
            ToolStripItem[] itemArray2 = new ToolStripItem[12];
            itemArray2[0] = this.mBoldButton;
            itemArray2[1] = this.mItalicButton;
            itemArray2[2] = this.mUnderlineButton;
            itemArray2[3] = this.mStrikeButton;
            itemArray2[4] = this.mSeparator3;
            itemArray2[5] = this.mRemoveFormatButton;
            itemArray2[6] = this.mSuperScriptButton;
            itemArray2[7] = this.mSubScriptButton;
            itemArray2[8] = this.mInsertDateTimeButton;
            itemArray2[9] = this.mInsertTimeButton;
            itemArray2[10] = this.mSpecialCharButton;
            itemArray2[11] = this.mKeyboardButton;
            this.mBottomToolBar.Items.AddRange(itemArray2);
            this.mBottomToolBar.Location = new Point(0, 0x19);
            this.mBottomToolBar.Name = "mBottomToolBar";
            this.mBottomToolBar.RenderMode = ToolStripRenderMode.Professional;
            this.mBottomToolBar.Size = new Size(0x1fa, 0x19);
            this.mBottomToolBar.TabIndex = 7;
            this.mBottomToolBar.Text = "toolStrip2";
            this.mBoldButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.mBoldButton.Image = Properties.Resources.bold;
            this.mBoldButton.ImageTransparentColor = Color.Magenta;
            this.mBoldButton.Name = "mBoldButton";
            this.mBoldButton.Size = new Size(0x17, 0x16);
            this.mBoldButton.Text = "Bold";
            this.mBoldButton.Click += new EventHandler(this.BoldButton_Click);
            this.mItalicButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.mItalicButton.Image = Properties.Resources.italic;
            this.mItalicButton.ImageTransparentColor = Color.Magenta;
            this.mItalicButton.Name = "mItalicButton";
            this.mItalicButton.Size = new Size(0x17, 0x16);
            this.mItalicButton.Text = "Italic";
            this.mItalicButton.Click += new EventHandler(this.mItalicButton_Click);
            this.mUnderlineButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.mUnderlineButton.Image = Properties.Resources.underline;
            this.mUnderlineButton.ImageTransparentColor = Color.Magenta;
            this.mUnderlineButton.Name = "mUnderlineButton";
            this.mUnderlineButton.Size = new Size(0x17, 0x16);
            this.mUnderlineButton.Text = "Underline";
            this.mUnderlineButton.Click += new EventHandler(this.mUnderlineButton_Click);
            this.mStrikeButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.mStrikeButton.Image = Properties.Resources.strikethrough;
            this.mStrikeButton.ImageTransparentColor = Color.Magenta;
            this.mStrikeButton.Name = "mStrikeButton";
            this.mStrikeButton.Size = new Size(0x17, 0x16);
            this.mStrikeButton.Text = "Strikethrough";
            this.mStrikeButton.ToolTipText = "Strike through";
            this.mStrikeButton.Click += new EventHandler(this.mStrikeButton_Click);
            this.mSeparator3.Name = "mSeparator3";
            this.mSeparator3.Size = new Size(6, 0x19);
            this.mRemoveFormatButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.mRemoveFormatButton.Image = Properties.Resources.removeformat;
            this.mRemoveFormatButton.ImageTransparentColor = Color.Magenta;
            this.mRemoveFormatButton.Name = "mRemoveFormatButton";
            this.mRemoveFormatButton.Size = new Size(0x17, 0x16);
            this.mRemoveFormatButton.Text = "Remove Format";
            this.mRemoveFormatButton.Click += new EventHandler(this.removeFormatToolStripMenuItem_Click);
            this.mSuperScriptButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.mSuperScriptButton.Image = Properties.Resources.superscript;
            this.mSuperScriptButton.ImageTransparentColor = Color.Magenta;
            this.mSuperScriptButton.Name = "mSuperScriptButton";
            this.mSuperScriptButton.Size = new Size(0x17, 0x16);
            this.mSuperScriptButton.Text = "SuperScript";
            this.mSuperScriptButton.Click += new EventHandler(this.mSuperScriptButton_Click);
            this.mSubScriptButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.mSubScriptButton.Image = Properties.Resources.subscript;
            this.mSubScriptButton.ImageTransparentColor = Color.Magenta;
            this.mSubScriptButton.Name = "mSubScriptButton";
            this.mSubScriptButton.Size = new Size(0x17, 0x16);
            this.mSubScriptButton.Text = "SubScript";
            this.mSubScriptButton.Click += new EventHandler(this.mSubScriptButton_Click);
            this.mInsertDateTimeButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.mInsertDateTimeButton.Image = Properties.Resources.insertDate;
            this.mInsertDateTimeButton.ImageTransparentColor = Color.Magenta;
            this.mInsertDateTimeButton.Name = "mInsertDateTimeButton";
            this.mInsertDateTimeButton.Size = new Size(0x17, 0x16);
            this.mInsertDateTimeButton.Text = "Insert date";
            this.mInsertDateTimeButton.Click += new EventHandler(this.mInsertDateButton_Click);
            this.mInsertTimeButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.mInsertTimeButton.Image = Properties.Resources.clock;
            this.mInsertTimeButton.ImageTransparentColor = Color.Magenta;
            this.mInsertTimeButton.Name = "mInsertTimeButton";
            this.mInsertTimeButton.Size = new Size(0x17, 0x16);
            this.mInsertTimeButton.Text = "Insert time";
            this.mInsertTimeButton.Click += new EventHandler(this.mInsertTimeButton_Click);
            // Dock Fill makes the browser take the space the two tool strips leave, so layout
            // overrides the Location and Size set here.
            this.mBrowser.Dock = DockStyle.Fill;
            this.mBrowser.Location = new Point(0, 50);
            this.mBrowser.Name = "mBrowser";
            this.mBrowser.Size = new Size(0x1fa, 0x19);
            this.mBrowser.TabIndex = 2;
            base.Controls.Add(this.mBrowser);
            base.Controls.Add(this.mBottomToolBar);
            base.Controls.Add(this.mTopToolBar);
            base.Name = "HtmlBox";
            base.Size = new Size(0x1fa, 0x4b);
            // Load is where the editable document is created, so the members that read
            // Document.body depend on this handler having run.
            base.Load += new EventHandler(this.HtmlBox_Load);
            this.mTopToolBar.ResumeLayout(false);
            this.mTopToolBar.PerformLayout();
            this.mBottomToolBar.ResumeLayout(false);
            this.mBottomToolBar.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// The dialog's SelectedText is HTML-encoded before pasting, so a chosen "&lt;" appears as
        /// a character instead of starting a tag. Nothing is inserted unless the dialog returns OK,
        /// and the using block disposes the form in either case.
        /// </summary>
        private void mKeyboardButton_Click(object sender, EventArgs e) {
            using(KeyboardForm f = new KeyboardForm()) {
                if(DialogResult.OK == f.ShowDialog(this)) {
                    this.InsertHTML(MyUtility.HtmlEncode(f.SelectedText));
                }
            }
        }

        private void mPasteButton_Click(object sender, EventArgs e) {
            mBrowser.Document.execCommand("Paste", true, null);
        }

        /// <summary>
        /// Focusing first makes the document's selection current. When that selection is a control
        /// range, a text range over the whole body is created through late-bound createTextRange
        /// instead. moveEnd pushes the end forward by up to 0x2710 (10000) characters,
        /// collapse(false) shrinks the range to that end, and select places the caret there.
        /// </summary>
        private void FocusToEndDocument() {
            mBrowser.Document.focus();
            IHTMLTxtRange range = mBrowser.Document.selection.createRange() as IHTMLTxtRange;
            if(range == null) {
                range = (IHTMLTxtRange)(mBrowser.Document.body.GetType().InvokeMember("createTextRange", BindingFlags.InvokeMethod, null, mBrowser.Document.body, null));
            }
            range.moveEnd("character", 0x2710);
            range.collapse(false);
            range.select();
        }

        /// <summary>
        /// Empty hook for subclasses. It is called after the two content setters and after each
        /// keyup in the document; the execCommand buttons and InsertHTML do not call it directly.
        /// </summary>
        protected virtual void OnContentChanged(EventArgs args) {
        }

        /// <summary>
        /// The date and time use the current culture's short formats and are pasted at the caret
        /// through InsertHTML.
        /// </summary>
        private void mInsertDateButton_Click(object sender, EventArgs e) {
            InsertHTML(DateTime.Now.ToShortDateString());
        }

        /// <summary>
        /// Null or empty input does nothing. Otherwise the HTML replaces the current text
        /// selection, or is inserted at a collapsed caret. When the selection is a control range,
        /// the fallback range spans the whole body, so the paste replaces everything in it.
        /// </summary>
        public void InsertHTML(string html) {
            if(!string.IsNullOrEmpty(html)) {
                IHTMLTxtRange range = mBrowser.Document.selection.createRange() as IHTMLTxtRange;
                if(range == null) {
                    range = (IHTMLTxtRange)mBrowser.Document.body.GetType().InvokeMember("createTextRange", BindingFlags.InvokeMethod, null, mBrowser.Document.body, null);
                }
                range.pasteHTML(html);
            }
        }

        private void mInsertTimeButton_Click(object sender, EventArgs e) {
            InsertHTML(DateTime.Now.ToShortTimeString());
        }

        private void mDeleteButton_Click(object sender, EventArgs e) {
            mBrowser.Document.execCommand("Delete", true, null);
        }

        /// <summary>
        /// Passing true shows the browser's own hyperlink dialog for the current selection.
        /// </summary>
        private void mInsertUrlButton_Click(object sender, EventArgs e) {
            mBrowser.Document.execCommand("CreateLink", true, null);
        }

        private void mItalicButton_Click(object sender, EventArgs e) {
            mBrowser.Document.execCommand("Italic", false, null);
        }

        /// <summary>
        /// Removing each handler before adding it keeps exactly one subscription per handler
        /// however often this runs, because removing a handler that is not attached does nothing.
        /// The speller receives a plain-text copy of the body, so markup is never checked.
        /// ShowDialog is written only when it differs from showform, and the method returns the
        /// negation of SpellCheck's result.
        /// </summary>
        public bool ShowSpellCheck(bool showform) {
            mSpell.DeletedWord -= new Spelling.DeletedWordEventHandler(this.Spell_DeletedWord);
            mSpell.DeletedWord += new Spelling.DeletedWordEventHandler(this.Spell_DeletedWord);
            mSpell.ReplacedWord -= new Spelling.ReplacedWordEventHandler(this.Spell_ReplacedWord);
            mSpell.ReplacedWord += new Spelling.ReplacedWordEventHandler(this.Spell_ReplacedWord);
            mSpell.Text = this.TextContent;
            mSpell.SuggestionForm.TopMost = true;
            if(mSpell.ShowDialog != showform) {
                mSpell.ShowDialog = showform;
            }
            return !mSpell.SpellCheck();
        }

        /// <summary>
        /// The chosen snippet's HTML replaces the whole content through HTMLContent instead of
        /// being inserted at the caret. An empty result leaves the content alone.
        /// </summary>
        private void SnippetMenuItem_Click(object sender, EventArgs e) {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            string html = SnippetsForm.GetSnippetHtml((string)item.Tag);
            if(!string.IsNullOrEmpty(html)) {
                this.HTMLContent = html;
            }
        }

        /// <summary>
        /// Rebuilt from SnippetsForm.GetSnippetNames on each opening. Each item's Tag keeps the
        /// snippet name, and its tooltip shows the snippet's raw HTML, which is fetched once here
        /// and again when the item is clicked.
        /// </summary>
        private void mInsertSnippetButton_DropDownOpening(object sender, EventArgs e) {
            mInsertSnippetButton.DropDownItems.Clear();
            string[] snippetNames = SnippetsForm.GetSnippetNames();
            for(int i = 0; i < snippetNames.Length; i++) {
                string name = snippetNames[i];
                ToolStripMenuItem item = new ToolStripMenuItem();
                item.Text = name;
                item.Tag = name;
                item.ToolTipText = SnippetsForm.GetSnippetHtml(name);
                item.Image = Properties.Resources.smallnote;
                item.Click += new EventHandler(this.SnippetMenuItem_Click);
                mInsertSnippetButton.DropDownItems.Add(item);
            }
            ToolStripMenuItem menu = new ToolStripMenuItem();
            menu.Text = "&organize";
            menu.ToolTipText = "Organize snippet";
            menu.Image = Properties.Resources.Organize;
            menu.Click += new EventHandler(this.subInsertSnippetOrganize_Click);
            mInsertSnippetButton.DropDownItems.Add(menu);
        }

        /// <summary>
        /// Strikethrough, subscript, superscript and underline toggle on the selection like Bold,
        /// with no dialog.
        /// </summary>
        private void mStrikeButton_Click(object sender, EventArgs e) {
            mBrowser.Document.execCommand("StrikeThrough", false, null);
        }

        private void mSubScriptButton_Click(object sender, EventArgs e) {
            mBrowser.Document.execCommand("Subscript", false, null);
        }

        private void mSuperScriptButton_Click(object sender, EventArgs e) {
            mBrowser.Document.execCommand("Superscript", false, null);
        }

        private void mUnderlineButton_Click(object sender, EventArgs e) {
            mBrowser.Document.execCommand("Underline", false, null);
        }

        private void Undo_Click(object sender, EventArgs e) {
            mBrowser.Document.execCommand("Undo", true, null);
        }

        /// <summary>
        /// Runs a check with the suggestion dialog shown, and the result of ShowSpellCheck is not
        /// used here.
        /// </summary>
        private void spellCheckToolStripMenuItem_Click(object sender, EventArgs e) {
            this.ShowSpellCheck(true);
        }

        private void Spell_ReplacedWord(object sender, ReplaceWordEventArgs e) {
            // The search runs over a new range covering the whole body, not over the selection, so
            // it starts at the top and only the first whole-word match changes. In "cat cat",
            // replacing cat with dog gives "dog cat".
            IHTMLTxtRange range = (IHTMLTxtRange)mBrowser.Document.body.GetType().InvokeMember("createTextRange", BindingFlags.InvokeMethod, null, mBrowser.Document.body, null);
            // findText searches the whole body (its default count) with flag 2,
            // which matches whole words only. If the word is not found, nothing changes.
            if(range.findText(e.Word, Flags: 2)) {
                range.select();
                // Assigning text puts the replacement in as plain text, so any markup inside the
                // matched span is dropped.
                range.text = e.ReplacementWord;
            }
            // The caret then moves to the end of the document, wherever it was before the check.
            this.FocusToEndDocument();
        }

        private void Spell_DeletedWord(object sender, SpellingEventArgs e) {
            IHTMLTxtRange range = (IHTMLTxtRange)mBrowser.Document.body.GetType().InvokeMember("createTextRange", BindingFlags.InvokeMethod, null, mBrowser.Document.body, null);
            // Uses the same whole-body, whole-word search as the replace handler, so only the
            // first occurrence of the word is removed.
            if(range.findText(e.Word, Flags: 2)) {
                // The match is emptied without being selected first, and the spaces around it
                // stay.
                range.text = "";
            }
            this.FocusToEndDocument();
        }

        private void removeFormatToolStripMenuItem_Click(object sender, EventArgs e) {
            // Reading innerText drops every tag, and writing it back stores that text as plain
            // text. The whole body loses its formatting, not just the selection, so "<b>Hi</b>
            // <i>you</i>" becomes "Hi you". The setter also moves the caret to the end and calls
            // OnContentChanged.
            this.TextContent = this.TextContent;
        }

        private void Redo_Click(object sender, EventArgs e) {
            mBrowser.Document.execCommand("Redo", true, null);
        }

        /// <summary>
        /// Tag holds the URL, and AddLinkToHTML looks up the visible text again.
        /// </summary>
        private void UrlMenuItem_Click(object sender, EventArgs e) {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            AddLinkToHTML((string)item.Tag);
        }

        /// <summary>
        /// Rebuilt from UrlsForm.GetUrls on each opening. An entry with stored text shows that text
        /// and puts the URL in its tooltip; without stored text, the URL itself is the label.
        /// </summary>
        private void insertLinkToolStripMenuItem_DropDownOpening(object sender, EventArgs e) {
            mInsertUrlButton2.DropDownItems.Clear();
            string[] urls = UrlsForm.GetUrls();
            for(int i = 0; i < urls.Length; i++) {
                string url = urls[i];
                ToolStripMenuItem item = new ToolStripMenuItem();
                string urlText = UrlsForm.GetUrlText(url);
                if(string.IsNullOrEmpty(urlText)) {
                    item.Text = url;
                } else {
                    item.Text = urlText;
                    item.ToolTipText = url;
                }
                item.Image = Properties.Resources.smalllink;
                item.Tag = url;
                item.Click += new EventHandler(this.UrlMenuItem_Click);
                mInsertUrlButton2.DropDownItems.Add(item);
            }
            ToolStripMenuItem menu = new ToolStripMenuItem();
            menu.Text = "&organize";
            menu.ToolTipText = "Organize URLs";
            menu.Image = Properties.Resources.Organize;
            menu.Click += new EventHandler(this.subInsertLinkOrganize_Click);
            mInsertUrlButton2.DropDownItems.Add(menu);
        }

        /// <summary>
        /// A null or empty result inserts nothing. Otherwise the returned string becomes the src of
        /// a new img pasted at the caret.
        /// </summary>
        private void subInsertImgOrganize_Click(object sender, EventArgs e) {
            string file = ImagesForm.ChooseImage(this);
            if(!string.IsNullOrEmpty(file)) {
                this.InsertHTML("<img src=\"" + file + "\">");
            }
        }

        /// <summary>
        /// As with a snippet clicked in the list, the chosen HTML replaces the entire content.
        /// </summary>
        private void subInsertSnippetOrganize_Click(object sender, EventArgs e) {
            string html = SnippetsForm.ChooseSnippet(this);
            if(!string.IsNullOrEmpty(html)) {
                this.HTMLContent = html;
            }
        }

        /// <summary>
        /// A non-empty URL goes through AddLinkToHTML, which looks up its display text before
        /// pasting the link.
        /// </summary>
        private void subInsertLinkOrganize_Click(object sender, EventArgs e) {
            string url = UrlsForm.ChooseUrl(this);
            if(!string.IsNullOrEmpty(url)) {
                this.AddLinkToHTML(url);
            }
        }
    }
}
