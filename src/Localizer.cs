/*
 * Localizes Windows Forms controls by writing strings from XML resource files into their
 * properties and fields through reflection. Register keeps a weak reference to a control and
 * applies the current strings at once; LoadDirectory and ChangeLanguage reapply strings to every
 * registered control still alive. A culture's strings come from its Locale.<name>.xml file merged
 * with its parent cultures' strings, cached until the next LoadDirectory. Keys have the form
 * <TypeName>.<path>.<member>, where the path walks properties, fields or named child controls.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;
using System.IO;
using System.Security.Principal;
using System.Windows.Forms;
using System.Xml;

namespace LiveSupport
{
    public class Localizer
    {
        /// <summary>
        /// Keyed by each control's hash code; weak references let registered controls be collected,
        /// and a control with the same hash replaces the earlier entry.
        /// </summary>
        private Dictionary<int, WeakReference> m_controls;
        private CultureInfo m_culture;
        /// <summary>
        /// Null until LoadDirectory succeeds; while null, GetString returns an empty string and no
        /// control is changed.
        /// </summary>
        private string m_directory;
        private static Localizer m_instance;
        /// <summary>
        /// Per-culture dictionaries, each already merged with its parent cultures; null until the
        /// first lookup and reset by LoadDirectory.
        /// </summary>
        private Dictionary<CultureInfo, Dictionary<string, string>> m_resources;

        static Localizer()
        {
            m_instance = new Localizer(CultureInfo.InvariantCulture);
        }

        public Localizer(CultureInfo culture)
        {
            m_controls = new Dictionary<int, WeakReference>();
            if (culture == null)
            {
                throw new ArgumentNullException("culture");
            }
            m_culture = culture;
        }

        private void AddControl(Control ctrl)
        {
            m_controls[ctrl.GetHashCode()] = new WeakReference(ctrl);
            ctrl.Disposed += new EventHandler(this.ControlDisposed);
            LocalizeControl(ctrl);
        }

        /// <summary>
        /// Sets one member named by a key whose type prefix is removed. Example: key
        /// "SetAgentForm.btnOK.Text" on a SetAgentForm becomes "btnOK.Text"; the last dot splits it
        /// into path "btnOK", which FindInnerObject resolves to the private button field, and
        /// member "Text".
        /// </summary>
        private void ApplyResource(Control ctrl, string name, string resource)
        {
            object value;
            object innerObj = ctrl;
            string memberName = name;
            if (name.Contains("."))
            {
                int index = name.LastIndexOf('.');
                memberName = name.Substring(index + 1);
                innerObj = FindInnerObject(ctrl, name.Substring(0, index));
                if (innerObj == null)
                {
                    return;
                }
            }
            Type type = innerObj.GetType();
            // NonPublic is included so private designer fields and properties can be set.
            PropertyInfo property = type.GetProperty(memberName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            // A property wins over a field of the same name; a conversion that yields null leaves
            // the member unchanged.
            if (property != null)
            {
                value = ChangeType(resource, property.PropertyType);
                if (value != null)
                {
                    property.SetValue(innerObj, value, null);
                }
            }
            else
            {
                FieldInfo field = type.GetField(memberName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                {
                    value = ChangeType(resource, field.FieldType);
                    if (value != null)
                    {
                        field.SetValue(innerObj, value);
                    }
                }
            }
        }

        private void ChangeAllLanguage()
        {
            if (m_directory != null)
            {
                Dictionary<string, string> strings = GetStrings();
                // Snapshots the references so the loop does not enumerate the dictionary that
                // Register and ControlDisposed change.
                WeakReference[] array = new WeakReference[m_controls.Count];
                m_controls.Values.CopyTo(array, 0);
                foreach (WeakReference reference in array)
                {
                    if (reference.IsAlive)
                    {
                        // Target is read and checked again because the control can be collected
                        // after IsAlive returned true.
                        Control target = (Control) reference.Target;
                        if (target != null)
                        {
                            ChangeControlLanguage(target, strings);
                        }
                    }
                }
            }
        }

        private void LocalizeControl(Control ctrl)
        {
            if (m_directory != null)
            {
                Dictionary<string, string> strings = GetStrings();
                ChangeControlLanguage(ctrl, strings);
            }
        }

        private void ChangeControlLanguage(Control ctrl, Dictionary<string, string> resource)
        {
            // Walks from the control's runtime type toward Control, stopping before Form or
            // UserControl, and applies keys prefixed with each type's simple name. Derived types
            // come first, so a base type's key for the same member is applied later and wins; a
            // plain Control gets nothing.
            for (Type type = ctrl.GetType(); !object.Equals(type, typeof(Control)); type = type.BaseType)
            {
                if (type.Equals(typeof(Form)) || type.Equals(typeof(UserControl)))
                {
                    break;
                }
                string prefix = (type.Name + ".");
                foreach (string key in resource.Keys)
                {
                    // Matching ignores case, as the resource dictionaries also compare keys
                    // case-insensitively.
                    if (key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    {
                        ApplyResource(ctrl, key.Remove(0, prefix.Length), resource[key]);
                    }
                }
            }
        }

        /// <summary>
        /// Only records the culture and reapplies strings; without a loaded directory no control
        /// changes.
        /// </summary>
        public void ChangeLanguage(CultureInfo culture)
        {
            if (culture == null)
            {
                throw new ArgumentNullException("culture");
            }
            m_culture = culture;
            ChangeAllLanguage();
        }

        /// <summary>
        /// Converts resource text to a member's type: strings pass through, enums parse by name,
        /// other types go through Convert.ChangeType, and any failure yields null, which
        /// ApplyResource treats as a skip. Example: "12" for int gives 12, "abc" gives null.
        /// </summary>
        public static object ChangeType(string value, Type type)
        {
            object result;
            if (object.Equals(type, typeof(string)))
            {
                return value;
            }
            try
            {
                if (type.IsEnum)
                {
                    // Enum.Parse throws on unknown names; like the other types, such a value comes
                    // back null.
                    return Enum.Parse(type, value);
                }
                // Convert.ChangeType uses the current thread's culture for number formats; types a
                // string cannot convert to, such as Color, end in null.
                result = Convert.ChangeType(value, type);
            }
            catch
            {
                result = null;
            }
            return result;
        }

        private void ControlDisposed(object sender, EventArgs e)
        {
            Control owner = (Control) sender;
            try
            {
                // Errors while removing or unsubscribing are swallowed so they do not escape the
                // Disposed event.
                m_controls.Remove(owner.GetHashCode());
                owner.Disposed -= new EventHandler(this.ControlDisposed);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Depth-first search by Name, ignoring case: each child is tested before its descendants
        /// and the first match is returned. A UserControl can itself match, but its inner controls
        /// are not searched; null means no match.
        /// </summary>
        public static Control FindChildControl(Control ctrl, string name)
        {
            if (ctrl.HasChildren)
            {
                foreach (Control control in ctrl.Controls)
                {
                    if (string.Equals(control.Name, name, StringComparison.OrdinalIgnoreCase))
                    {
                        return control;
                    }
                    if (!(control is UserControl))
                    {
                        Control found = FindChildControl(control, name);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves a dotted path one segment at a time, trying a property, then a field, then a
        /// descendant control with that Name. Example: "grpMaxCount.txtMaxCount" reads the group
        /// box field, finds no member txtMaxCount on it and so searches its children. An unresolved
        /// segment or a null value gives null.
        /// </summary>
        public static object FindInnerObject(object obj, string propexp)
        {
            string[] names = propexp.Split(new char[] { '.' });
            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i];
                if (obj == null)
                {
                    return null;
                }
                Type type = obj.GetType();
                PropertyInfo property = type.GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (property != null)
                {
                    obj = property.GetValue(obj, null);
                    continue;
                }
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                {
                    obj = field.GetValue(obj);
                    continue;
                }
                Control control = obj as Control;
                if (control != null)
                {
                    Control found = FindChildControl(control, name);
                    if (found != null)
                    {
                        obj = found;
                        continue;
                    }
                }
                return null;
            }
            return obj;
        }

        private Dictionary<string, string> GetCurrentResources()
        {
            return GetResources(this.m_culture);
        }

        private Dictionary<string, string> GetResources(CultureInfo culture)
        {
            if (this.m_resources == null)
            {
                this.m_resources = new Dictionary<CultureInfo, Dictionary<string, string>>();
            }
            Dictionary<string, string> dictionary = null;
            if (!this.m_resources.TryGetValue(culture, out dictionary))
            {
                // An empty Name means the invariant culture, which ends the recursion below, since
                // it is its own parent.
                if (string.IsNullOrEmpty(culture.Name))
                {
                    // On keys found in both files, Locale.en-US wins over Common.
                    Dictionary<string, string> common = this.ReadResource("Common");
                    Dictionary<string, string> english = this.ReadResource("Locale.en-US");
                    foreach (KeyValuePair<string, string> pair in common)
                    {
                        if (!english.ContainsKey(pair.Key))
                        {
                            english.Add(pair.Key, pair.Value);
                        }
                    }
                    dictionary = english;
                }
                else
                {
                    // Recurses through parent cultures, for example zh-CN to zh to invariant, reading
                    // Locale.<name> for each. The more specific file wins on duplicate keys.
                    Dictionary<string, string> resources = this.GetResources(culture.Parent);
                    Dictionary<string, string> own = this.ReadResource("Locale." + culture.Name);
                    foreach (KeyValuePair<string, string> pair in resources)
                    {
                        if (!own.ContainsKey(pair.Key))
                        {
                            own.Add(pair.Key, pair.Value);
                        }
                    }
                    dictionary = own;
                }
                // Cached per culture, so each file is read once per loaded directory; parent
                // cultures are cached by the recursive call.
                this.m_resources.Add(culture, dictionary);
            }
            return dictionary;
        }

        public string GetString(string name)
        {
            if (this.m_directory == null)
            {
                return "";
            }
            string str = null;
            if (this.GetCurrentResources().TryGetValue(name, out str))
            {
                return str;
            }
            return name;
        }

        public Dictionary<string, string> GetStrings()
        {
            if (this.m_directory == null)
            {
                return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            }
            // Returns the cached dictionary, not a copy, so a caller's changes last until the next
            // LoadDirectory.
            return this.GetCurrentResources();
        }

        public void LoadDirectory(string directory)
        {
            if (directory == null)
            {
                throw new ArgumentNullException("directory");
            }
            // Only the directory is checked; a missing file inside it adds no strings.
            if (!Directory.Exists(directory))
            {
                throw new Exception(directory + "不存在");
            }
            this.m_directory = directory;
            // Drops cached strings so files are reread from the new directory before they are
            // reapplied.
            this.m_resources = null;
            this.ChangeAllLanguage();
        }

        private Dictionary<string, string> ReadResource(string file)
        {
            // A missing file gives an empty dictionary, so that culture falls back to its parents'
            // strings.
            Dictionary<string, string> dictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string path = Path.Combine(this.m_directory, file + ".xml");
            if (File.Exists(path))
            {
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.Load(path);
                // Reads only direct Item children of the root: the Name attribute is the key and
                // the inner text the value, and a later duplicate Name replaces an earlier one.
                foreach (XmlElement element in document.DocumentElement.SelectNodes("Item"))
                {
                    string attribute = element.GetAttribute("Name");
                    string innerText = element.InnerText;
                    dictionary[attribute] = innerText;
                }
            }
            return dictionary;
        }

        public void Register(Control control)
        {
            AddControl(control);
        }

        public static Localizer Instance
        {
            get
            {
                return m_instance;
            }
        }
    }
}
