/*
 * Shows a debug window that logs selected network events, newest first, and compiles and runs C#
 * statements typed into a text box. The form subscribes to MyApp.AppClient events on Load and
 * detaches when disposed. RunCode wraps the typed code in a generated class implementing
 * IDebugClass and compiles it against every loaded assembly. It then runs the class's Run method
 * and deletes everything in its scratch folder afterwards.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace LiveSupport
{
    public class DebugForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button btnGo;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListView lv;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.TextBox tTextBox;

        public DebugForm()
        {
            InitializeComponent();

            Localizer.Instance.Register(this);
        }

        /// <summary>
        /// Tag keeps the full text so a double-click can show it even when the column is too
        /// narrow.
        /// </summary>
        void DebugItem(string s)
        {
            ListViewItem i = new ListViewItem(DateTime.Now.ToString("HH:mm:ss.fff"));
            i.Tag = s;

            i.SubItems.Add(s);
            lv.Items.Insert(0, i);

            // The list is trimmed in batches: inserting a 201st item removes the 50 oldest rows,
            // leaving 151, so trimming does not happen on every insert.
            if (lv.Items.Count > 200)
            {
                for (int k = 0; k < 50; k++)
                {
                    lv.Items.RemoveAt(lv.Items.Count - 1);
                }
            }
        }

        void btnGo_Click(object sender, EventArgs e)
        {
            string code = tTextBox.Text;
            RunCode(code);
        }

        /// <summary>
        /// Detach is given a new delegate for the same method and target. Such delegates compare
        /// equal to the one attached here.
        /// </summary>
        private void DebugForm_Load(object sender, EventArgs e)
        {
            MyApp.AppClient.AttachAllEvent(new ChatEventHandler(OnEvent));

            this.Disposed += new EventHandler(
                delegate(object c, EventArgs d)
                {
                    MyApp.AppClient.DetachAllEvent(new ChatEventHandler(OnEvent));
                }
                );
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DebugForm));
            this.tTextBox = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnGo = new System.Windows.Forms.Button();
            this.lv = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tTextBox
            // 
            this.tTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tTextBox.Location = new System.Drawing.Point(8, 8);
            this.tTextBox.Multiline = true;
            this.tTextBox.Name = "tTextBox";
            this.tTextBox.Size = new System.Drawing.Size(176, 306);
            this.tTextBox.TabIndex = 2;
            this.tTextBox.Text = resources.GetString("tTextBox.Text");
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnGo);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(8, 314);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(176, 40);
            this.panel1.TabIndex = 1;
            // 
            // btnGo
            // 
            this.btnGo.Location = new System.Drawing.Point(40, 8);
            this.btnGo.Name = "btnGo";
            this.btnGo.Size = new System.Drawing.Size(96, 23);
            this.btnGo.TabIndex = 0;
            this.btnGo.Text = "Go";
            this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
            // 
            // lv
            // 
            this.lv.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.lv.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lv.FullRowSelect = true;
            this.lv.Location = new System.Drawing.Point(0, 0);
            this.lv.Name = "lv";
            this.lv.Size = new System.Drawing.Size(441, 362);
            this.lv.TabIndex = 3;
            this.lv.UseCompatibleStateImageBehavior = false;
            this.lv.View = System.Windows.Forms.View.Details;
            this.lv.DoubleClick += new System.EventHandler(this.lv_DoubleClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Time";
            this.columnHeader1.Width = 71;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Event";
            this.columnHeader2.Width = 351;
            // 
            // splitter1
            // 
            this.splitter1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter1.Location = new System.Drawing.Point(441, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(5, 362);
            this.splitter1.TabIndex = 5;
            this.splitter1.TabStop = false;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.tTextBox);
            this.panel2.Controls.Add(this.panel1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel2.Location = new System.Drawing.Point(446, 0);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(8);
            this.panel2.Size = new System.Drawing.Size(192, 362);
            this.panel2.TabIndex = 4;
            // 
            // DebugForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(638, 362);
            this.Controls.Add(this.lv);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panel2);
            this.Name = "DebugForm";
            this.Text = "Debug";
            this.Load += new System.EventHandler(this.DebugForm_Load);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Shows the full logged text of each selected row in its own message box.
        /// </summary>
        private void lv_DoubleClick(object sender, EventArgs e)
        {
            foreach (ListViewItem i in this.lv.SelectedItems)
            {
                string str = ((string)i.Tag);
                MessageBox.Show(str);
            }
        }

        /// <summary>
        /// Only Connecting and ConnectError events are logged; every other event is ignored.
        /// </summary>
        void OnEvent(string type, string name, object p1, object p2, object p3)
        {
            if (type == "NetworkChange" && name == "Connecting")
            {
                DebugItem("connecting to " + p1);
            }
            if (type == "Network" && name == "ConnectError")
            {
                DebugItem("connecting error: " + ((Exception)p1).ToString());
            }
        }

        public void RunCode(string code)
        {
            // A millisecond timestamp gives each run a distinct class and output file name.
            string classname = "A" + DateTime.Now.ToString("HHmmssfff");
            // Braces are doubled so string.Format emits literal braces; {0} is the class name and
            // {1} the typed statements.
            string rcode =
            string.Format(@"namespace LiveSupport.Scripts
{{
public class {0}: IDebugClass
{{
public void Run()
{{
	{1}
}}}}}}
", classname, code);



            System.Reflection.Assembly a = null;
            // %APPDATA% on Windows; the same folder through the framework elsewhere.
            string compiledPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "." + Program.ProductName, "code");
            // The folder holds the output assembly and the compiler's temporary files.
            if (!System.IO.Directory.Exists(compiledPath))
            {
                System.IO.Directory.CreateDirectory(compiledPath);
            }
            try
            {

                using (System.CodeDom.Compiler.CodeDomProvider provider = new Microsoft.CSharp.CSharpCodeProvider())
                {
                    System.Collections.ArrayList sysReferences = new System.Collections.ArrayList();

                    // References every assembly already loaded, so typed-in code can use the
                    // application's own types, such as IDebugClass. Dynamic assemblies have no
                    // Location, so they are left out.
                    foreach (System.Reflection.Assembly l in System.AppDomain.CurrentDomain.GetAssemblies())
                    {
                        if (!l.IsDynamic && l.Location.Length > 0)
                        {
                            sysReferences.Add(l.Location);
                        }
                    }

                    // The debug-info flag and output name given to this constructor are overridden
                    // by the settings below.
                    System.CodeDom.Compiler.CompilerParameters cp = new System.CodeDom.Compiler.CompilerParameters((string[])sysReferences.ToArray(typeof(string)), "C" + classname, true);
                    cp.IncludeDebugInformation = false;
                    // Only errors stop the run below, so warnings are not asked for.
                    cp.WarningLevel = 0;
                    cp.GenerateExecutable = false;
                    cp.GenerateInMemory = true;
                    // Temporary files are kept in compiledPath rather than deleted by the
                    // collection; the finally block clears them.
                    cp.TempFiles = new System.CodeDom.Compiler.TempFileCollection(compiledPath, true);
                    cp.OutputAssembly = System.IO.Path.Combine(compiledPath, "Debug" + classname + ".dll");
                    System.CodeDom.Compiler.CompilerResults cr = provider.CompileAssemblyFromSource(cp, new string[] { rcode });
                    // Only the first compiler error is reported.
                    if (cr.Errors.Count != 0)
                    {
                        string err = cr.Errors[0].ToString();
                        // An error outside the typed lines, such as in the generated closing
                        // braces, makes the index invalid; the plain compiler message is then
                        // kept.
                        try
                        {
                            // The typed code starts on line 7 of the generated source.
                            err = "Error at line " + code.Split('\n')[cr.Errors[0].Line - 7] + " description: " + err;
                        }
                        catch
                        {
                        }
                        MyApp.Alert(this, err, "Debug");
                        return;
                    }

                    a = cr.CompiledAssembly;
                }

                (
                    (IDebugClass)(
                    System.Activator.CreateInstance(
                        a.GetType("LiveSupport.Scripts." + classname, true, true))))
                        .Run();
            }
            finally
            {
                // Runs after a successful run, a compile error or an exception from Run, and
                // deletes every file in the folder, including leftovers from earlier runs.
                string[] files = System.IO.Directory.GetFiles(compiledPath);
                foreach (string f in files) System.IO.File.Delete(f);
            }
        }
    }
}
