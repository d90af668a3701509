// Stand-in for the CSharpWin skin library: plain WinForms controls with only the members this program calls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CSharpWin
{
    /// <summary>
    /// The skinned dialog base of the program's forms: a plain Form.
    /// </summary>
    public class DialogSkinForm : Form
    {
    }

    /// <summary>
    /// The skinned button: a plain Button.
    /// </summary>
    public class ButtonEx : Button
    {
    }

    /// <summary>
    /// The skinned check box: a plain CheckBox that keeps the skin's base colour.
    /// </summary>
    public class CheckBoxEx : CheckBox
    {
        private Color baseColor = Color.FromArgb(51, 161, 224);

        public Color BaseColor
        {
            get { return baseColor; }
            set
            {
                baseColor = value;
                Invalidate();
            }
        }
    }

    /// <summary>
    /// The skinned panel with a border: a plain Panel.
    /// </summary>
    public class BorderPanel : Panel
    {
    }

    /// <summary>
    /// A TextBox that shows TempText in TempFore while it is empty and not focused. Text always
    /// returns what the user typed ("" while the placeholder is shown); Fore is the colour of that text.
    /// A box with a PasswordChar stays single-line, since a multiline TextBox does not mask its text.
    /// </summary>
    public class TextBoxEx : TextBox
    {
        private string tempText = "";
        private Color tempFore = Color.Gray;
        private Color fore = SystemColors.WindowText;
        private bool showingTemp;
        private char passwordChar;
        private bool multiline;

        public string TempText
        {
            get { return tempText; }
            set
            {
                HideTemp();
                tempText = value ?? "";
                ShowTemp();
            }
        }

        public Color TempFore
        {
            get { return tempFore; }
            set
            {
                tempFore = value;
                if (showingTemp)
                    base.ForeColor = value;
            }
        }

        public Color Fore
        {
            get { return fore; }
            set
            {
                fore = value;
                if (!showingTemp)
                    base.ForeColor = value;
            }
        }

        public override string Text
        {
            get { return showingTemp ? "" : base.Text; }
            set
            {
                HideTemp();
                base.Text = value;
                ShowTemp();
            }
        }

        public new char PasswordChar
        {
            get { return showingTemp ? passwordChar : base.PasswordChar; }
            set
            {
                if (showingTemp)
                    passwordChar = value;
                else
                    base.PasswordChar = value;
                ApplyMultiline();
            }
        }

        public override bool Multiline
        {
            get { return base.Multiline; }
            set
            {
                multiline = value;
                ApplyMultiline();
            }
        }

        private void ApplyMultiline()
        {
            bool value = multiline && PasswordChar == '\0';
            if (base.Multiline != value)
                base.Multiline = value;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            HideTemp();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            ShowTemp(true);
        }

        private void ShowTemp(bool losingFocus = false)
        {
            if (showingTemp || (Focused && !losingFocus) || tempText.Length == 0 || base.Text.Length != 0)
                return;
            showingTemp = true;
            passwordChar = base.PasswordChar;
            base.PasswordChar = '\0';
            base.ForeColor = tempFore;
            base.Text = tempText;
        }

        private void HideTemp()
        {
            if (!showingTemp)
                return;
            showingTemp = false;
            base.Text = "";
            base.PasswordChar = passwordChar;
            base.ForeColor = fore;
        }
    }

    /// <summary>
    /// The skinned entry box of the login form: a bordered box with DefaultImage on the left and a
    /// text entry beside it that shows DefaultText while it is empty. MaxDropDownItem is the most
    /// rows its drop-down may show; the program gives it no items, so no drop-down is shown.
    /// </summary>
    public class CustomComboBox : UserControl
    {
        private const int ImageWidth = 35;

        private readonly TextBoxEx textBox;
        private Image defaultImage;
        private int maxDropDownItem = 8;

        public CustomComboBox()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.White;
            textBox = new TextBoxEx();
            textBox.BorderStyle = BorderStyle.None;
            textBox.Fore = Color.Black;
            textBox.TextChanged += (s, e) => OnTextChanged(e);
            Controls.Add(textBox);
            Size = new Size(244, 33);
            LayoutText();
        }

        public Image DefaultImage
        {
            get { return defaultImage; }
            set
            {
                defaultImage = value;
                Invalidate();
            }
        }

        public string DefaultText
        {
            get { return textBox.TempText; }
            set { textBox.TempText = value; }
        }

        public int MaxDropDownItem
        {
            get { return maxDropDownItem; }
            set { maxDropDownItem = Math.Max(0, value); }
        }

        public override string Text
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        public new bool Focus()
        {
            return textBox.Focus();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            textBox.Focus();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutText();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (defaultImage != null)
            {
                int w = Math.Min(defaultImage.Width, ImageWidth - 8);
                int h = Math.Min(defaultImage.Height, Height - 4);
                e.Graphics.DrawImage(defaultImage, (ImageWidth - w) / 2, (Height - h) / 2, w, h);
            }
            using (Pen pen = new Pen(Color.FromArgb(171, 173, 179)))
                e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
        }

        private void LayoutText()
        {
            if (textBox == null)
                return;
            textBox.SetBounds(ImageWidth, Math.Max(0, (Height - textBox.Height) / 2), Math.Max(0, Width - ImageWidth - 9), textBox.Height);
        }
    }

    /// <summary>
    /// The skinned message box: shows a plain MessageBox.
    /// </summary>
    public static class MessageBoxEx
    {
        public static DialogResult Show(string text)
        {
            return MessageBox.Show(text);
        }

        public static DialogResult Show(string text, string caption)
        {
            return MessageBox.Show(text, caption);
        }
    }
}
