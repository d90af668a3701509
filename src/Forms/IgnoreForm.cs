/*
 * Keeps two shared ignore lists for the whole process: visitors keyed by user id and IP addresses.
 * ShowIgnoreDialog sets Customer, which fills the labels and ticks each box from the lists, and
 * then shows the form modally. Pressing OK adds or removes the customer's id and IP to match the
 * boxes, while Cancel leaves the lists untouched. IsIgnore reads the same static dictionaries, so
 * other code sees a change as soon as OK is pressed.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using CSharpWin;
using System.Collections.Generic;

namespace LiveSupport.Forms
{
    public class IgnoreForm : Form
    {
        private ChatCustomer _customer;
        private Button buttonCancel;
        private Button buttonOK;
        private CheckBox checkBoxIgnoreVisitor;
        private CheckBox checkBoxIgnoreIP;
        private IContainer components;
        /// <summary>
        /// Shared by every instance, keyed by user id compared without regard to case, with the
        /// customer object as the value.
        /// </summary>
        static Dictionary<string, ChatCustomer> _ignoreVisitors;
        /// <summary>
        /// Used as a set: only the keys matter, each value is an empty string, and keys compare
        /// with the default case-sensitive comparer.
        /// </summary>
        static Dictionary<string, string> _ignoreIpAddresses;
        private Label labelName;
        private Label labelIP;

        public IgnoreForm()
        {
            InitializeComponent();
            Localizer.Instance.Register(this);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (_customer != null)
            {
                if (checkBoxIgnoreVisitor.Checked)
                {
                    // Indexer assignment rather than Add, so ticking an already listed visitor
                    // overwrites the entry instead of throwing on the duplicate key.
                    _ignoreVisitors[_customer.UserId] = _customer;
                }
                else
                {
                    // Remove just returns false when the key is absent, so unticking a visitor who
                    // was never listed does nothing.
                    _ignoreVisitors.Remove(_customer.UserId);
                }

                if (checkBoxIgnoreIP.Checked)
                {
                    _ignoreIpAddresses[_customer.IPAddress] = string.Empty;
                }
                else
                {
                    _ignoreIpAddresses.Remove(_customer.IPAddress);
                }
            }
            
            this.DialogResult = DialogResult.OK;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IgnoreForm));
            this.checkBoxIgnoreVisitor = new System.Windows.Forms.CheckBox();
            this.labelName = new System.Windows.Forms.Label();
            this.labelIP = new System.Windows.Forms.Label();
            this.checkBoxIgnoreIP = new System.Windows.Forms.CheckBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkBoxIgnoreVisitor
            // 
            this.checkBoxIgnoreVisitor.Checked = true;
            this.checkBoxIgnoreVisitor.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxIgnoreVisitor.Location = new System.Drawing.Point(13, 12);
            this.checkBoxIgnoreVisitor.Name = "checkBoxIgnoreVisitor";
            this.checkBoxIgnoreVisitor.Size = new System.Drawing.Size(134, 16);
            this.checkBoxIgnoreVisitor.TabIndex = 0;
            this.checkBoxIgnoreVisitor.Text = "Ignore this visitor";
            this.checkBoxIgnoreVisitor.UseVisualStyleBackColor = true;
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Location = new System.Drawing.Point(182, 12);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(41, 12);
            this.labelName.TabIndex = 1;
            this.labelName.Text = "label1";
            // 
            // labelIP
            // 
            this.labelIP.AutoSize = true;
            this.labelIP.Location = new System.Drawing.Point(182, 33);
            this.labelIP.Name = "labelIP";
            this.labelIP.Size = new System.Drawing.Size(41, 12);
            this.labelIP.TabIndex = 3;
            this.labelIP.Text = "label1";
            // 
            // checkBoxIgnoreIP
            // 
            this.checkBoxIgnoreIP.AutoSize = true;
            this.checkBoxIgnoreIP.Location = new System.Drawing.Point(13, 33);
            this.checkBoxIgnoreIP.Name = "checkBoxIgnoreIP";
            this.checkBoxIgnoreIP.Size = new System.Drawing.Size(102, 16);
            this.checkBoxIgnoreIP.TabIndex = 2;
            this.checkBoxIgnoreIP.Text = "Ignore this IP";
            this.checkBoxIgnoreIP.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(53, 76);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 21);
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(165, 76);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 21);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // IgnoreForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(284, 108);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.labelIP);
            this.Controls.Add(this.checkBoxIgnoreIP);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.checkBoxIgnoreVisitor);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IgnoreForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Ignore Form";
            this.Load += new System.EventHandler(this.IgnoreForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void IgnoreForm_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// True if either the user id (in any case) or the exact IP is listed, so a new visitor id
        /// coming from a listed IP is still ignored.
        /// </summary>
        public static bool IsIgnore(ChatCustomer customer)
        {
            return _ignoreVisitors.ContainsKey(customer.UserId) ||
                  _ignoreIpAddresses.ContainsKey(customer.IPAddress);
        }

        public static void ShowIgnoreDialog(ChatCustomer customer)
        {
            using (IgnoreForm form = new IgnoreForm())
            {
                form.Customer = customer;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.ShowDialog();
            }
        }

        public ChatCustomer Customer
        {
            get
            {
                return _customer;
            }
            set
            {
                _customer = value;
                if (_customer != null)
                {
                    this.labelName.Text = _customer.DisplayName;
                    this.labelIP.Text = _customer.IPAddress;
                    // Overrides the designer default, which ticks the visitor box, so the boxes
                    // always show the current lists.
                    this.checkBoxIgnoreVisitor.Checked = _ignoreVisitors.ContainsKey(_customer.UserId);
                    this.checkBoxIgnoreIP.Checked = _ignoreIpAddresses.ContainsKey(_customer.IPAddress);
                }
            }
        }

        /// <summary>
        /// Runs before any member is used, so both dictionaries exist before IsIgnore, the setter
        /// or the OK handler touch them.
        /// </summary>
        static IgnoreForm()
        {
            _ignoreVisitors = new Dictionary<string, ChatCustomer>(StringComparer.OrdinalIgnoreCase);
            _ignoreIpAddresses = new Dictionary<string, string>();
        }
    }
}
