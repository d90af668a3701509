/*
 * Builds a grid of clickable images when the control loads at run time; design mode skips this.
 * Each name from SuffixLookup.SuffixTable.LoadLabels becomes a 20x20 PictureBox, fetched
 * asynchronously from the emot folder under MyApp.BaseUrl. Clicking an image stores its relative
 * path in SelectedUrl and then raises ImageSelected, so handlers should read SelectedUrl inside
 * the event.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LiveSupport
{
    public class EmotionPanel : UserControl
    {
        public event EventHandler ImageSelected;
        public EmotionPanel()
        {
            InitializeComponent();
            Localizer.Instance.Register(this);
        }

        private void AddIcon(int i,string img)
        {
            string url = MyApp.BaseUrl + "/uploadfile/emot/" + img;
            PictureBox pb = new PictureBox();
            pb.BackColor = Color.Transparent;
            this.Controls.Add(pb);
            // The grid has eight icons per row on a 24-pixel pitch with a 10-pixel margin. For
            // example, index 10 lands in column 2, row 1, giving Left 58 and Top 34.
            pb.Left = i % 8 * 24 + 10;
            pb.Top = i / 8 * 24 + 10;
            pb.SizeMode = PictureBoxSizeMode.Zoom;
            pb.Width = 20; pb.Height = 20;
            pb.LoadAsync(url);
            // Each icon has its own captured counter, so it is retried at most ten times after its
            // first failed load.
            int errtime = 0;
            pb.LoadCompleted += delegate(object sender, AsyncCompletedEventArgs e)
            {
                if (e.Error != null)
                {
                    errtime++;
                    if (errtime <= 10)
                        pb.LoadAsync(url);
                }
            };
            pb.Click += delegate(object s, EventArgs e)
            {
                // The path is stored before the event is raised, so handlers see the newly clicked
                // icon.
                selectedUrl = "emot/" + img;
                if (ImageSelected != null)
                    ImageSelected(this, EventArgs.Empty);
            };
        }
        private void EmotionPanel_Load(object sender, EventArgs e)
        {
            if(!MyUtility.IsDesignMode(this))
            {
                string[] imgs = SuffixLookup.SuffixTable.LoadLabels();
                for (int i = 0; i < imgs.Length; i++)
                {
                    AddIcon(i, imgs[i]);
                }
            }

        }

        private System.ComponentModel.IContainer components = null;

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
            this.SuspendLayout();
            this.BackColor = Color.Transparent;
            this.Name = AppResources.ResourceStrings.GetString(48586);
            this.Size = new Size(337, 234);
            this.Load += new EventHandler(this.EmotionPanel_Load);
            this.ResumeLayout(false);
        }

        private string selectedUrl;
        public string SelectedUrl { get { return selectedUrl; } }

 

    }
}
