/*
 * Shows an address box with Open and Cancel buttons above a panel that holds a web browser only
 * between CoStart and CoStop. The address is kept in _url, so it can be set through Url, CoUpdate,
 * Open or Enter before a browser exists, and CoStart then opens it. Once the browser is running,
 * each of these paths navigates it. Completed navigations write the address back to the box and
 * raise UrlChanged when it differs from _url. Cancel only raises CancelCoBrowse; stopping is left
 * to the caller's CoStop.
 */
using System;
using System.Windows.Forms;
namespace LiveSupport.Controls
{
    public class CoBrowseCtrl : UserControl
    {
        string _url;
        WebBrowser _wb;
        private Button _stop;
        private Button _go;
        private System.ComponentModel.IContainer components;
        private GroupBox _urlBox;
        private Panel _wbBox;
        private TextBox _edtUrl;
        public event EventHandler CancelCoBrowse
        {
            add { _cancelCoBrowse += value; }
            remove { _cancelCoBrowse -= value; }
        }
        EventHandler _cancelCoBrowse;
        public event EventHandler UrlChanged
        {
            add { _urlChanged += value; }
            remove { _urlChanged -= value; }
        }
        EventHandler _urlChanged;
        public CoBrowseCtrl()
        {
            InitializeComponent();
            Localizer.Instance.Register(this);
        }
        void wb_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            // Only a navigation whose address equals the browser's current address updates the box
            // and _url; any other is ignored.
            if (_wb.Url == e.Url)
            {
                string url = e.Url.ToString();
                _edtUrl.Text = url;
                // An address first set through Url and then reached unchanged raises nothing,
                // because the setter already stored it in _url.
                if (_url != url)
                {
                    _url = url;
                    if (_urlChanged != null) _urlChanged(this, e);
                }
            }
        }
        void btnGo_Click(object sender, EventArgs e)
        {
            // Before CoStart there is no browser: the typed address is kept for CoStart to open.
            if (_wb == null) Url = _edtUrl.Text;
            else _wb.Navigate(_edtUrl.Text);
        }
        void btnStop_Click(object sender, EventArgs e)
        {
            if (_cancelCoBrowse != null) _cancelCoBrowse(this, e);
        }
        /// <summary>
        /// Creates the browser once, so calling again while it exists does nothing; it opens the
        /// stored address if there is one.
        /// </summary>
        public void CoStart()
        {
            if (_wb == null)
            {
                _wb = new WebBrowser();
                _wb.Navigated += new WebBrowserNavigatedEventHandler(wb_Navigated);
                _wb.Dock = DockStyle.Fill;
                _wbBox.Controls.Add(_wb);
                if (!string.IsNullOrEmpty(_url))
                {
                    _wb.Navigate(_url);
                }
            }
        }
        /// <summary>
        /// _url is kept, so a later CoStart reopens the last address known here.
        /// </summary>
        public void CoStop()
        {
            if (_wb != null)
            {
                _wb.Dispose();
                _wb = null;
            }
        }
        /// <summary>
        /// Takes the same path as assigning Url: an unchanged address does nothing, otherwise the
        /// box updates and a running browser navigates.
        /// </summary>
        public void CoUpdate(string url)
        {
            Url = url;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this._urlBox = new System.Windows.Forms.GroupBox();
            this._go = new System.Windows.Forms.Button();
            this._edtUrl = new System.Windows.Forms.TextBox();
            this._wbBox = new System.Windows.Forms.Panel();
            this._stop = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // _urlBox
            this._urlBox.Controls.Add(this._stop);
            this._urlBox.Controls.Add(this._go);
            this._urlBox.Controls.Add(this._edtUrl);
            this._urlBox.Dock = System.Windows.Forms.DockStyle.Top;
            this._urlBox.Location = new System.Drawing.Point(0, 0);
            this._urlBox.Name = "_urlBox";
            this._urlBox.Size = new System.Drawing.Size(645, 56);
            this._urlBox.TabIndex = 0;
            this._urlBox.TabStop = false;
            this._urlBox.Text = "URL";
            // _go
            this._go.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._go.Location = new System.Drawing.Point(489, 31);
            this._go.Name = "_go";
            this._go.Size = new System.Drawing.Size(75, 21);
            this._go.TabIndex = 2;
            this._go.Text = "Open";
            this._go.UseVisualStyleBackColor = true;
            this._go.Click += new System.EventHandler(this.btnGo_Click);
            // _edtUrl
            this._edtUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._edtUrl.Location = new System.Drawing.Point(6, 32);
            this._edtUrl.Name = "_edtUrl";
            this._edtUrl.Size = new System.Drawing.Size(477, 21);
            this._edtUrl.TabIndex = 1;
            this._edtUrl.KeyDown += new System.Windows.Forms.KeyEventHandler(this.edtUrl_KeyDown);
            // _wbBox
            this._wbBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._wbBox.Location = new System.Drawing.Point(0, 56);
            this._wbBox.Name = "_wbBox";
            this._wbBox.Padding = new System.Windows.Forms.Padding(4);
            this._wbBox.Size = new System.Drawing.Size(645, 366);
            this._wbBox.TabIndex = 1;
            // _stop
            this._stop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._stop.Location = new System.Drawing.Point(567, 31);
            this._stop.Name = "_stop";
            this._stop.Size = new System.Drawing.Size(75, 21);
            this._stop.TabIndex = 3;
            this._stop.Text = "Cancel";
            this._stop.UseVisualStyleBackColor = true;
            this._stop.Click += new System.EventHandler(this.btnStop_Click);
            // CoBrowseCtrl
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.Controls.Add(this._wbBox);
            this.Controls.Add(this._urlBox);
            this.Name = "CoBrowseCtrl";
            this.Size = new System.Drawing.Size(645, 422);
            this._urlBox.ResumeLayout(false);
            this._urlBox.PerformLayout();
            this.ResumeLayout(false);

        }

        private void edtUrl_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the address box works like the Open button.
            if (e.KeyCode == Keys.Return) btnGo_Click(sender, e);
        }
        public string Url
        {
            set
            {
                // Since wb_Navigated also updates _url, assigning the page already shown neither
                // navigates nor changes the box.
                if (_url != value)
                {
                    _url = value;
                    _edtUrl.Text = value;
                    if (_wb != null)
                    {
                        _wb.Navigate(_url);
                    }
                }
            }
            get
            {
                // While browsing is active, this returns the browser's current address, which can
                // differ from the last value assigned. Until its first navigation completes the
                // browser has none, and the last value assigned is returned.
                if (_wb != null && _wb.Url != null) return _wb.Url.ToString();
                return _url;
            }
        }
    }
}
