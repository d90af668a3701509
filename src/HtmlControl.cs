using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using mshtml;

namespace LiveSupport
{
    /// <summary>
    /// Shows an HTML document. The document is an mshtml.HTMLDocumentClass; its body is shown as text in a
    /// TextBox that fills the control and follows every change of the document. When the body is
    /// contentEditable the TextBox can be edited: what is typed goes back into the body, the keys fire the
    /// document's onkeydown/onkeyup handlers with window.event filled in, and the document's text ranges
    /// and selection follow the TextBox caret. The document's line breaks are "\r\n"; the TextBox shows them
    /// as Environment.NewLine, the line break it types itself.
    /// </summary>
    public class HtmlControl : UserControl
    {
        private readonly TextBox textBox;
        private readonly ContextMenu emptyContextMenu = new ContextMenu();
        private HTMLDocumentClass document;
        private bool applyControlStyle;
        private bool enableContextMenu = true;
        private bool refreshPending;
        // Set while the TextBox is written from the document or the document from the TextBox, so neither
        // change is carried back to where it came from.
        private bool updating;
        private bool scrollPending;
        private int mouseCharIndex = -1;

        public HtmlControl()
        {
            textBox = new TextBox();
            textBox.Multiline = true;
            textBox.AcceptsReturn = true;
            textBox.WordWrap = true;
            textBox.ScrollBars = ScrollBars.Vertical;
            textBox.BorderStyle = BorderStyle.None;
            textBox.HideSelection = false;
            textBox.ReadOnly = true;
            textBox.Dock = DockStyle.Fill;
            textBox.TextChanged += new EventHandler(TextBox_TextChanged);
            textBox.KeyDown += new KeyEventHandler(TextBox_KeyDown);
            textBox.KeyUp += new KeyEventHandler(TextBox_KeyUp);
            textBox.MouseDown += new MouseEventHandler(TextBox_MouseDown);
            textBox.MouseUp += new MouseEventHandler(TextBox_MouseUp);
            textBox.Resize += new EventHandler(TextBox_Resize);
            Controls.Add(textBox);
            ApplyColors();
        }

        /// <summary>
        /// The document shown; one is created when there is none yet.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public HTMLDocument Document
        {
            get
            {
                EnsureDocument();
                return document;
            }
        }

        /// <summary>
        /// The document's window (an IHTMLWindow2).
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object Window
        {
            get { return Document.parentWindow; }
        }

        /// <summary>
        /// When set, the text takes the control's BackColor and ForeColor; otherwise the window colours.
        /// </summary>
        [DefaultValue(false)]
        public bool ApplyControlStyle
        {
            get { return applyControlStyle; }
            set
            {
                applyControlStyle = value;
                ApplyColors();
            }
        }

        /// <summary>
        /// When cleared, the text's own context menu (copy, paste, ...) is not offered; the control's
        /// ContextMenuStrip, if any, is shown instead.
        /// </summary>
        [DefaultValue(true)]
        public bool EnableContextMenu
        {
            get { return enableContextMenu; }
            set
            {
                enableContextMenu = value;
                ApplyContextMenu();
            }
        }

        public void EnsureDocument()
        {
            if (document == null)
            {
                SetDocument(new HTMLDocumentClass());
            }
        }

        /// <summary>
        /// Replaces the document with a new, empty one.
        /// </summary>
        public void LoadAboutBlank()
        {
            SetDocument(new HTMLDocumentClass());
        }

        /// <summary>
        /// Replaces the document with the HTML file at path; a missing file gives an empty document. Loading
        /// is synchronous, so the document is complete on return whatever wait says.
        /// </summary>
        public void LoadDocument(string path, bool wait)
        {
            HTMLDocumentClass loaded = new HTMLDocumentClass();
            if (File.Exists(path))
            {
                IHTMLDocument2 doc = loaded;
                doc.open("text/html", null, null, null);
                doc.write(File.ReadAllText(path));
                doc.close();
            }
            SetDocument(loaded);
        }

