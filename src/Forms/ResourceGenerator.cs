/*
 * A developer form scans the AppProject source tree for control texts and tooltip strings when
 * loaded from a suitable working directory. It shows them in a text box as an XML list of resource
 * elements. The Load handler builds an XmlTextWriter over a StringWriter and opens a data element.
 * generateCSFile then walks directories recursively, pulling the class name and string assignments
 * out of every .cs file with regular expressions and writing one resource per match. The shared
 * writer field must be created before generateCSFile runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Text.RegularExpressions;

namespace LiveSupport.Forms
{

    public sealed class ResourceGenerator : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Regex rgxInitComponent;
        private Regex rgxText;
        private Regex rgxToolTip;
        private TextBox textBox1;
        private XmlTextWriter xtw;

        public ResourceGenerator()
            : base()
        {
            this.InitializeComponent();
            // The name of the class that holds InitializeComponent, across lines.
            this.rgxInitComponent = new Regex(@"class (\w+).*private void InitializeComponent\(\)",
                RegexOptions.Compiled | RegexOptions.Singleline);
            // Captures a control name and a quoted literal assigned to its Text property; the
            // literal is cut at its first double quote, even an escaped one.
            this.rgxText = new Regex(
                @"this.(\w+)\.Text = ""([^""]+)""",
                RegexOptions.Compiled);
            // Only SetToolTip calls on a component named toolTip1 are matched.
            this.rgxToolTip = new Regex(@"this\.toolTip1\.SetToolTip\(this\.(\w+), ""([^""]+)""",
                RegexOptions.Compiled);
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
        /// Files in dir are written before its subdirectories are visited, so a folder's resources
        /// precede those of its children.
        /// </summary>
        private void generateCSFile(string dir)
        {
            foreach (string path in Directory.GetFiles(dir, "*.cs"))
            {
                string content;
                using (StreamReader sr = new StreamReader(path, Encoding.UTF8, true))
                {
                    content = sr.ReadToEnd();
                }
                // class name
                string className = this.rgxInitComponent.Match(content).Groups[1].Value;
                // control "name", "value" pair
                List<Match> map = new List<Match>();

                // Text assignments are taken from the whole file, while tooltips below come only
                // from the designer or constructor region.
                foreach (Match m in this.rgxText.Matches(content))
                {
                    map.Add(m);
                }

                int start = content.IndexOf("#region Component Designer");
                if (start == -1)
                {
                    start = content.IndexOf("#region Constructor");
                }
                if (start != -1)
                {
                    // The tooltip search is bounded by the first closing brace after the region
                    // marker.
                    int end = content.IndexOf("}", start);
                    string sub = content.Substring(start, end - start);
                    foreach (Match m in this.rgxToolTip.Matches(sub))
                    {
                        string name = m.Groups[1].Value;
                        if (!name.Contains(".") && !name.EndsWith("."))
                        {
                            map.Add(m);
                        }
                    }
                }

                // A file with no matches adds nothing, not even its class comment.
                if (map.Count != 0)
                {
                    this.xtw.WriteComment(className);
                    foreach (Match m in map)
                    {
                        // For example, a control ok in class LoginForm with text "Sign in" gives a
                        // resource named LoginForm.ok holding Sign in.
                        string name = className + "." + m.Groups[1].Value;
                        string value = unescape(m.Groups[2].Value);
                        this.xtw.WriteStartElement("resource");
                        // Atribute
                        this.xtw.WriteAttributeString("name", name);
                        // Value
                        this.xtw.WriteString(value);
                        this.xtw.WriteEndElement();
                    }
                }
            }

            foreach (string dirChild in Directory.GetDirectories(dir))
            {
                this.generateCSFile(dirChild);
            }
        }

        private void InitializeComponent()
        {
            this.textBox1 = new TextBox();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(12, 13);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ScrollBars = ScrollBars.Both;
            this.textBox1.Size = new System.Drawing.Size(676, 372);
            this.textBox1.TabIndex = 0;
            // 
            // ResourceGenerator
            // 
            this.ClientSize = new System.Drawing.Size(700, 397);
            this.Controls.Add(this.textBox1);
            this.Name = "ResourceGenerator";
            this.Text = "Resource Generator";
            this.Load += new EventHandler(this.ResourceGenerator_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void ResourceGenerator_Load(object sender, EventArgs e)
        {
            StringWriter sw = new StringWriter();
            this.xtw = new XmlTextWriter(sw);
            this.xtw.Indentation = 1;
            this.xtw.IndentChar = '\t';
            this.xtw.Formatting = Formatting.Indented;

            string currDir = Directory.GetCurrentDirectory();

            // Generation runs only when the working directory ends in bin\Debug or AppProject,
            // ignoring case. Otherwise a read-only hint replaces the output.
            if (!currDir.EndsWith("bin\\Debug", StringComparison.OrdinalIgnoreCase) && !currDir.EndsWith("AppProject", StringComparison.OrdinalIgnoreCase))
            {
                this.textBox1.ReadOnly = true;
                this.textBox1.Text = "Click F6 in Microsoft Visual Studio to build this project and open Resource Generator";
                return;
            }
            // Sources are read from an AppProject subfolder of the working directory.
            string appDir = Path.Combine(currDir, "AppProject");

            this.xtw.WriteStartElement("data");

            this.generateCSFile(appDir);

            this.xtw.WriteEndElement();

            this.textBox1.Text = sw.ToString();
        }

        /// <summary>
        /// Each backslash is dropped together with the character after it. For example, the literal
        /// text a\tb yields ab, and a trailing backslash is simply dropped.
        /// </summary>
        private static string unescape(string value)
        {
            StringBuilder str = new StringBuilder();

            bool hadSlash = false;

            foreach (char cc in value)
            {
                if (hadSlash)
                {
                    hadSlash = false;
                    continue;
                }

                if (cc == '\\')
                {
                    hadSlash = true;
                    continue;
                }

                str.Append(cc);
            }

            return str.ToString();
        }
    }
}
