// Stand-in for mshtml, the Microsoft.mshtml interop assembly (Internet Explorer's HTML DOM).
// IE is a renderer and is not rebuilt: this is a small managed document model under the interop names the
// program uses, with only the members it calls. Elements keep attributes, a style bag and children; a tiny
// tolerant tag parser fills innerHTML and document.write; innerText is the rendered text (tags dropped, <br> and
// blocks as line breaks, table cells separated by tabs). Text ranges work on the body's text. One element class
// implements every element interface and one document class every document interface, because the program
// casts the same object between them. The public members that are not interop names (events, SelectionStart,
// ViewLines, FireEvent, setActive) are the hooks the program's HtmlControl uses to show and edit the document.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace mshtml
{
    public interface IHTMLStyle
    {
        string cssText { get; set; }
        string margin { get; set; }
        string padding { get; set; }
        string border { get; set; }
        string overflow { get; set; }
        string cursor { get; set; }
        string display { get; set; }
        string whiteSpace { get; set; }
        string fontFamily { get; set; }
        string fontWeight { get; set; }
        string fontStyle { get; set; }
        string textDecoration { get; set; }
        object fontSize { get; set; }
        object color { get; set; }
        object backgroundColor { get; set; }
        object width { get; set; }
        object height { get; set; }
        object paddingRight { get; set; }
    }

    public interface IHTMLElementCollection
    {
        int length { get; }
        object item(object name = null, object index = null);
    }

    public interface IHTMLElement
    {
        string tagName { get; }
        string title { get; set; }
        string innerHTML { get; set; }
        string innerText { get; set; }
        string outerHTML { get; }
        IHTMLStyle style { get; }
        IHTMLElement parentElement { get; }
        object getAttribute(string strAttributeName, int lFlags = 0);
        void setAttribute(string strAttributeName, object AttributeValue, int lFlags = 1);
        void insertAdjacentHTML(string where, string html);
    }

    public interface IHTMLElement2
    {
        int scrollTop { get; set; }
        int scrollHeight { get; }
        int clientHeight { get; }
        IHTMLElement insertAdjacentElement(string where, IHTMLElement insertedElement);
        bool attachEvent(string @event, object pdisp);
    }

    public interface IHTMLElement3
    {
        string contentEditable { get; set; }
    }

    public interface IHTMLDOMNode
    {
        IHTMLDOMNode appendChild(IHTMLDOMNode newChild);
        IHTMLDOMNode removeNode(bool fDeep = false);
    }

    public interface DispHTMLBody : IHTMLElement, IHTMLElement2, IHTMLElement3, IHTMLDOMNode
    {
    }

    public interface HTMLBody : DispHTMLBody
    {
    }

    public interface DispHTMLTable : IHTMLElement, IHTMLElement2, IHTMLElement3, IHTMLDOMNode
    {
        object cellSpacing { get; set; }
        object cellPadding { get; set; }
        object insertRow(int index = -1);
    }

    public interface HTMLTable : DispHTMLTable
    {
    }

    public interface DispHTMLTableRow : IHTMLElement, IHTMLElement2, IHTMLElement3, IHTMLDOMNode
    {
        IHTMLElementCollection cells { get; }
        int rowIndex { get; }
        object insertCell(int index = -1);
    }

    public interface HTMLTableRow : DispHTMLTableRow
    {
    }

    public interface DispHTMLTableCell : IHTMLElement, IHTMLElement2, IHTMLElement3, IHTMLDOMNode
    {
        int colSpan { get; set; }
        object width { get; set; }
    }

    public interface HTMLTableCell : DispHTMLTableCell
    {
    }

    public interface DispHTMLImg : IHTMLElement, IHTMLElement2, IHTMLElement3, IHTMLDOMNode
    {
        string src { get; set; }
    }

    public interface HTMLImg : DispHTMLImg
    {
    }

    public interface IHTMLEventObj
    {
        int keyCode { get; set; }
        bool shiftKey { get; }
        bool ctrlKey { get; }
        object returnValue { get; set; }
    }

    public interface IHTMLWindow2
    {
        IHTMLEventObj @event { get; }
        IHTMLWindow2 open(string url = "", string name = "", string features = "", bool replace = false);
    }

    public interface HTMLWindow2 : IHTMLWindow2
    {
    }

    public interface IHTMLWindow6
    {
        string toStaticHTML(string bstrHTML);
    }

    public interface IHTMLTxtRange
    {
        string text { get; set; }
        IHTMLTxtRange duplicate();
        int move(string Unit, int Count = 1);
        int moveEnd(string Unit, int Count = 1);
        void collapse(bool Start = true);
        void select();
        void pasteHTML(string html);
        bool findText(string String, int Count = 1073741823, int Flags = 0);
        IHTMLElement parentElement();
    }

    public interface IHTMLSelectionObject
    {
        object createRange();
    }

    public interface DispHTMLDocument
    {
        IHTMLElement body { get; }
        IHTMLElement documentElement { get; }
        IHTMLElement activeElement { get; }
        IHTMLWindow2 parentWindow { get; }
        IHTMLSelectionObject selection { get; }
        IHTMLElement createElement(string eTag);
        IHTMLElement getElementById(string v);
        IHTMLElementCollection getElementsByTagName(string v);
        bool attachEvent(string @event, object pdisp);
        bool execCommand(string cmdID, bool showUI = false, object value = null);
        void focus();
    }

    public interface HTMLDocument : DispHTMLDocument
    {
    }

    public interface IHTMLDocument2
    {
        object open(string url = "text/html", object name = null, object features = null, object replace = null);
        void write(params object[] psarray);
        void close();
    }

    /// <summary>
    /// A node of the tree: an element or a run of text.
    /// </summary>
    public abstract class HTMLDOMNodeBase
    {
        internal HTMLElementClass parent;
        internal readonly HTMLDocumentClass document;

        internal HTMLDOMNodeBase(HTMLDocumentClass document)
        {
            this.document = document;
        }
    }

    internal sealed class HTMLDOMTextNodeClass : HTMLDOMNodeBase
    {
        internal string data;

        internal HTMLDOMTextNodeClass(HTMLDocumentClass document, string data) : base(document)
        {
            this.data = data;
        }
    }

    /// <summary>
    /// The inline style of one element: CSS properties in the order they were set.
    /// </summary>
    public class HTMLStyleClass : IHTMLStyle
    {
        private readonly HTMLElementClass owner;
        private readonly List<KeyValuePair<string, string>> properties = new List<KeyValuePair<string, string>>();

        internal HTMLStyleClass(HTMLElementClass owner)
        {
            this.owner = owner;
        }

        internal string Get(string name)
        {
            foreach (KeyValuePair<string, string> p in properties)
            {
                if (p.Key == name)
                {
                    return p.Value;
                }
            }
            return "";
        }

        internal void Set(string name, string value)
        {
            SetQuiet(name, value);
            owner.OnChanged();
        }

        private void SetQuiet(string name, string value)
        {
            value = value == null ? "" : value.Trim();
            for (int i = 0; i < properties.Count; i++)
            {
                if (properties[i].Key == name)
                {
                    if (value.Length == 0)
                    {
                        properties.RemoveAt(i);
                    }
                    else
                    {
                        properties[i] = new KeyValuePair<string, string>(name, value);
                    }
                    return;
                }
            }
            if (value.Length != 0)
            {
                properties.Add(new KeyValuePair<string, string>(name, value));
            }
        }

        private static string ToText(object value)
        {
            return value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public string cssText
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> p in properties)
                {
                    if (sb.Length != 0)
                    {
                        sb.Append("; ");
                    }
                    // Property names come back in lower case, as they were stored. IE in its older
                    // document modes gives them in upper case, such as "COLOR: red".
                    sb.Append(p.Key).Append(": ").Append(p.Value);
                }
                return sb.ToString();
            }
            set
            {
                properties.Clear();
                foreach (string declaration in (value ?? "").Split(';'))
                {
                    int colon = declaration.IndexOf(':');
                    if (colon > 0)
                    {
                        // Every declaration that has a name before its colon is kept, whatever
                        // that name is. IE drops properties it does not recognise, so they never
                        // appear in its cssText.
                        SetQuiet(declaration.Substring(0, colon).Trim().ToLowerInvariant(), declaration.Substring(colon + 1));
                    }
                }
                owner.OnChanged();
            }
        }

        public string margin { get { return Get("margin"); } set { Set("margin", value); } }
        public string padding { get { return Get("padding"); } set { Set("padding", value); } }
        public string border { get { return Get("border"); } set { Set("border", value); } }
        public string overflow { get { return Get("overflow"); } set { Set("overflow", value); } }
        public string cursor { get { return Get("cursor"); } set { Set("cursor", value); } }
        public string display { get { return Get("display"); } set { Set("display", value); } }
        public string whiteSpace { get { return Get("white-space"); } set { Set("white-space", value); } }
        public string fontFamily { get { return Get("font-family"); } set { Set("font-family", value); } }
        public string fontWeight { get { return Get("font-weight"); } set { Set("font-weight", value); } }
        public string fontStyle { get { return Get("font-style"); } set { Set("font-style", value); } }
        public string textDecoration { get { return Get("text-decoration"); } set { Set("text-decoration", value); } }
        public object fontSize { get { return Get("font-size"); } set { Set("font-size", ToText(value)); } }
        public object color { get { return Get("color"); } set { Set("color", ToText(value)); } }
        public object backgroundColor { get { return Get("background-color"); } set { Set("background-color", ToText(value)); } }
        public object width { get { return Get("width"); } set { Set("width", ToText(value)); } }
        public object height { get { return Get("height"); } set { Set("height", ToText(value)); } }
        public object paddingRight { get { return Get("padding-right"); } set { Set("padding-right", ToText(value)); } }
    }

    /// <summary>
    /// A list of elements, read by position (or by id/name when item is given a string).
    /// </summary>
    public class HTMLElementCollectionClass : IHTMLElementCollection
    {
        private readonly List<HTMLElementClass> items;

        internal HTMLElementCollectionClass(List<HTMLElementClass> items)
        {
            this.items = items;
        }

        public int length
        {
            get { return items.Count; }
        }

        public object item(object name = null, object index = null)
        {
            string key = name as string;
            if (key == null)
            {
                int i = name == null ? 0 : Convert.ToInt32(name, CultureInfo.InvariantCulture);
                return i >= 0 && i < items.Count ? items[i] : null;
            }
            // With a string name and no index this returns the first matching element. IE returns
            // a collection of all the matches when more than one element has that id or name.
            int wanted = index == null ? 0 : Convert.ToInt32(index, CultureInfo.InvariantCulture);
            foreach (HTMLElementClass e in items)
            {
                if (e.GetAttributeValue("id") == key || e.GetAttributeValue("name") == key)
                {
                    if (wanted-- == 0)
                    {
                        return e;
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Every element, whatever its tag: body, table, tr, td, img, div and the rest.
    /// </summary>
    public class HTMLElementClass : HTMLDOMNodeBase, HTMLBody, HTMLTable, HTMLTableRow, HTMLTableCell, HTMLImg
    {
        internal readonly string tag;
        internal readonly List<HTMLDOMNodeBase> children = new List<HTMLDOMNodeBase>();
        private readonly List<KeyValuePair<string, string>> attributes = new List<KeyValuePair<string, string>>();
        private readonly HTMLStyleClass styleObject;
        private readonly Dictionary<string, List<object>> handlers = new Dictionary<string, List<object>>();
        private int scrollTopValue;

        internal HTMLElementClass(HTMLDocumentClass document, string tag) : base(document)
        {
            this.tag = tag.ToLowerInvariant();
            this.styleObject = new HTMLStyleClass(this);
        }

        internal void OnChanged()
        {
            if (document != null)
            {
                document.OnChanged();
            }
        }

        internal string GetAttributeValue(string name)
        {
            foreach (KeyValuePair<string, string> a in attributes)
            {
                if (string.Equals(a.Key, name, StringComparison.OrdinalIgnoreCase))
                {
                    return a.Value;
                }
            }
            return null;
        }

        internal void SetAttributeValue(string name, string value)
        {
            if (string.Equals(name, "style", StringComparison.OrdinalIgnoreCase))
            {
                styleObject.cssText = value;
                return;
            }
            if (string.Equals(name, "className", StringComparison.OrdinalIgnoreCase))
            {
                name = "class";
            }
            for (int i = 0; i < attributes.Count; i++)
            {
                if (string.Equals(attributes[i].Key, name, StringComparison.OrdinalIgnoreCase))
                {
                    attributes[i] = new KeyValuePair<string, string>(attributes[i].Key, value);
                    OnChanged();
                    return;
                }
            }
            attributes.Add(new KeyValuePair<string, string>(name, value));
            OnChanged();
        }

        internal void RemoveAttribute(string name)
        {
            attributes.RemoveAll(a => string.Equals(a.Key, name, StringComparison.OrdinalIgnoreCase));
            OnChanged();
        }

        internal IEnumerable<KeyValuePair<string, string>> Attributes
        {
            get { return attributes; }
        }

        internal void InsertChildren(int index, IList<HTMLDOMNodeBase> nodes)
        {
            foreach (HTMLDOMNodeBase node in nodes)
            {
                if (node.parent != null)
                {
                    int old = node.parent.children.IndexOf(node);
                    if (node.parent == this && old < index)
                    {
                        index--;
                    }
                    node.parent.children.RemoveAt(old);
                }
                node.parent = this;
                children.Insert(index++, node);
            }
            OnChanged();
        }

        internal void RemoveChild(HTMLDOMNodeBase node)
        {
            children.Remove(node);
            node.parent = null;
            OnChanged();
        }

        internal void ReplaceChildren(IList<HTMLDOMNodeBase> nodes)
        {
            foreach (HTMLDOMNodeBase child in children)
            {
                child.parent = null;
            }
            children.Clear();
            InsertChildren(0, nodes);
        }

        internal IEnumerable<HTMLElementClass> Descendants()
        {
            foreach (HTMLDOMNodeBase child in children)
            {
                HTMLElementClass e = child as HTMLElementClass;
                if (e != null)
                {
                    yield return e;
                    foreach (HTMLElementClass d in e.Descendants())
                    {
                        yield return d;
                    }
                }
            }
        }

        private List<HTMLElementClass> ChildElements(params string[] tags)
        {
            List<HTMLElementClass> list = new List<HTMLElementClass>();
            foreach (HTMLDOMNodeBase child in children)
            {
                HTMLElementClass e = child as HTMLElementClass;
                if (e != null && Array.IndexOf(tags, e.tag) >= 0)
                {
                    list.Add(e);
                }
            }
            return list;
        }

        /// <summary>
        /// The rows of a table: its own tr children and those of its thead/tbody/tfoot.
        /// </summary>
        internal List<HTMLElementClass> Rows()
        {
            List<HTMLElementClass> rows = new List<HTMLElementClass>();
            foreach (HTMLDOMNodeBase child in children)
            {
                HTMLElementClass e = child as HTMLElementClass;
                if (e == null)
                {
                    continue;
                }
                if (e.tag == "tr")
                {
                    rows.Add(e);
                }
                else if (e.tag == "thead" || e.tag == "tbody" || e.tag == "tfoot")
                {
                    rows.AddRange(e.ChildElements("tr"));
                }
            }
            return rows;
        }

        private static HTMLDOMNodeBase InsertInto(List<HTMLElementClass> siblings, int index, HTMLElementClass container, HTMLElementClass node)
        {
            if (index < -1 || index > siblings.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            if (index == -1 || index == siblings.Count)
            {
                if (siblings.Count == 0)
                {
                    // A table with no rows gets the new tr as its own direct child here. IE
                    // creates a tbody to hold the first row that insertRow adds to an empty table.
                    container.InsertChildren(container.children.Count, new HTMLDOMNodeBase[] { node });
                }
                else
                {
                    HTMLElementClass last = siblings[siblings.Count - 1];
                    last.parent.InsertChildren(last.parent.children.IndexOf(last) + 1, new HTMLDOMNodeBase[] { node });
                }
            }
            else
            {
                HTMLElementClass before = siblings[index];
                before.parent.InsertChildren(before.parent.children.IndexOf(before), new HTMLDOMNodeBase[] { node });
            }
            return node;
        }

        private void InsertAdjacent(string where, IList<HTMLDOMNodeBase> nodes)
        {
            switch ((where ?? "").ToLowerInvariant())
            {
                case "beforebegin":
                    parent.InsertChildren(parent.children.IndexOf(this), nodes);
                    break;
                case "afterbegin":
                    InsertChildren(0, nodes);
                    break;
                case "beforeend":
                    InsertChildren(children.Count, nodes);
                    break;
                case "afterend":
                    parent.InsertChildren(parent.children.IndexOf(this) + 1, nodes);
                    break;
                default:
                    throw new ArgumentException("where");
            }
        }

        // IHTMLElement

        public string tagName
        {
            get { return tag.ToUpperInvariant(); }
        }

        public string title
        {
            get { return GetAttributeValue("title") ?? ""; }
            set { SetAttributeValue("title", value ?? ""); }
        }

        public string innerHTML
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (HTMLDOMNodeBase child in children)
                {
                    HtmlText.Serialize(child, sb);
                }
                return sb.ToString();
            }
            set
            {
                ReplaceChildren(HtmlText.Parse(document, value));
            }
        }

        public string innerText
        {
            get { return document.LayoutOf(this).Text; }
            set { ReplaceChildren(HtmlText.Parse(document, HtmlText.EncodeText(value))); }
        }

        public string outerHTML
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                HtmlText.Serialize(this, sb);
                return sb.ToString();
            }
        }

        public IHTMLStyle style
        {
            get { return styleObject; }
        }

        internal HTMLStyleClass Style
        {
            get { return styleObject; }
        }

        public IHTMLElement parentElement
        {
            get { return parent; }
        }

        public object getAttribute(string strAttributeName, int lFlags = 0)
        {
            if (string.Equals(strAttributeName, "style", StringComparison.OrdinalIgnoreCase))
            {
                return styleObject.cssText;
            }
            if (string.Equals(strAttributeName, "className", StringComparison.OrdinalIgnoreCase))
            {
                strAttributeName = "class";
            }
            // Names are matched without regard to case, whatever lFlags holds. In IE an lFlags of
            // 1 asks for a case-sensitive match, and setAttribute's default of 1 means the same
            // there.
            return GetAttributeValue(strAttributeName);
        }

        public void setAttribute(string strAttributeName, object AttributeValue, int lFlags = 1)
        {
            SetAttributeValue(strAttributeName, AttributeValue == null ? "" : Convert.ToString(AttributeValue, CultureInfo.InvariantCulture));
        }

        public void insertAdjacentHTML(string where, string html)
        {
            InsertAdjacent(where, HtmlText.Parse(document, html));
        }

        // IHTMLElement2 (scroll values are in lines of the element's text)

        public int scrollTop
        {
            get { return scrollTopValue; }
            set
            {
                // Scroll values here are counted in lines of the body's text, and clientHeight is
                // the host's ViewLines for the body and 0 for any other element. IE measures
                // scrollTop, scrollHeight and clientHeight in pixels and gives every rendered
                // element a real client height. For example, with 40 lines of text and ViewLines
                // 10, scrollTop is clamped to 0..30 here.
                scrollTopValue = Math.Max(0, Math.Min(value, scrollHeight - clientHeight));
                if (document != null && this == document.Body)
                {
                    document.OnScrollRequested();
                }
            }
        }

        public int scrollHeight
        {
            get
            {
                string text = innerText;
                int lines = text.Length == 0 ? 0 : 1;
                foreach (char c in text)
                {
                    if (c == '\n')
                    {
                        lines++;
                    }
                }
                return Math.Max(lines, clientHeight);
            }
        }

        public int clientHeight
        {
            get { return document != null && this == document.Body ? document.ViewLines : 0; }
        }

        public IHTMLElement insertAdjacentElement(string where, IHTMLElement insertedElement)
        {
            InsertAdjacent(where, new HTMLDOMNodeBase[] { (HTMLElementClass)insertedElement });
            return insertedElement;
        }

        public bool attachEvent(string @event, object pdisp)
        {
            return HTMLDocumentClass.AddHandler(handlers, @event, pdisp);
        }

        // IHTMLElement3

        public string contentEditable
        {
            get { return GetAttributeValue("contenteditable") ?? "inherit"; }
            set { SetAttributeValue("contenteditable", value ?? "inherit"); }
        }

        // IHTMLDOMNode

        public IHTMLDOMNode appendChild(IHTMLDOMNode newChild)
        {
            InsertChildren(children.Count, new HTMLDOMNodeBase[] { (HTMLDOMNodeBase)newChild });
            return newChild;
        }

        public IHTMLDOMNode removeNode(bool fDeep = false)
        {
            HTMLElementClass oldParent = parent;
            if (oldParent != null)
            {
                int index = oldParent.children.IndexOf(this);
                oldParent.RemoveChild(this);
                if (!fDeep)
                {
                    oldParent.InsertChildren(index, new List<HTMLDOMNodeBase>(children));
                }
            }
            return this;
        }

        // Tables

        public object cellSpacing
        {
            get { return GetAttributeValue("cellspacing") ?? ""; }
            set { setAttribute("cellspacing", value); }
        }

        public object cellPadding
        {
            get { return GetAttributeValue("cellpadding") ?? ""; }
            set { setAttribute("cellpadding", value); }
        }

        public object insertRow(int index = -1)
        {
            return InsertInto(Rows(), index, this, new HTMLElementClass(document, "tr"));
        }

        public IHTMLElementCollection cells
        {
            get { return new HTMLElementCollectionClass(ChildElements("td", "th")); }
        }

        public int rowIndex
        {
            get
            {
                HTMLElementClass table = parent;
                while (table != null && table.tag != "table")
                {
                    table = table.parent;
                }
                return table == null ? -1 : table.Rows().IndexOf(this);
            }
        }

        public object insertCell(int index = -1)
        {
            return InsertInto(ChildElements("td", "th"), index, this, new HTMLElementClass(document, "td"));
        }

        public int colSpan
        {
            get
            {
                int span;
                return int.TryParse(GetAttributeValue("colspan"), out span) ? span : 1;
            }
            set { setAttribute("colspan", value); }
        }

        public object width
        {
            get { return GetAttributeValue("width") ?? ""; }
            set { setAttribute("width", value); }
        }

        // Images

        public string src
        {
            get { return GetAttributeValue("src") ?? ""; }
            set { SetAttributeValue("src", value ?? ""); }
        }

        // Members the program reaches by reflection, and the host's hooks

        /// <summary>
        /// A text range over this element's text (IHTMLBodyElement.createTextRange; called by reflection).
        /// </summary>
        public IHTMLTxtRange createTextRange()
        {
            HtmlLayout layout = document.LayoutOf(document.Body);
            if (this == document.Body)
            {
                return new HTMLTxtRangeClass(document, 0, layout.Text.Length);
            }
            foreach (HtmlLayout.Span span in layout.Spans)
            {
                if (span.Element == this)
                {
                    return new HTMLTxtRangeClass(document, span.Start, span.End);
                }
            }
            return new HTMLTxtRangeClass(document, 0, 0);
        }

        /// <summary>
        /// Makes this element the document's activeElement.
        /// </summary>
        public void setActive()
        {
            document.SetActive(this);
        }

        /// <summary>
        /// Fires an event ("onclick", "onkeydown", ...) at this element: the handlers given to attachEvent run
        /// here, then on each parent element, then on the document, with window.event set to the event object.
        /// Returns false when a handler set event.returnValue to false.
        /// </summary>
        public bool FireEvent(string name, IHTMLEventObj eventObject = null)
        {
            if (eventObject == null)
            {
                eventObject = new HTMLEventObjClass();
            }
            HTMLWindow2Class window = document.Window;
            IHTMLEventObj previous = window.CurrentEvent;
            window.CurrentEvent = eventObject;
            try
            {
                for (HTMLElementClass e = this; e != null; e = e.parent)
                {
                    HTMLDocumentClass.InvokeHandlers(e.handlers, name);
                }
                HTMLDocumentClass.InvokeHandlers(document.Handlers, name);
            }
            finally
            {
                window.CurrentEvent = previous;
            }
            return !(eventObject.returnValue is bool && !(bool)eventObject.returnValue);
        }
    }

    /// <summary>
    /// window.event: the event being handled.
    /// </summary>
    public class HTMLEventObjClass : IHTMLEventObj
    {
        private readonly bool shift;
        private readonly bool ctrl;

        public HTMLEventObjClass()
        {
        }

        public HTMLEventObjClass(int keyCode, bool shiftKey, bool ctrlKey)
        {
            this.keyCode = keyCode;
            this.shift = shiftKey;
            this.ctrl = ctrlKey;
        }

        public int keyCode { get; set; }

        public bool shiftKey
        {
            get { return shift; }
        }

        public bool ctrlKey
        {
            get { return ctrl; }
        }

        public object returnValue { get; set; }
    }

    /// <summary>
    /// The document's window: window.event, window.open and toStaticHTML.
    /// </summary>
    public class HTMLWindow2Class : HTMLWindow2, IHTMLWindow6
    {
        internal IHTMLEventObj CurrentEvent;

        internal HTMLWindow2Class()
        {
        }

        public IHTMLEventObj @event
        {
            get { return CurrentEvent; }
        }

        /// <summary>
        /// Opens the address in the system's browser; there is no new window object to return.
        /// </summary>
        public IHTMLWindow2 open(string url = "", string name = "", string features = "", bool replace = false)
        {
            if (!string.IsNullOrEmpty(url))
            {
                try
                {
                    Process.Start(url);
                }
                catch (Win32Exception)
                {
                    // No program is registered to open the address: like a blocked pop-up, nothing opens.
                }
            }
            // Unlike IE, which opens a new browser window and returns its window object, this
            // always returns null, whether or not anything was opened.
            return null;
        }

        /// <summary>
        /// The HTML without scripts, embedded objects, event-handler attributes and javascript: addresses.
        /// </summary>
        public string toStaticHTML(string bstrHTML)
        {
            HTMLElementClass root = new HTMLElementClass(null, "#fragment");
            root.InsertChildren(0, HtmlText.Parse(null, bstrHTML));
            Sanitize(root);
            return root.innerHTML;
        }

        private static void Sanitize(HTMLElementClass element)
        {
            foreach (HTMLDOMNodeBase child in new List<HTMLDOMNodeBase>(element.children))
            {
                HTMLElementClass e = child as HTMLElementClass;
                if (e == null)
                {
                    continue;
                }
                if (e.tag == "script" || e.tag == "iframe" || e.tag == "object" || e.tag == "embed" || e.tag == "frame" || e.tag == "frameset")
                {
                    element.RemoveChild(e);
                    continue;
                }
                List<string> drop = new List<string>();
                foreach (KeyValuePair<string, string> a in e.Attributes)
                {
                    if (a.Key.StartsWith("on", StringComparison.OrdinalIgnoreCase)
                        || (a.Value ?? "").Trim().StartsWith("javascript:", StringComparison.OrdinalIgnoreCase))
                    {
                        drop.Add(a.Key);
                    }
                }
                foreach (string name in drop)
                {
                    e.RemoveAttribute(name);
                }
                Sanitize(e);
            }
        }
    }

    /// <summary>
    /// document.selection: createRange gives a text range over the current selection (or the caret).
    /// </summary>
    public class HTMLSelectionObjectClass : IHTMLSelectionObject
    {
        private readonly HTMLDocumentClass document;

        internal HTMLSelectionObjectClass(HTMLDocumentClass document)
        {
            this.document = document;
        }

        public object createRange()
        {
            document.RequestSelection();
            int length = document.LayoutOf(document.Body).Text.Length;
            int start = Math.Max(0, Math.Min(document.SelectionStart, length));
            int end = Math.Max(start, Math.Min(start + document.SelectionLength, length));
            return new HTMLTxtRangeClass(document, start, end);
        }
    }

    /// <summary>
    /// A span [start, end) of the body's text.
    /// </summary>
    public class HTMLTxtRangeClass : IHTMLTxtRange
    {
        private readonly HTMLDocumentClass document;
        private int start;
        private int end;

        internal HTMLTxtRangeClass(HTMLDocumentClass document, int start, int end)
        {
            this.document = document;
            this.start = start;
            this.end = end;
        }

        private string BodyText
        {
            get { return document.LayoutOf(document.Body).Text; }
        }

        private void Clamp()
        {
            int length = BodyText.Length;
            start = Math.Max(0, Math.Min(start, length));
            end = Math.Max(start, Math.Min(end, length));
        }

        public string text
        {
            get
            {
                Clamp();
                return BodyText.Substring(start, end - start);
            }
            set
            {
                pasteHTML(HtmlText.EncodeText(value));
            }
        }

        public IHTMLTxtRange duplicate()
        {
            return new HTMLTxtRangeClass(document, start, end);
        }

        /// <summary>
        /// Collapses the range to its start and moves it by Count characters ("character" is the only unit).
        /// Returns how far it moved.
        /// </summary>
        public int move(string Unit, int Count = 1)
        {
            Clamp();
            if (!string.Equals(Unit, "character", StringComparison.OrdinalIgnoreCase))
            {
                // IE also accepts the units "word", "sentence" and "textedit". Here any unit other
                // than "character" leaves the range unchanged and returns 0.
                return 0;
            }
            int to = Math.Max(0, Math.Min(start + Count, BodyText.Length));
            int moved = to - start;
            start = end = to;
            return moved;
        }

        public int moveEnd(string Unit, int Count = 1)
        {
            Clamp();
            if (!string.Equals(Unit, "character", StringComparison.OrdinalIgnoreCase))
            {
                // As in move, any unit other than "character" leaves the end where it is and
                // returns 0, where IE would move it by words, sentences or to the end of the text.
                return 0;
            }
            int to = Math.Max(0, Math.Min(end + Count, BodyText.Length));
            int moved = to - end;
            end = to;
            if (end < start)
            {
                start = end;
            }
            return moved;
        }

        public void collapse(bool Start = true)
        {
            if (Start)
            {
                end = start;
            }
            else
            {
                start = end;
            }
        }

        public void select()
        {
            Clamp();
            document.SetSelection(start, end - start);
        }

        public void pasteHTML(string html)
        {
            Clamp();
            start = end = document.ReplaceRange(start, end, html);
        }

        /// <summary>
        /// Finds String inside the range (or, for a collapsed range, from it to the end of the text; backwards
        /// to the start when Count is negative) and moves the range onto it. Flags: 2 whole word, 4 match case.
        /// </summary>
        public bool findText(string String, int Count = 1073741823, int Flags = 0)
        {
            Clamp();
            if (string.IsNullOrEmpty(String))
            {
                return false;
            }
            string body = BodyText;
            int from = start;
            int to = end;
            // Only the sign of Count is used here. For a collapsed range the search runs to the
            // end or the start of the whole text. IE reads the size of Count as the number of
            // characters to search from the range, so a small Count limits the search there.
            if (start == end)
            {
                if (Count < 0)
                {
                    from = 0;
                }
                else
                {
                    to = body.Length;
                }
            }
            StringComparison comparison = (Flags & 4) != 0 ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            bool wholeWord = (Flags & 2) != 0;
            int last = to - String.Length;
            for (int i = Count < 0 ? last : from; Count < 0 ? i >= from : i <= last; i += Count < 0 ? -1 : 1)
            {
                if (string.Compare(body, i, String, 0, String.Length, comparison) != 0)
                {
                    continue;
                }
                if (wholeWord && ((i > 0 && char.IsLetterOrDigit(body[i - 1]))
                    || (i + String.Length < body.Length && char.IsLetterOrDigit(body[i + String.Length]))))
                {
                    continue;
                }
                start = i;
                end = i + String.Length;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The innermost element holding the start of the range.
        /// </summary>
        public IHTMLElement parentElement()
        {
            Clamp();
            return document.LayoutOf(document.Body).ElementAt(start);
        }
    }

    /// <summary>
    /// The document: html, head and body, its window, selection and events.
    /// </summary>
    public class HTMLDocumentClass : HTMLDocument, IHTMLDocument2
    {
        private const int UndoLimit = 100;

        private readonly HTMLWindow2Class window = new HTMLWindow2Class();
        private readonly Dictionary<string, List<object>> handlers = new Dictionary<string, List<object>>();
        private readonly List<string[]> undo = new List<string[]>();
        private readonly List<string[]> redo = new List<string[]>();
        private HTMLElementClass root;
        private HTMLElementClass active;
        private StringBuilder writeBuffer;
        private int version;
        private HtmlLayout bodyLayout;
        private int bodyLayoutVersion = -1;

        /// <summary>Raised after every change of the tree, its attributes or styles.</summary>
        public event EventHandler Changed;

        /// <summary>Raised before the selection is read, so a host can store its caret in SelectionStart/SelectionLength.</summary>
        public event EventHandler SelectionRequested;

        /// <summary>Raised when the document moves the selection (select(), pasteHTML, execCommand, undo).</summary>
        public event EventHandler SelectionChanged;

        /// <summary>Raised by focus().</summary>
        public event EventHandler FocusRequested;

        /// <summary>Raised when body.scrollTop is set.</summary>
        public event EventHandler ScrollRequested;

        public HTMLDocumentClass()
        {
            LoadHtml("");
        }

        /// <summary>Start of the selection, in characters of the body's text.</summary>
        public int SelectionStart { get; set; }

        /// <summary>Length of the selection, in characters of the body's text.</summary>
        public int SelectionLength { get; set; }

        /// <summary>How many lines of text the host shows at once (body.clientHeight).</summary>
        public int ViewLines { get; set; }

        internal HTMLElementClass Body
        {
            get
            {
                foreach (HTMLDOMNodeBase child in root.children)
                {
                    HTMLElementClass e = child as HTMLElementClass;
                    if (e != null && e.tag == "body")
                    {
                        return e;
                    }
                }
                return null;
            }
        }

        internal HTMLWindow2Class Window
        {
            get { return window; }
        }

        internal Dictionary<string, List<object>> Handlers
        {
            get { return handlers; }
        }

        internal void OnChanged()
        {
            version++;
            EventHandler handler = Changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        internal void OnScrollRequested()
        {
            EventHandler handler = ScrollRequested;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        internal void RequestSelection()
        {
            EventHandler handler = SelectionRequested;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        internal void SetSelection(int start, int length)
        {
            SelectionStart = start;
            SelectionLength = length;
            EventHandler handler = SelectionChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        internal void SetActive(HTMLElementClass element)
        {
            active = element;
        }

        internal HtmlLayout LayoutOf(HTMLElementClass element)
        {
            if (element != Body)
            {
                return new HtmlLayout(element);
            }
            if (bodyLayout == null || bodyLayoutVersion != version || bodyLayout.Root != element)
            {
                bodyLayout = new HtmlLayout(element);
                bodyLayoutVersion = version;
            }
            return bodyLayout;
        }

        internal static bool AddHandler(Dictionary<string, List<object>> table, string name, object handler)
        {
            if (string.IsNullOrEmpty(name) || handler == null)
            {
                return false;
            }
            List<object> list;
            if (!table.TryGetValue(name.ToLowerInvariant(), out list))
            {
                list = new List<object>();
                table[name.ToLowerInvariant()] = list;
            }
            list.Add(handler);
            return true;
        }

        /// <summary>
        /// Calls the handlers attached for an event through their default (DISPID 0) member, as IE does.
        /// </summary>
        internal static void InvokeHandlers(Dictionary<string, List<object>> table, string name)
        {
            List<object> list;
            if (!table.TryGetValue((name ?? "").ToLowerInvariant(), out list))
            {
                return;
            }
            foreach (object handler in list.ToArray())
            {
                IReflect target = handler as IReflect;
                if (target != null)
                {
                    // Only handlers that implement IReflect are called in this stub, and a handler
                    // that does not is skipped without an error. IE calls any IDispatch handed to
                    // attachEvent through its DISPID 0 member.
                    target.InvokeMember("[DISPID=0]", BindingFlags.InvokeMethod, null, handler, new object[0], null, null, null);
                }
            }
        }

        /// <summary>
        /// Replaces the whole document with the given HTML, sorting it into html, head and body.
        /// </summary>
        private void LoadHtml(string html)
        {
            HTMLElementClass fragment = new HTMLElementClass(this, "#fragment");
            fragment.InsertChildren(0, HtmlText.Parse(this, html));
            HTMLElementClass htmlElement = null;
            foreach (HTMLDOMNodeBase child in fragment.children)
            {
                HTMLElementClass e = child as HTMLElementClass;
                if (e != null && e.tag == "html")
                {
                    htmlElement = e;
                    break;
                }
            }
            if (htmlElement == null)
            {
                htmlElement = new HTMLElementClass(this, "html");
            }
            List<HTMLDOMNodeBase> loose = new List<HTMLDOMNodeBase>();
            foreach (HTMLDOMNodeBase child in new List<HTMLDOMNodeBase>(fragment.children))
            {
                if (child != htmlElement)
                {
                    loose.Add(child);
                }
            }
            HTMLElementClass head = null;
            HTMLElementClass body = null;
            foreach (HTMLDOMNodeBase child in new List<HTMLDOMNodeBase>(htmlElement.children))
            {
                HTMLElementClass e = child as HTMLElementClass;
                if (e != null && e.tag == "head" && head == null)
                {
                    head = e;
                }
                else if (e != null && e.tag == "body" && body == null)
                {
                    body = e;
                }
                else
                {
                    loose.Add(child);
                }
            }
            head = head ?? new HTMLElementClass(this, "head");
            body = body ?? new HTMLElementClass(this, "body");
            int bodyContent = 0;
            foreach (HTMLDOMNodeBase node in loose)
            {
                HTMLElementClass e = node as HTMLElementClass;
                bool headOnly = e != null
                    && (e.tag == "base" || e.tag == "link" || e.tag == "meta" || e.tag == "title" || e.tag == "style");
                if (headOnly)
                {
                    head.InsertChildren(head.children.Count, new HTMLDOMNodeBase[] { node });
                }
                else if (e != null || ((HTMLDOMTextNodeClass)node).data.Trim().Length != 0)
                {
                    body.InsertChildren(bodyContent++, new HTMLDOMNodeBase[] { node });
                }
            }
            htmlElement.ReplaceChildren(new HTMLDOMNodeBase[] { head, body });
            root = htmlElement;
            active = body;
            undo.Clear();
            redo.Clear();
            OnChanged();
        }

        // DispHTMLDocument

        public IHTMLElement body
        {
            get { return Body; }
        }

        public IHTMLElement documentElement
        {
            get { return root; }
        }

        public IHTMLElement activeElement
        {
            get
            {
                // An element taken out of the tree is no longer active; the body is, as in IE.
                HTMLElementClass e = active;
                while (e != null && e != root)
                {
                    e = e.parent;
                }
                return e == root ? active : Body;
            }
        }

        public IHTMLWindow2 parentWindow
        {
            get { return window; }
        }

        public IHTMLSelectionObject selection
        {
            get { return new HTMLSelectionObjectClass(this); }
        }

        public IHTMLElement createElement(string eTag)
        {
            return new HTMLElementClass(this, eTag);
        }

        public IHTMLElement getElementById(string v)
        {
            // Ids are compared exactly, and only id attributes count. IE in its older document
            // modes compares ids without regard to case and also returns an element whose name
            // attribute matches.
            if (root.GetAttributeValue("id") == v)
            {
                return root;
            }
            foreach (HTMLElementClass e in root.Descendants())
            {
                if (e.GetAttributeValue("id") == v)
                {
                    return e;
                }
            }
            return null;
        }

        public IHTMLElementCollection getElementsByTagName(string v)
        {
            List<HTMLElementClass> found = new List<HTMLElementClass>();
            string wanted = (v ?? "").ToLowerInvariant();
            if (wanted == "*" || root.tag == wanted)
            {
                found.Add(root);
            }
            foreach (HTMLElementClass e in root.Descendants())
            {
                if (wanted == "*" || e.tag == wanted)
                {
                    found.Add(e);
                }
            }
            return new HTMLElementCollectionClass(found);
        }

        public bool attachEvent(string @event, object pdisp)
        {
            return AddHandler(handlers, @event, pdisp);
        }

        /// <summary>
        /// Editing commands on the selection: Bold, Italic, Underline, StrikeThrough, Subscript, Superscript and
        /// CreateLink (with the address as value, or asked for in a dialog with showUI) wrap the selected text,
        /// and CreateLink without a selection inserts the address as a link; Cut, Copy, Paste (plain text through
        /// the clipboard), Delete, Undo and Redo. Returns false for a command it does not carry out.
        /// </summary>
        public bool execCommand(string cmdID, bool showUI = false, object value = null)
        {
            RequestSelection();
            string text = LayoutOf(Body).Text;
            int start = Math.Max(0, Math.Min(SelectionStart, text.Length));
            int end = Math.Max(start, Math.Min(start + SelectionLength, text.Length));
            switch ((cmdID ?? "").ToLowerInvariant())
            {
                case "bold":
                    // Each formatting command always wraps the selected text in a new tag here. IE
                    // toggles these commands, so Bold on text that is already bold removes the
                    // bold. Here it nests another b element instead.
                    return Wrap(start, end, "<b>", "</b>");
                case "italic":
                    return Wrap(start, end, "<i>", "</i>");
                case "underline":
                    return Wrap(start, end, "<u>", "</u>");
                case "strikethrough":
                    return Wrap(start, end, "<strike>", "</strike>");
                case "subscript":
                    return Wrap(start, end, "<sub>", "</sub>");
                case "superscript":
                    return Wrap(start, end, "<sup>", "</sup>");
                case "createlink":
                    string url = value as string;
                    if (url == null && showUI)
                    {
                        url = HyperlinkDialog.Ask();
                    }
                    if (string.IsNullOrEmpty(url))
                    {
                        return false;
                    }
                    if (end == start)
                    {
                        int linkEnd = ReplaceRange(start, end, "<a href=\"" + HtmlText.Encode(url, true) + "\">" + HtmlText.EncodeText(url) + "</a>");
                        SetSelection(linkEnd, 0);
                        return true;
                    }
                    return Wrap(start, end, "<a href=\"" + HtmlText.Encode(url, true) + "\">", "</a>");
                case "copy":
                    if (end > start)
                    {
                        // Only the plain text of the selection goes to the clipboard. IE also
                        // places the selection's HTML there, so a paste keeps its formatting.
                        // Paste below likewise reads only text.
                        Clipboard.SetText(text.Substring(start, end - start));
                    }
                    return true;
                case "cut":
                    if (end > start)
                    {
                        Clipboard.SetText(text.Substring(start, end - start));
                        ReplaceRange(start, end, "");
                    }
                    return true;
                case "paste":
                    if (Clipboard.ContainsText())
                    {
                        ReplaceRange(start, end, HtmlText.EncodeText(Clipboard.GetText()));
                    }
                    return true;
                case "delete":
                    if (end == start && start < text.Length)
                    {
                        end = start + (text[start] == '\r' && start + 1 < text.Length && text[start + 1] == '\n' ? 2 : 1);
                    }
                    if (end > start)
                    {
                        ReplaceRange(start, end, "");
                    }
                    return true;
                case "undo":
                    return Restore(undo, redo);
                case "redo":
                    return Restore(redo, undo);
                default:
                    // Commands that IE carries out but this stub does not, such as FontName,
                    // ForeColor, JustifyLeft or InsertImage, end up here. They change nothing and
                    // return false.
                    return false;
            }
        }

        private bool Wrap(int start, int end, string open, string close)
        {
            if (end == start)
            {
                // With nothing selected this returns true and changes nothing. IE instead applies
                // the format at the caret, so text typed next takes it.
                return true;
            }
            string selected = LayoutOf(Body).Text.Substring(start, end - start);
            int newEnd = ReplaceRange(start, end, open + HtmlText.EncodeText(selected) + close);
            SetSelection(start, newEnd - start);
            return true;
        }

        private bool Restore(List<string[]> from, List<string[]> to)
        {
            if (from.Count == 0)
            {
                return false;
            }
            to.Add(Snapshot());
            string[] state = from[from.Count - 1];
            from.RemoveAt(from.Count - 1);
            Body.ReplaceChildren(HtmlText.Parse(this, state[0]));
            SetSelection(int.Parse(state[1], CultureInfo.InvariantCulture), int.Parse(state[2], CultureInfo.InvariantCulture));
            return true;
        }

        private string[] Snapshot()
        {
            return new string[] {
                Body.innerHTML,
                SelectionStart.ToString(CultureInfo.InvariantCulture),
                SelectionLength.ToString(CultureInfo.InvariantCulture)
            };
        }

        public void focus()
        {
            EventHandler handler = FocusRequested;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        // IHTMLDocument2

        public object open(string url = "text/html", object name = null, object features = null, object replace = null)
        {
            writeBuffer = new StringBuilder();
            return this;
        }

        public void write(params object[] psarray)
        {
            if (writeBuffer == null)
            {
                writeBuffer = new StringBuilder();
            }
            if (psarray != null)
            {
                foreach (object part in psarray)
                {
                    writeBuffer.Append(Convert.ToString(part, CultureInfo.InvariantCulture));
                }
            }
        }

        public void close()
        {
            if (writeBuffer != null)
            {
                string html = writeBuffer.ToString();
                writeBuffer = null;
                LoadHtml(html);
            }
        }

        /// <summary>
        /// Replaces the text [start, end) of the body with the given HTML (undoable) and returns where the
        /// inserted content ends. A selection inside the replaced span moves to that end.
        /// </summary>
        internal int ReplaceRange(int start, int end, string html)
        {
            HTMLElementClass body = Body;
            string[] before = Snapshot();
            HtmlLayout layout = LayoutOf(body);
            int originalLength = layout.Text.Length;
            // Replacement text goes where the removed text began, so it keeps that text's formatting.
            HtmlLayout.Anchor? replaced = null;
            List<HTMLDOMTextNodeClass> emptied = new List<HTMLDOMTextNodeClass>();
            if (end > start)
            {
                foreach (HtmlLayout.Segment segment in layout.Segments)
                {
                    if (segment.TextNode != null && segment.Start <= start && start < segment.Start + segment.Length)
                    {
                        replaced = new HtmlLayout.Anchor(segment.TextNode, start - segment.Start);
                        break;
                    }
                }
                emptied = DeleteText(layout, start, end);
            }
            int lengthAfterDelete = LayoutOf(body).Text.Length;
            if (!string.IsNullOrEmpty(html))
            {
                HtmlLayout.Anchor at = replaced ?? LayoutOf(body).AnchorAt(start);
                List<HTMLDOMNodeBase> nodes = HtmlText.Parse(this, html);
                HTMLDOMTextNodeClass textNode = at.Node as HTMLDOMTextNodeClass;
                if (textNode != null)
                {
                    HTMLElementClass parent = textNode.parent;
                    int index = parent.children.IndexOf(textNode) + 1;
                    string tail = textNode.data.Substring(at.Offset);
                    textNode.data = textNode.data.Substring(0, at.Offset);
                    if (tail.Length != 0)
                    {
                        parent.InsertChildren(index, new HTMLDOMNodeBase[] { new HTMLDOMTextNodeClass(this, tail) });
                    }
                    parent.InsertChildren(index, nodes);
                }
                else
                {
                    ((HTMLElementClass)at.Node).InsertChildren(at.Offset, nodes);
                }
            }
            foreach (HTMLDOMTextNodeClass node in emptied)
            {
                if (node.data.Length == 0 && node.parent != null)
                {
                    node.parent.RemoveChild(node);
                }
            }
            int lengthAfterInsert = LayoutOf(body).Text.Length;
            int newEnd = start + (lengthAfterInsert - lengthAfterDelete);
            undo.Add(before);
            if (undo.Count > UndoLimit)
            {
                undo.RemoveAt(0);
            }
            redo.Clear();
            if (SelectionStart >= start && SelectionStart + SelectionLength <= end)
            {
                SetSelection(newEnd, 0);
            }
            else if (SelectionStart >= end)
            {
                SetSelection(SelectionStart + lengthAfterInsert - originalLength, SelectionLength);
            }
            return newEnd;
        }

        /// <summary>
        /// Removes the text [start, end) and the br elements inside it; returns the text nodes left empty.
        /// </summary>
        private static List<HTMLDOMTextNodeClass> DeleteText(HtmlLayout layout, int start, int end)
        {
            List<HTMLDOMTextNodeClass> emptied = new List<HTMLDOMTextNodeClass>();
            List<KeyValuePair<HTMLDOMTextNodeClass, int[]>> cuts = new List<KeyValuePair<HTMLDOMTextNodeClass, int[]>>();
            List<HTMLElementClass> breaks = new List<HTMLElementClass>();
            foreach (HtmlLayout.Segment segment in layout.Segments)
            {
                int from = Math.Max(start, segment.Start);
                int to = Math.Min(end, segment.Start + segment.Length);
                if (to <= from)
                {
                    continue;
                }
                if (segment.TextNode != null)
                {
                    cuts.Add(new KeyValuePair<HTMLDOMTextNodeClass, int[]>(segment.TextNode, new int[] { from - segment.Start, to - from }));
                }
                else if (segment.Element != null && from == segment.Start && to == segment.Start + segment.Length)
                {
                    breaks.Add(segment.Element);
                }
            }
            foreach (KeyValuePair<HTMLDOMTextNodeClass, int[]> cut in cuts)
            {
                HTMLDOMTextNodeClass node = cut.Key;
                node.data = node.data.Remove(cut.Value[0], cut.Value[1]);
                if (node.data.Length == 0)
                {
                    emptied.Add(node);
                }
                node.parent.OnChanged();
            }
            foreach (HTMLElementClass br in breaks)
            {
                br.removeNode(true);
            }
            return emptied;
        }
    }

    /// <summary>
    /// The rendered text of an element, with where each piece of it comes from in the tree.
    /// </summary>
    internal sealed class HtmlLayout
    {
        internal struct Anchor
        {
            /// <summary>A text node (Offset is a character in it) or an element (Offset is a child index).</summary>
            internal HTMLDOMNodeBase Node;
            internal int Offset;

            internal Anchor(HTMLDOMNodeBase node, int offset)
            {
                Node = node;
                Offset = offset;
            }
        }

        internal sealed class Segment
        {
            internal int Start;
            internal int Length;
            /// <summary>The text node the characters come from; null for a line break or tab the layout adds.</summary>
            internal HTMLDOMTextNodeClass TextNode;
            /// <summary>The br element behind an added line break.</summary>
            internal HTMLElementClass Element;
            /// <summary>Where content goes when it is inserted just before an added character.</summary>
            internal Anchor Before;
        }

        internal struct Span
        {
            internal HTMLElementClass Element;
            internal int Start;
            internal int End;
            internal int Depth;
        }

        private static readonly string[] HiddenTags = { "head", "script", "style", "title", "meta", "link", "base", "noscript" };
        private static readonly string[] BlockTags = {
            "div", "p", "table", "tr", "ul", "ol", "li", "h1", "h2", "h3", "h4", "h5", "h6", "blockquote", "pre",
            "form", "hr", "center", "dl", "dt", "dd", "address", "caption", "fieldset"
        };

        internal readonly HTMLElementClass Root;
        internal readonly List<Segment> Segments = new List<Segment>();
        internal readonly List<Span> Spans = new List<Span>();
        internal readonly string Text;
        private readonly StringBuilder text = new StringBuilder();
        private readonly Stack<int> cellCounts = new Stack<int>();
        private Anchor last;
        private bool hasContent;
        private bool pendingBreak;

        internal HtmlLayout(HTMLElementClass root)
        {
            Root = root;
            last = new Anchor(root, 0);
            foreach (HTMLDOMNodeBase child in root.children)
            {
                Walk(child, 1);
            }
            Text = text.ToString();
        }

        private void Add(string s, HTMLDOMTextNodeClass node, HTMLElementClass element, Anchor before)
        {
            Segments.Add(new Segment { Start = text.Length, Length = s.Length, TextNode = node, Element = element, Before = before });
            text.Append(s);
        }

        private void FlushBreak()
        {
            if (pendingBreak && text.Length != 0 && text[text.Length - 1] != '\n')
            {
                Add("\r\n", null, null, last);
            }
            pendingBreak = false;
        }

        private void Walk(HTMLDOMNodeBase node, int depth)
        {
            HTMLDOMTextNodeClass textNode = node as HTMLDOMTextNodeClass;
            if (textNode != null)
            {
                if (textNode.data.Length != 0)
                {
                    FlushBreak();
                    Add(textNode.data.Replace('\r', ' ').Replace('\n', ' '), textNode, null, last);
                    last = new Anchor(textNode, textNode.data.Length);
                    hasContent = true;
                }
                return;
            }
            HTMLElementClass e = (HTMLElementClass)node;
            if (Array.IndexOf(HiddenTags, e.tag) >= 0 || e.Style.Get("display") == "none")
            {
                return;
            }
            if (e.tag == "br")
            {
                FlushBreak();
                int index = e.parent.children.IndexOf(e);
                Add("\r\n", null, e, new Anchor(e.parent, index));
                last = new Anchor(e.parent, index + 1);
                hasContent = true;
                return;
            }
            if (e.tag == "img")
            {
                last = new Anchor(e.parent, e.parent.children.IndexOf(e) + 1);
                hasContent = true;
                return;
            }
            if ((e.tag == "td" || e.tag == "th") && cellCounts.Count != 0)
            {
                int count = cellCounts.Pop();
                if (count != 0)
                {
                    FlushBreak();
                    Add("\t", null, null, last);
                }
                cellCounts.Push(count + 1);
            }
            bool block = Array.IndexOf(BlockTags, e.tag) >= 0;
            if (block)
            {
                pendingBreak = true;
            }
            if (e.tag == "tr")
            {
                cellCounts.Push(0);
            }
            int start = text.Length;
            foreach (HTMLDOMNodeBase child in e.children)
            {
                Walk(child, depth + 1);
            }
            if (e.tag == "tr")
            {
                cellCounts.Pop();
            }
            if (block)
            {
                pendingBreak = true;
            }
            Spans.Add(new Span { Element = e, Start = start, End = text.Length, Depth = depth });
        }

        /// <summary>
        /// Where content inserted at a text position goes: into the text it follows when there is one.
        /// </summary>
        internal Anchor AnchorAt(int position)
        {
            foreach (Segment s in Segments)
            {
                if (s.TextNode != null && s.Start <= position && position <= s.Start + s.Length)
                {
                    return new Anchor(s.TextNode, position - s.Start);
                }
            }
            foreach (Segment s in Segments)
            {
                if (s.Start <= position && position < s.Start + s.Length)
                {
                    return s.Before;
                }
            }
            return hasContent ? last : new Anchor(Root, Root.children.Count);
        }

        /// <summary>
        /// The innermost element whose text holds the character at a position.
        /// </summary>
        internal HTMLElementClass ElementAt(int position)
        {
            if (position >= Text.Length)
            {
                position = Text.Length - 1;
            }
            HTMLElementClass best = Root;
            int depth = 0;
            foreach (Span span in Spans)
            {
                if (span.Start <= position && position < span.End && span.Depth > depth)
                {
                    best = span.Element;
                    depth = span.Depth;
                }
            }
            return best;
        }
    }

    /// <summary>
    /// IE's hyperlink dialog for CreateLink with showUI: asks for the address; null when cancelled.
    /// </summary>
    internal sealed class HyperlinkDialog : Form
    {
        private readonly TextBox address = new TextBox();

        private HyperlinkDialog()
        {
            Text = "超链接";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(360, 76);
            Label label = new Label { Text = "URL:", Location = new System.Drawing.Point(10, 14), AutoSize = true };
            address.Text = "http://";
            address.Location = new System.Drawing.Point(50, 10);
            address.Width = 300;
            Button ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(194, 44) };
            Button cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(275, 44) };
            Controls.AddRange(new Control[] { label, address, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        internal static string Ask()
        {
            using (HyperlinkDialog dialog = new HyperlinkDialog())
            {
                string url = dialog.ShowDialog() == DialogResult.OK ? dialog.address.Text.Trim() : null;
                return url == "http://" ? null : url;
            }
        }
    }

    /// <summary>
    /// A small tolerant HTML reader and writer.
    /// </summary>
    internal static class HtmlText
    {
        private static readonly string[] VoidTags = { "br", "img", "hr", "input", "meta", "link", "base", "area", "col", "param", "wbr", "embed" };
        private static readonly string[] RawTextTags = { "script", "style", "textarea", "title" };
        private static readonly string[] BlockTags = { "div", "p", "table", "ul", "ol", "h1", "h2", "h3", "h4", "h5", "h6", "blockquote", "pre", "form", "hr", "center", "dl" };
        private static readonly string[] TableStructureTags = { "table", "tbody", "thead", "tfoot", "tr", "html", "head" };

        internal static string Encode(string s, bool attribute)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                switch (c)
                {
                    case '&': sb.Append("&amp;"); break;
                    case '<': sb.Append("&lt;"); break;
                    case '>': sb.Append("&gt;"); break;
                    case '\u00a0': sb.Append("&nbsp;"); break;
                    case '"':
                        sb.Append(attribute ? "&quot;" : "\"");
                        break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Plain text as HTML: encoded, with each line break as &lt;br&gt;.
        /// </summary>
        internal static string EncodeText(string text)
        {
            string encoded = Encode(text ?? "", false);
            return encoded.Replace("\r\n", "<br>").Replace("\r", "<br>").Replace("\n", "<br>");
        }

        internal static void Serialize(HTMLDOMNodeBase node, StringBuilder sb)
        {
            HTMLDOMTextNodeClass textNode = node as HTMLDOMTextNodeClass;
            if (textNode != null)
            {
                bool raw = textNode.parent != null && (textNode.parent.tag == "script" || textNode.parent.tag == "style");
                sb.Append(raw ? textNode.data : Encode(textNode.data, false));
                return;
            }
            HTMLElementClass e = (HTMLElementClass)node;
            // Tag names come out in lower case and every attribute value is quoted. IE's innerHTML
            // and outerHTML in its older document modes give upper-case tag names and leave simple
            // attribute values unquoted.
            sb.Append('<').Append(e.tag);
            foreach (KeyValuePair<string, string> a in e.Attributes)
            {
                sb.Append(' ').Append(a.Key).Append("=\"").Append(Encode(a.Value ?? "", true)).Append('"');
            }
            string css = e.Style.cssText;
            if (css.Length != 0)
            {
                sb.Append(" style=\"").Append(Encode(css, true)).Append('"');
            }
            sb.Append('>');
            if (Array.IndexOf(VoidTags, e.tag) >= 0)
            {
                return;
            }
            foreach (HTMLDOMNodeBase child in e.children)
            {
                Serialize(child, sb);
            }
            sb.Append("</").Append(e.tag).Append('>');
        }

        /// <summary>
        /// Reads HTML into a list of top-level nodes. Unknown or stray end tags are skipped, open elements are
        /// closed at the end, and td/th/tr/p close the open cell/row/paragraph as HTML does.
        /// </summary>
        internal static List<HTMLDOMNodeBase> Parse(HTMLDocumentClass document, string html)
        {
            HTMLElementClass root = new HTMLElementClass(document, "#fragment");
            List<HTMLElementClass> stack = new List<HTMLElementClass> { root };
            html = html ?? "";
            int n = html.Length;
            int i = 0;
            while (i < n)
            {
                HTMLElementClass top = stack[stack.Count - 1];
                int lt = html.IndexOf('<', i);
                if (lt < 0)
                {
                    AddText(top, html.Substring(i));
                    break;
                }
                if (lt > i)
                {
                    AddText(top, html.Substring(i, lt - i));
                }
                i = lt;
                char next = i + 1 < n ? html[i + 1] : '\0';
                if (string.CompareOrdinal(html, i, "<!--", 0, 4) == 0)
                {
                    int close = html.IndexOf("-->", i + 4, StringComparison.Ordinal);
                    i = close < 0 ? n : close + 3;
                    continue;
                }
                if (next == '!' || next == '?')
                {
                    int close = html.IndexOf('>', i);
                    i = close < 0 ? n : close + 1;
                    continue;
                }
                if (next == '/')
                {
                    int close = html.IndexOf('>', i);
                    string endName = ReadName(html, i + 2);
                    i = close < 0 ? n : close + 1;
                    if (endName == "br")
                    {
                        Append(top, new HTMLElementClass(document, "br"));
                    }
                    else if (endName.Length != 0)
                    {
                        for (int j = stack.Count - 1; j > 0; j--)
                        {
                            if (stack[j].tag == endName)
                            {
                                stack.RemoveRange(j, stack.Count - j);
                                break;
                            }
                        }
                    }
                    continue;
                }
                if (!char.IsLetter(next))
                {
                    AddText(top, "<");
                    i++;
                    continue;
                }
                string name = ReadName(html, i + 1);
                HTMLElementClass element = new HTMLElementClass(document, name);
                int p = i + 1 + name.Length;
                bool selfClosing = false;
                while (p < n)
                {
                    while (p < n && char.IsWhiteSpace(html[p]))
                    {
                        p++;
                    }
                    if (p >= n)
                    {
                        break;
                    }
                    if (html[p] == '>')
                    {
                        p++;
                        break;
                    }
                    if (html[p] == '/')
                    {
                        p++;
                        if (p < n && html[p] == '>')
                        {
                            selfClosing = true;
                            p++;
                            break;
                        }
                        continue;
                    }
                    int nameStart = p;
                    while (p < n && !char.IsWhiteSpace(html[p]) && html[p] != '=' && html[p] != '>' && !(html[p] == '/' && p + 1 < n && html[p + 1] == '>'))
                    {
                        p++;
                    }
                    string attributeName = html.Substring(nameStart, p - nameStart);
                    while (p < n && char.IsWhiteSpace(html[p]))
                    {
                        p++;
                    }
                    string value = "";
                    if (p < n && html[p] == '=')
                    {
                        p++;
                        while (p < n && char.IsWhiteSpace(html[p]))
                        {
                            p++;
                        }
                        if (p < n && (html[p] == '"' || html[p] == '\''))
                        {
                            int quoteEnd = html.IndexOf(html[p], p + 1);
                            if (quoteEnd < 0)
                            {
                                quoteEnd = n;
                            }
                            value = html.Substring(p + 1, quoteEnd - p - 1);
                            p = Math.Min(n, quoteEnd + 1);
                        }
                        else
                        {
                            int valueStart = p;
                            while (p < n && !char.IsWhiteSpace(html[p]) && html[p] != '>')
                            {
                                p++;
                            }
                            value = html.Substring(valueStart, p - valueStart);
                        }
                    }
                    if (attributeName.Length != 0 && element.GetAttributeValue(attributeName) == null)
                    {
                        element.SetAttributeValue(attributeName, WebUtility.HtmlDecode(value));
                    }
                }
                i = p;
                CloseImplied(stack, element.tag);
                top = stack[stack.Count - 1];
                Append(top, element);
                if (selfClosing || Array.IndexOf(VoidTags, element.tag) >= 0)
                {
                    continue;
                }
                stack.Add(element);
                if (Array.IndexOf(RawTextTags, element.tag) >= 0)
                {
                    int close = html.IndexOf("</" + element.tag, i, StringComparison.OrdinalIgnoreCase);
                    if (close < 0)
                    {
                        close = n;
                    }
                    string raw = html.Substring(i, close - i);
                    if (raw.Length != 0)
                    {
                        bool decode = element.tag == "textarea" || element.tag == "title";
                        element.children.Add(new HTMLDOMTextNodeClass(document, decode ? WebUtility.HtmlDecode(raw) : raw) { parent = element });
                    }
                    i = close;
                }
            }
            List<HTMLDOMNodeBase> nodes = new List<HTMLDOMNodeBase>(root.children);
            foreach (HTMLDOMNodeBase node in nodes)
            {
                node.parent = null;
            }
            return nodes;
        }

        private static string ReadName(string html, int start)
        {
            int p = start;
            while (p < html.Length && (char.IsLetterOrDigit(html[p]) || html[p] == '-' || html[p] == ':' || html[p] == '_'))
            {
                p++;
            }
            return html.Substring(start, p - start).ToLowerInvariant();
        }

        private static void CloseImplied(List<HTMLElementClass> stack, string tag)
        {
            if (tag == "td" || tag == "th" || tag == "tr")
            {
                for (int j = stack.Count - 1; j > 0; j--)
                {
                    string open = stack[j].tag;
                    if (open == "table" || (tag != "tr" && open == "tr"))
                    {
                        break;
                    }
                    if (open == tag || (tag != "tr" && (open == "td" || open == "th")))
                    {
                        stack.RemoveRange(j, stack.Count - j);
                        break;
                    }
                }
            }
            if ((tag == "p" || Array.IndexOf(BlockTags, tag) >= 0) && stack.Count > 1 && stack[stack.Count - 1].tag == "p")
            {
                stack.RemoveAt(stack.Count - 1);
            }
        }

        private static void Append(HTMLElementClass parent, HTMLDOMNodeBase node)
        {
            node.parent = parent;
            parent.children.Add(node);
        }

        /// <summary>
        /// Adds text read from markup. A run of white space that holds a line break is layout of the markup:
        /// dropped at the ends of the text and read as one space inside it.
        /// </summary>
        private static void AddText(HTMLElementClass parent, string raw)
        {
            StringBuilder sb = new StringBuilder(raw.Length);
            int i = 0;
            while (i < raw.Length)
            {
                if (!char.IsWhiteSpace(raw[i]))
                {
                    sb.Append(raw[i++]);
                    continue;
                }
                int start = i;
                bool lineBreak = false;
                while (i < raw.Length && char.IsWhiteSpace(raw[i]))
                {
                    lineBreak |= raw[i] == '\r' || raw[i] == '\n';
                    i++;
                }
                if (!lineBreak)
                {
                    sb.Append(raw, start, i - start);
                }
                else if (start != 0 && i != raw.Length)
                {
                    sb.Append(' ');
                }
            }
            if (sb.Length == 0)
            {
                return;
            }
            string text = WebUtility.HtmlDecode(sb.ToString());
            if (text.Trim().Length == 0 && Array.IndexOf(TableStructureTags, parent.tag) >= 0)
            {
                return;
            }
            HTMLDOMTextNodeClass previous = parent.children.Count == 0 ? null : parent.children[parent.children.Count - 1] as HTMLDOMTextNodeClass;
            if (previous != null)
            {
                previous.data += text;
            }
            else
            {
                Append(parent, new HTMLDOMTextNodeClass(parent.document, text));
            }
        }
    }
}