        private void SetDocument(HTMLDocumentClass newDocument)
        {
            if (document != null)
            {
                document.Changed -= new EventHandler(Document_Changed);
                document.SelectionRequested -= new EventHandler(Document_SelectionRequested);
                document.SelectionChanged -= new EventHandler(Document_SelectionChanged);
                document.FocusRequested -= new EventHandler(Document_FocusRequested);
                document.ScrollRequested -= new EventHandler(Document_ScrollRequested);
            }
            document = newDocument;
            document.Changed += new EventHandler(Document_Changed);
            document.SelectionRequested += new EventHandler(Document_SelectionRequested);
            document.SelectionChanged += new EventHandler(Document_SelectionChanged);
            document.FocusRequested += new EventHandler(Document_FocusRequested);
            document.ScrollRequested += new EventHandler(Document_ScrollRequested);
            UpdateViewLines();
            RequestRefresh();
        }

        private void ApplyColors()
        {
            // A ReadOnly TextBox turns grey unless its BackColor is set, so both colours are always set.
            textBox.BackColor = applyControlStyle ? BackColor : SystemColors.Window;
            textBox.ForeColor = applyControlStyle ? ForeColor : SystemColors.WindowText;
        }

        private void ApplyContextMenu()
        {
            textBox.ContextMenuStrip = ContextMenuStrip;
            textBox.ContextMenu = ContextMenuStrip == null && !enableContextMenu ? emptyContextMenu : null;
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            ApplyColors();
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            base.OnForeColorChanged(e);
            ApplyColors();
        }

        protected override void OnContextMenuStripChanged(EventArgs e)
        {
            base.OnContextMenuStripChanged(e);
            ApplyContextMenu();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Added to a window already shown, Mono leaves the TextBox one line high until the next layout.
            PerformLayout();
            if (refreshPending)
            {
                RefreshText();
            }
        }

        private void RequestRefresh()
        {
            if (refreshPending)
            {
                return;
            }
            refreshPending = true;
            if (IsHandleCreated && !IsDisposed)
            {
                BeginInvoke(new MethodInvoker(RefreshText));
            }
        }

        /// <summary>
        /// Shows the body's text, keeping the caret where it was, then scrolls when the document asked to.
        /// </summary>
        private void RefreshText()
        {
            refreshPending = false;
            if (document == null || IsDisposed)
            {
                return;
            }
            IHTMLElement body = document.body;
            bool editable = string.Equals(((IHTMLElement3)body).contentEditable, "true", StringComparison.OrdinalIgnoreCase);
            if (textBox.ReadOnly == editable)
            {
                textBox.ReadOnly = !editable;
                ApplyColors();
            }
            string text = ToView(body.innerText);
            if (textBox.Text != text)
            {
                int start = Math.Min(textBox.SelectionStart, text.Length);
                int length = Math.Min(textBox.SelectionLength, text.Length - start);
                updating = true;
                try
                {
                    textBox.Text = text;
                    textBox.Select(start, length);
                }
                finally
                {
                    updating = false;
                }
            }
            if (scrollPending)
            {
                scrollPending = false;
                IHTMLElement2 scroller = (IHTMLElement2)body;
                if (scroller.scrollTop >= scroller.scrollHeight - scroller.clientHeight)
                {
                    textBox.Select(textBox.TextLength, 0);
                }
                else
                {
                    int lineStart = textBox.GetFirstCharIndexFromLine(scroller.scrollTop);
                    textBox.Select(lineStart < 0 ? textBox.TextLength : lineStart, 0);
                }
                textBox.ScrollToCaret();
            }
        }

        private static string ToView(string documentText)
        {
            return Environment.NewLine == "\r\n" ? documentText : documentText.Replace("\r\n", Environment.NewLine);
        }

        /// <summary>
        /// The TextBox offset of an offset into the document's text.
        /// </summary>
        private static int ToViewOffset(string documentText, int offset)
        {
            if (Environment.NewLine == "\r\n")
            {
                return offset;
            }
            int view = offset;
            for (int i = 0; i + 1 < offset && i + 1 < documentText.Length; i++)
            {
                if (documentText[i] == '\r' && documentText[i + 1] == '\n')
                {
                    view--;
                }
            }
            return view;
        }

        /// <summary>
        /// The offset into the document's text of a TextBox offset.
        /// </summary>
        private static int ToDocumentOffset(string documentText, int viewOffset)
        {
            if (Environment.NewLine == "\r\n")
            {
                return viewOffset;
            }
            int offset = 0;
            for (int view = 0; view < viewOffset && offset < documentText.Length; view++)
            {
                bool pair = documentText[offset] == '\r' && offset + 1 < documentText.Length && documentText[offset + 1] == '\n';
                offset += pair ? 2 : 1;
            }
            return offset;
        }

