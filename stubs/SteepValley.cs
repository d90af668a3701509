// Stand-in for the SteepValley themed controls library: XPTaskBox as a plain Panel that paints a
// header strip (icon and header text) above its body, with only the members this program calls.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SteepValley.Windows.Forms.ThemedControls
{
    /// <summary>
    /// The look of a task box.
    /// </summary>
    public enum ThemeStyle
    {
        OfficeXP,
        Basic
    }

    /// <summary>
    /// The colours, fonts and chevron images a task box is painted with.
    /// </summary>
    public class ThemeFormat
    {
        private Color bodyColor;
        private Font bodyFont;
        private Color bodyTextColor;
        private Color borderColor;
        private Bitmap chevronDown;
        private Bitmap chevronDownHighlight;
        private Bitmap chevronUp;
        private Bitmap chevronUpHighlight;
        private Font headerFont;
        private Color headerTextColor;
        private Color headerTextHighlightColor;
        private Color leftHeaderColor;
        private Color rightHeaderColor;

        internal event EventHandler Changed;

        public Color BodyColor { get { return bodyColor; } set { bodyColor = value; OnChanged(); } }
        public Font BodyFont { get { return bodyFont; } set { bodyFont = value; OnChanged(); } }
        public Color BodyTextColor { get { return bodyTextColor; } set { bodyTextColor = value; OnChanged(); } }
        public Color BorderColor { get { return borderColor; } set { borderColor = value; OnChanged(); } }
        public Bitmap ChevronDown { get { return chevronDown; } set { chevronDown = value; OnChanged(); } }
        public Bitmap ChevronDownHighlight { get { return chevronDownHighlight; } set { chevronDownHighlight = value; OnChanged(); } }
        public Bitmap ChevronUp { get { return chevronUp; } set { chevronUp = value; OnChanged(); } }
        public Bitmap ChevronUpHighlight { get { return chevronUpHighlight; } set { chevronUpHighlight = value; OnChanged(); } }
        public Font HeaderFont { get { return headerFont; } set { headerFont = value; OnChanged(); } }
        public Color HeaderTextColor { get { return headerTextColor; } set { headerTextColor = value; OnChanged(); } }
        public Color HeaderTextHighlightColor { get { return headerTextHighlightColor; } set { headerTextHighlightColor = value; OnChanged(); } }
        public Color LeftHeaderColor { get { return leftHeaderColor; } set { leftHeaderColor = value; OnChanged(); } }
        public Color RightHeaderColor { get { return rightHeaderColor; } set { rightHeaderColor = value; OnChanged(); } }

        internal void Apply(ThemeStyle style)
        {
            if (style == ThemeStyle.OfficeXP)
            {
                bodyColor = Color.FromArgb(214, 223, 247);
                bodyTextColor = Color.FromArgb(33, 93, 198);
                borderColor = Color.White;
                headerTextColor = Color.FromArgb(33, 93, 198);
                headerTextHighlightColor = Color.FromArgb(66, 142, 255);
                leftHeaderColor = Color.White;
                rightHeaderColor = Color.FromArgb(198, 211, 247);
            }
            else
            {
                bodyColor = Color.FromArgb(240, 241, 245);
                bodyTextColor = SystemColors.ControlText;
                borderColor = Color.White;
                headerTextColor = SystemColors.ControlText;
                headerTextHighlightColor = SystemColors.GrayText;
                leftHeaderColor = Color.White;
                rightHeaderColor = Color.FromArgb(216, 217, 226);
            }
            bodyFont = SystemFonts.DefaultFont;
            headerFont = new Font(SystemFonts.DefaultFont, FontStyle.Bold);
            OnChanged();
        }

        private void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A panel with a header strip at its top showing Icon and HeaderText; the body below it is
    /// filled with the theme's body colour. Callers place the children below the header themselves.
    /// </summary>
    public class XPTaskBox : Panel
    {
        private const int HeaderHeight = 32;
        private const int IconSize = 16;

        private readonly ThemeFormat themeFormat = new ThemeFormat();
        private ThemeStyle theme = ThemeStyle.OfficeXP;
        private string headerText = "";
        private Icon icon;

        public XPTaskBox()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.SupportsTransparentBackColor, true);
            themeFormat.Apply(theme);
            themeFormat.Changed += (s, e) => Invalidate();
        }

        public string HeaderText
        {
            get { return headerText; }
            set
            {
                headerText = value ?? "";
                Invalidate();
            }
        }

        public Icon Icon
        {
            get { return icon; }
            set
            {
                icon = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Setting the theme resets ThemeFormat to that theme's colours and fonts.
        /// </summary>
        public ThemeStyle Theme
        {
            get { return theme; }
            set
            {
                theme = value;
                themeFormat.Apply(value);
            }
        }

        public ThemeFormat ThemeFormat
        {
            get { return themeFormat; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            int width = Math.Max(1, Width);
            Rectangle header = new Rectangle(0, 0, width, HeaderHeight);
            Rectangle body = new Rectangle(0, HeaderHeight, width, Math.Max(0, Height - HeaderHeight));

            using (LinearGradientBrush brush = new LinearGradientBrush(header, themeFormat.LeftHeaderColor, themeFormat.RightHeaderColor, LinearGradientMode.Horizontal))
                g.FillRectangle(brush, header);
            if (body.Height > 0)
            {
                using (SolidBrush brush = new SolidBrush(themeFormat.BodyColor))
                    g.FillRectangle(brush, body);
                using (Pen pen = new Pen(themeFormat.BorderColor))
                    g.DrawRectangle(pen, 0, HeaderHeight, width - 1, body.Height - 1);
            }

            int textLeft = 8;
            if (icon != null)
            {
                g.DrawIcon(icon, new Rectangle(8, (HeaderHeight - IconSize) / 2, IconSize, IconSize));
                textLeft += IconSize + 6;
            }
            if (headerText.Length > 0)
            {
                Rectangle textRect = new Rectangle(textLeft, 0, Math.Max(0, width - textLeft - 4), HeaderHeight);
                TextRenderer.DrawText(g, headerText, themeFormat.HeaderFont ?? Font, textRect, themeFormat.HeaderTextColor,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
            }
        }
    }
}
