/*
 * A modal on-screen keyboard. BuildKeys creates one button per character of Rows, and
 * UpdateKeyTexts relabels the buttons from Rows or ShiftRows whenever the Shift toggle changes.
 * Every key, Space and Backspace edits the text box at its caret through TypeText. OK and Cancel
 * close the dialog with their DialogResult, and the caller then reads SelectedText.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LiveSupport
{
    /// <summary>
    /// 软键盘：点击按键把字符收集到文本框中，确定后由 SelectedText 取回。
    /// </summary>
    public class KeyboardForm : Form
    {
        /// <summary>
        /// Rows and ShiftRows must keep equal row lengths. Buttons are built from Rows but
        /// relabelled by indexing with whichever array is active.
        /// </summary>
        private static readonly string[] Rows = new string[]
        {
            "`1234567890-=",
            "qwertyuiop[]\\",
            "asdfghjkl;'",
            "zxcvbnm,./",
        };
        private static readonly string[] ShiftRows = new string[]
        {
            "~!@#$%^&*()_+",
            "QWERTYUIOP{}|",
            "ASDFGHJKL:\"",
            "ZXCVBNM<>?",
        };

        private const int KeySize = 30;

        private TextBox txtText;
        private Panel pnlKeys;
        private CheckBox chkShift;
        private Button btnSpace;
        private Button btnBack;
        private Button btnClear;
        private Button btnOK;
        private Button btnCancel;
        private Button[][] keys;

        public KeyboardForm()
        {
            InitializeComponent();
            // This runs after InitializeComponent because BuildKeys needs pnlKeys and chkShift to
            // exist.
            BuildKeys();
        }

        /// <summary>
        /// 输入的文字。
        /// </summary>
        public string SelectedText
        {
            get { return txtText.Text; }
        }

        private void BuildKeys()
        {
            keys = new Button[Rows.Length][];
            for (int r = 0; r < Rows.Length; r++)
            {
                keys[r] = new Button[Rows[r].Length];
                for (int c = 0; c < Rows[r].Length; c++)
                {
                    Button key = new Button();
                    // Each row is shifted right by half a key to stagger the rows. For example,
                    // row 2, column 3 sits at x = 2*15 + 3*30 = 120 and y = 2*30 = 60.
                    key.Location = new Point(r * (KeySize / 2) + c * KeySize, r * KeySize);
                    key.Size = new Size(KeySize, KeySize);
                    key.TabStop = false;
                    key.UseVisualStyleBackColor = true;
                    key.Click += new EventHandler(this.Key_Click);
                    keys[r][c] = key;
                    pnlKeys.Controls.Add(key);
                }
            }
            UpdateKeyTexts();
        }

        private void UpdateKeyTexts()
        {
            string[] rows = chkShift.Checked ? ShiftRows : Rows;
            for (int r = 0; r < rows.Length; r++)
            {
                for (int c = 0; c < rows[r].Length; c++)
                {
                    // '&' would be taken as a mnemonic prefix on the button.
                    keys[r][c].UseMnemonic = false;
                    keys[r][c].Text = rows[r][c].ToString();
                }
            }
        }

        private void TypeText(string text)
        {
            // Assigning SelectedText inserts the text at the caret or replaces the current
            // selection. With an empty string it deletes the selection.
            txtText.SelectedText = text;
            txtText.Focus();
        }

        private void Key_Click(object sender, EventArgs e)
        {
            TypeText(((Button)sender).Text);
            // Shift applies to one key, as on a real keyboard.
            if (chkShift.Checked)
            {
                // Unchecking fires CheckedChanged, and UpdateKeyTexts then restores the unshifted
                // labels.
                chkShift.Checked = false;
            }
        }

        private void chkShift_CheckedChanged(object sender, EventArgs e)
        {
            UpdateKeyTexts();
        }

        private void btnSpace_Click(object sender, EventArgs e)
        {
            TypeText(" ");
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            // With no selection, the character before the caret is selected so that TypeText("")
            // deletes it. At position 0 nothing is selected, so nothing is removed.
            if (txtText.SelectionLength == 0 && txtText.SelectionStart > 0)
            {
                txtText.SelectionStart -= 1;
                txtText.SelectionLength = 1;
            }
            TypeText("");
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            txtText.Clear();
            txtText.Focus();
        }

        private void InitializeComponent()
        {
            this.txtText = new TextBox();
            this.pnlKeys = new Panel();
            this.chkShift = new CheckBox();
            this.btnSpace = new Button();
            this.btnBack = new Button();
            this.btnClear = new Button();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // txtText
            // 
            this.txtText.Location = new Point(12, 12);
            this.txtText.Name = "txtText";
            this.txtText.Size = new Size(436, 21);
            this.txtText.TabIndex = 0;
            // 
            // pnlKeys
            // 
            this.pnlKeys.Location = new Point(12, 42);
            this.pnlKeys.Name = "pnlKeys";
            this.pnlKeys.Size = new Size(436, 4 * KeySize);
            // 
            // chkShift
            // 
            this.chkShift.Appearance = Appearance.Button;
            this.chkShift.Location = new Point(12, 168);
            this.chkShift.Name = "chkShift";
            this.chkShift.Size = new Size(60, KeySize);
            this.chkShift.TabStop = false;
            this.chkShift.Text = "Shift";
            this.chkShift.TextAlign = ContentAlignment.MiddleCenter;
            this.chkShift.UseVisualStyleBackColor = true;
            this.chkShift.CheckedChanged += new EventHandler(this.chkShift_CheckedChanged);
            // 
            // btnSpace
            // 
            this.btnSpace.Location = new Point(78, 168);
            this.btnSpace.Name = "btnSpace";
            this.btnSpace.Size = new Size(190, KeySize);
            this.btnSpace.TabStop = false;
            this.btnSpace.Text = "空格";
            this.btnSpace.UseVisualStyleBackColor = true;
            this.btnSpace.Click += new EventHandler(this.btnSpace_Click);
            // 
            // btnBack
            // 
            this.btnBack.Location = new Point(274, 168);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new Size(84, KeySize);
            this.btnBack.TabStop = false;
            this.btnBack.Text = "退格";
            this.btnBack.UseVisualStyleBackColor = true;
            this.btnBack.Click += new EventHandler(this.btnBack_Click);
            // 
            // btnClear
            // 
            this.btnClear.Location = new Point(364, 168);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new Size(84, KeySize);
            this.btnClear.TabStop = false;
            this.btnClear.Text = "清除";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new EventHandler(this.btnClear_Click);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(292, 208);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(373, 208);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // KeyboardForm
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(460, 243);
            this.Controls.Add(this.txtText);
            this.Controls.Add(this.pnlKeys);
            this.Controls.Add(this.chkShift);
            this.Controls.Add(this.btnSpace);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "KeyboardForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "软键盘";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