        private void UpdateViewLines()
        {
            if (document != null)
            {
                document.ViewLines = Math.Max(1, textBox.ClientSize.Height / Math.Max(1, textBox.Font.Height));
            }
        }

        private void Document_Changed(object sender, EventArgs e)
        {
            RequestRefresh();
        }

        private void Document_ScrollRequested(object sender, EventArgs e)
        {
            scrollPending = true;
            RequestRefresh();
        }

        private void Document_SelectionRequested(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                return;
            }
            // The text must match the document before the caret is read as an offset into it.
            RefreshText();
            string text = document.body.innerText;
            int start = ToDocumentOffset(text, textBox.SelectionStart);
            document.SelectionStart = start;
            document.SelectionLength = ToDocumentOffset(text, textBox.SelectionStart + textBox.SelectionLength) - start;
        }

        private void Document_SelectionChanged(object sender, EventArgs e)
        {
            if (updating || InvokeRequired)
            {
                return;
            }
            RefreshText();
            string text = document.body.innerText;
            int start = ToViewOffset(text, document.SelectionStart);
            textBox.Select(start, ToViewOffset(text, document.SelectionStart + document.SelectionLength) - start);
            textBox.ScrollToCaret();
        }

        private void Document_FocusRequested(object sender, EventArgs e)
        {
            textBox.Focus();
        }

        private void TextBox_Resize(object sender, EventArgs e)
        {
            UpdateViewLines();
        }

        /// <summary>
        /// Carries what was typed into the body: the changed part of the text replaces the same part of the
        /// body's text, so the markup around it stays.
        /// </summary>
        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            if (updating || document == null || textBox.ReadOnly)
            {
                return;
            }
            IHTMLElement body = document.body;
            string before = body.innerText;
            string after = textBox.Text.Replace("\r\n", "\n").Replace('\r', '\n').Replace("\n", "\r\n");
            if (before == after)
            {
                return;
            }
            int prefix = 0;
            int shortest = Math.Min(before.Length, after.Length);
            while (prefix < shortest && before[prefix] == after[prefix])
            {
                prefix++;
            }
            int suffix = 0;
            while (suffix < shortest - prefix && before[before.Length - 1 - suffix] == after[after.Length - 1 - suffix])
            {
                suffix++;
            }
            updating = true;
            try
            {
                IHTMLTxtRange range = ((HTMLElementClass)body).createTextRange();
                range.collapse(true);
                range.move("character", prefix);
                range.moveEnd("character", before.Length - prefix - suffix);
                range.text = after.Substring(prefix, after.Length - prefix - suffix);
            }
            finally
            {
                updating = false;
            }
        }

        /// <summary>
        /// Fires a key event at the body with window.event filled in; false when a handler cancelled it.
        /// </summary>
        private bool FireKeyEvent(string name, KeyEventArgs e)
        {
            if (document == null)
            {
                return true;
            }
            HTMLEventObjClass eventObject = new HTMLEventObjClass((int)e.KeyCode, e.Shift, e.Control);
            return ((HTMLElementClass)document.body).FireEvent(name, eventObject);
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (!FireKeyEvent("onkeydown", e))
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (!FireKeyEvent("onkeyup", e))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The element under the mouse becomes the document's activeElement, before any context menu opens.
        /// </summary>
        private void TextBox_MouseDown(object sender, MouseEventArgs e)
        {
            mouseCharIndex = -1;
            if (document == null || textBox.TextLength == 0)
            {
                return;
            }
            RefreshText();
            mouseCharIndex = ToDocumentOffset(document.body.innerText, textBox.GetCharIndexFromPosition(e.Location));
            ElementAt(mouseCharIndex).setActive();
        }

        /// <summary>
        /// A left click fires onclick at the element it went down on.
        /// </summary>
        private void TextBox_MouseUp(object sender, MouseEventArgs e)
        {
            if (document == null || mouseCharIndex < 0 || e.Button != MouseButtons.Left)
            {
                return;
            }
            ElementAt(mouseCharIndex).FireEvent("onclick");
        }

        private HTMLElementClass ElementAt(int charIndex)
        {
            IHTMLTxtRange range = ((HTMLElementClass)document.body).createTextRange();
            range.collapse(true);
            range.move("character", charIndex);
            return (HTMLElementClass)range.parentElement();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                emptyContextMenu.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
