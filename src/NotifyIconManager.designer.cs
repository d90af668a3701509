#pragma warning disable 1591

namespace LiveSupport
{
    public class NotifyIconManager : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ToolStripMenuItem offlineMenuItem;
        private System.Windows.Forms.ToolStripMenuItem busyMenuItem;
        private System.Windows.Forms.ToolStripMenuItem secondToggleMenuItem;
        private System.Windows.Forms.ToolStripMenuItem awayMenuItem;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        public string ExitMessage;
        public string ExitTitle;
        private System.Windows.Forms.ToolStripMenuItem exitMenuItem;
        public string LogoffMessage;
        public string LogoffTitle;
        private System.Windows.Forms.ToolStripMenuItem logoffMenuItem;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ToolStripMenuItem onlineMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showHideMenuItem;
        private System.Windows.Forms.ToolStripMenuItem firstToggleMenuItem;
        private System.Windows.Forms.ToolStripSeparator exitSeparator;
        private System.Windows.Forms.ToolStripSeparator statusSeparator;
        private System.Windows.Forms.ToolStripMenuItem topMostMenuItem;

        public event System.EventHandler BalloonTipButtonClicked;

        public event System.EventHandler BalloonTipClicked;

        public NotifyIconManager()
        {
            this.ExitMessage = AppResources.ResourceStrings.GetString(71758);
            this.ExitTitle = AppResources.ResourceStrings.GetString(71830);
            this.LogoffMessage = AppResources.ResourceStrings.GetString(71842);
            this.LogoffTitle = AppResources.ResourceStrings.GetString(71912);
            initialOpacity = 0.2;
            fadeDuration = 2000;
            fadeStepRatio = 0.05;
            InitializeComponent();
            Localizer.Instance.Register(this);
        }

        private void NotifyForm_Click(object sender, System.EventArgs e)
        {
            if (BalloonTipClicked != null) BalloonTipClicked(this, e);
        }

        private void NotifyForm_HideEvent(object sender, System.EventArgs e)
        {
            this.HideBalloonTip();
        }

        private bool hasPendingCustomer;
        private double initialOpacity;
        private double fadeDuration;
        private double fadeStepRatio;

        private void AppClient_AllEvent(string eventName, string data, object arg1, object arg2, object arg3)
        {
            if (eventName == AppResources.ResourceStrings.GetString(71930) && MyApp.AppClient.MyInfo.PrivateProperties[AppResources.ResourceStrings.GetString(71946)] == AppResources.ResourceStrings.GetString(71978)) this.HideBalloonTip();
            if (eventName == AppResources.ResourceStrings.GetString(71990))
            {
                bool pending = false;
                foreach (ChatCustomer customer in MyApp.AppClient.Customers)
                    if (!LiveSupport.Forms.IgnoreForm.IsIgnore(customer) && customer.Status == AppResources.ResourceStrings.GetString(72010))
                    {
                        pending = true;
                        break;
                    }
                if (hasPendingCustomer != pending)
                {
                    hasPendingCustomer = pending;
                    if (!pending) notifyIcon.Icon = MyApp.MainForm.Icon;
                    else UpdateInviteIcon();
                }
            }
        }

        private void offlineMenuItem_Click(object sender, System.EventArgs e)
        {
            MyApp.AppClient.SetOnlineStatus(AppResources.ResourceStrings.GetString(72022));
        }

        private void busyMenuItem_Click(object sender, System.EventArgs e)
        {
            MyApp.AppClient.SetOnlineStatus(AppResources.ResourceStrings.GetString(72052));
        }

        private void secondToggleMenuItem_Click(object sender, System.EventArgs e)
        {
            if (MyApp.AppClient.MyInfo.PrivateProperties[AppResources.ResourceStrings.GetString(72064)] == AppResources.ResourceStrings.GetString(72096)) MyApp.AppClient.SetPrivateProperty(AppResources.ResourceStrings.GetString(72108), AppResources.ResourceStrings.GetString(72140));
            else MyApp.AppClient.SetPrivateProperty(AppResources.ResourceStrings.GetString(72154), AppResources.ResourceStrings.GetString(72186));
        }

        private void awayMenuItem_Click(object sender, System.EventArgs e)
        {
            MyApp.AppClient.SetOnlineStatus(AppResources.ResourceStrings.GetString(72198));
        }

        private void NotifyFormButton_Click(object sender, System.EventArgs e)
        {
            if (BalloonTipButtonClicked != null) BalloonTipButtonClicked(this, e);
        }

        private bool balloonVisible;

        private void contextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            topMostMenuItem.Checked = MyApp.MainForm.TopMost;
            ChatUser myInfo = MyApp.AppClient.MyInfo;
            if (myInfo != null)
            {
                onlineMenuItem.Checked = offlineMenuItem.Checked = busyMenuItem.Checked = awayMenuItem.Checked = false;
                if (myInfo.AppearOffline) offlineMenuItem.Checked = true;
                else if (myInfo.OnlineStatus == AppResources.ResourceStrings.GetString(72210)) onlineMenuItem.Checked = true;
                else if (myInfo.OnlineStatus == AppResources.ResourceStrings.GetString(72226)) busyMenuItem.Checked = true;
                else if (myInfo.OnlineStatus == AppResources.ResourceStrings.GetString(72238)) awayMenuItem.Checked = true;
                firstToggleMenuItem.Checked = !AppResources.ResourceStrings.GetString(72250).Equals(MyApp.AppClient.MyInfo.PrivateProperties[AppResources.ResourceStrings.GetString(72262)]);
                secondToggleMenuItem.Checked = !AppResources.ResourceStrings.GetString(72290).Equals(MyApp.AppClient.MyInfo.PrivateProperties[AppResources.ResourceStrings.GetString(72302)]);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private System.Drawing.Icon inviteIcon;

        private void UpdateInviteIcon()
        {
            // Made once: each GetHicon makes a native icon handle that nothing destroys.
            if (inviteIcon == null) inviteIcon = System.Drawing.Icon.FromHandle(LiveSupport.Properties.Resources.invite.GetHicon());
            if (hasPendingCustomer) notifyIcon.Icon = inviteIcon;
        }

        private void exitMenuItem_Click(object sender, System.EventArgs e)
        {
            if (MyApp.Confirm((MyApp.MainForm.Visible ? MyApp.MainForm : null), this.ExitMessage, this.ExitTitle)) MyApp.MainForm.CloseAndExit();
        }

        public void HideBalloonTip()
        {
            if (notifyForm != null && balloonVisible)
            {
                notifyForm.Left = -System.Math.Abs(notifyForm.Left);
                notifyForm.Top = -System.Math.Abs(notifyForm.Top);
                balloonVisible = false;
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.showHideMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.topMostMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.firstToggleMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.secondToggleMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.onlineMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.busyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.awayMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.offlineMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.logoffMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();

            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showHideMenuItem,
            this.topMostMenuItem,
            this.firstToggleMenuItem,
            this.secondToggleMenuItem,
            this.statusSeparator,
            this.onlineMenuItem,
            this.busyMenuItem,
            this.awayMenuItem,
            this.offlineMenuItem,
            this.exitSeparator,
            this.logoffMenuItem,
            this.exitMenuItem});
            this.contextMenu.Name = AppResources.ResourceStrings.GetString(72334);
            this.contextMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.contextMenu.Size = new System.Drawing.Size(166, 258);
            this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_Opening);

            this.showHideMenuItem.Name = AppResources.ResourceStrings.GetString(72372);
            this.showHideMenuItem.Size = new System.Drawing.Size(165, 22);
            this.showHideMenuItem.Text = AppResources.ResourceStrings.GetString(72440);
            this.showHideMenuItem.Click += new System.EventHandler(this.showHideMenuItem_Click);

            this.topMostMenuItem.Name = AppResources.ResourceStrings.GetString(72460);
            this.topMostMenuItem.Size = new System.Drawing.Size(165, 22);
            this.topMostMenuItem.Text = AppResources.ResourceStrings.GetString(72512);
            this.topMostMenuItem.Click += new System.EventHandler(this.topMostMenuItem_Click);

            this.firstToggleMenuItem.Name = AppResources.ResourceStrings.GetString(72520);
            this.firstToggleMenuItem.Size = new System.Drawing.Size(165, 22);
            this.firstToggleMenuItem.Text = AppResources.ResourceStrings.GetString(72578);
            this.firstToggleMenuItem.Click += new System.EventHandler(this.firstToggleMenuItem_Click);

            this.secondToggleMenuItem.Name = AppResources.ResourceStrings.GetString(72590);
            this.secondToggleMenuItem.Size = new System.Drawing.Size(165, 22);
            this.secondToggleMenuItem.Text = AppResources.ResourceStrings.GetString(72652);
            this.secondToggleMenuItem.Click += new System.EventHandler(this.secondToggleMenuItem_Click);

            this.statusSeparator.Name = AppResources.ResourceStrings.GetString(72664);
            this.statusSeparator.Size = new System.Drawing.Size(162, 6);

            this.onlineMenuItem.Name = AppResources.ResourceStrings.GetString(72704);
            this.onlineMenuItem.Size = new System.Drawing.Size(165, 22);
            this.onlineMenuItem.Text = AppResources.ResourceStrings.GetString(72752);
            this.onlineMenuItem.Click += new System.EventHandler(this.onlineMenuItem_Click);

            this.busyMenuItem.Name = AppResources.ResourceStrings.GetString(72760);
            this.busyMenuItem.Size = new System.Drawing.Size(165, 22);
            this.busyMenuItem.Text = AppResources.ResourceStrings.GetString(72806);
            this.busyMenuItem.Click += new System.EventHandler(this.busyMenuItem_Click);

            this.awayMenuItem.Name = AppResources.ResourceStrings.GetString(72814);
            this.awayMenuItem.Size = new System.Drawing.Size(165, 22);
            this.awayMenuItem.Text = AppResources.ResourceStrings.GetString(72860);
            this.awayMenuItem.Click += new System.EventHandler(this.awayMenuItem_Click);

            this.offlineMenuItem.Name = AppResources.ResourceStrings.GetString(72868);
            this.offlineMenuItem.Size = new System.Drawing.Size(165, 22);
            this.offlineMenuItem.Text = AppResources.ResourceStrings.GetString(72932);
            this.offlineMenuItem.Click += new System.EventHandler(this.offlineMenuItem_Click);

            this.exitSeparator.Name = AppResources.ResourceStrings.GetString(72940);
            this.exitSeparator.Size = new System.Drawing.Size(162, 6);

            this.logoffMenuItem.Name = AppResources.ResourceStrings.GetString(72980);
            this.logoffMenuItem.Size = new System.Drawing.Size(165, 22);
            this.logoffMenuItem.Text = AppResources.ResourceStrings.GetString(73030);
            this.logoffMenuItem.Click += new System.EventHandler(this.logoffMenuItem_Click);

            this.exitMenuItem.Name = AppResources.ResourceStrings.GetString(73038);
            this.exitMenuItem.Size = new System.Drawing.Size(165, 22);
            this.exitMenuItem.Text = AppResources.ResourceStrings.GetString(73084);
            this.exitMenuItem.Click += new System.EventHandler(this.exitMenuItem_Click);

            this.notifyIcon.ContextMenuStrip = this.contextMenu;
            this.notifyIcon.Text = AppResources.ResourceStrings.GetString(73092);
            this.notifyIcon.Visible = true;
            this.notifyIcon.Click += new System.EventHandler(this.notifyIcon_Click);
            this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIcon_DoubleClick);
            this.notifyIcon.MouseDown += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseDown);
            this.notifyIcon.MouseMove += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseMove);
            this.notifyIcon.MouseUp += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseUp);

            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Name = AppResources.ResourceStrings.GetString(73104);
            this.Load += new System.EventHandler(this.NotifyIconManager_Load);
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public void InitIcon()
        {
            notifyIcon.Icon = MyApp.MainForm.Icon;
            MyApp.AppClient.AllEvent += new ChatEventHandler(this.AppClient_AllEvent);
            this.Disposed += new System.EventHandler(this.DetachClientEvents);
            // This form is never shown, so its Load never attaches the toast's disposal.
            this.Disposed += new System.EventHandler(this.NotifyIconManager_Disposed);
        }

        private NotifyForm notifyForm;

        private void EnsureNotifyForm()
        {
            if (notifyForm == null)
            {
                notifyForm = new NotifyForm();
                notifyForm.HideEvent += new System.EventHandler(this.NotifyForm_HideEvent);
                notifyForm.Click += new System.EventHandler(this.NotifyForm_Click);
                notifyForm.Button.Click += new System.EventHandler(this.NotifyFormButton_Click);
                notifyForm.TopMost = true;
                notifyForm.Show();
            }
        }

        private void logoffMenuItem_Click(object sender, System.EventArgs e)
        {
            if (MyApp.Confirm((MyApp.MainForm.Visible ? MyApp.MainForm : null), this.LogoffMessage, this.LogoffTitle))
            {
                MyApp.Logoff = true;
                MyApp.MainForm.CloseAndExit();
            }
        }

        private void notifyIcon_Click(object sender, System.EventArgs e)
        {
        }

        private void notifyIcon_DoubleClick(object sender, System.EventArgs e)
        {
            if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift) MyApp.ShowDebugForm();
            else if (!MyApp.MainForm.Visible)
            {
                MyApp.MainForm.Show();
                if (MyApp.MainForm.WindowState == System.Windows.Forms.FormWindowState.Minimized) MyApp.MainForm.WindowState = System.Windows.Forms.FormWindowState.Normal;
            }
            else MyApp.MainForm.HideToNotifyIcon();
        }

        private void notifyIcon_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
        }

        private void notifyIcon_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
        }

        private void notifyIcon_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
        }

        private void NotifyIconManager_Disposed(object sender, System.EventArgs e)
        {
            if (notifyForm != null) notifyForm.Dispose();
        }

        private void NotifyIconManager_Load(object sender, System.EventArgs e)
        {
            this.Disposed += new System.EventHandler(this.NotifyIconManager_Disposed);
        }

        private void onlineMenuItem_Click(object sender, System.EventArgs e)
        {
            MyApp.AppClient.SetOnlineStatus(AppResources.ResourceStrings.GetString(73142));
        }

        public void ShowBalloonTip(int timeout)
        {
            if (MyApp.AppClient.MyInfo.PrivateProperties[AppResources.ResourceStrings.GetString(73158)] != AppResources.ResourceStrings.GetString(73190))
            {
                this.EnsureNotifyForm();
                notifyForm.Title = NotifyIcon.BalloonTipTitle;
                notifyForm.Message = NotifyIcon.BalloonTipText;
                notifyForm.Button.Hide();
                notifyForm.Invalidate();
                if (!this.balloonVisible)
                {
                    notifyForm.Opacity = initialOpacity;
                    balloonVisible = true;
                    notifyForm.Left = System.Math.Abs(notifyForm.Left);
                    notifyForm.Top = System.Math.Abs(notifyForm.Top);
                    AsyncManager.SetTimeout(System.TimeSpan.FromMilliseconds(fadeDuration * fadeStepRatio), new Callback(FadeInStep));
                }
            }
        }

        public void ShowButton(string text)
        {
            if (notifyForm != null)
            {
                notifyForm.Button.Text = text;
                notifyForm.Button.Show();
            }
        }

        private void showHideMenuItem_Click(object sender, System.EventArgs e)
        {
            if (MyApp.MainForm.Visible) MyApp.MainForm.HideToNotifyIcon();
            else MyApp.MainForm.Show();
        }

        private void firstToggleMenuItem_Click(object sender, System.EventArgs e)
        {
            if (AppResources.ResourceStrings.GetString(73202).Equals(MyApp.AppClient.MyInfo.PrivateProperties[AppResources.ResourceStrings.GetString(73214)])) MyApp.AppClient.SetPrivateProperty(AppResources.ResourceStrings.GetString(73242), AppResources.ResourceStrings.GetString(73270));
            else MyApp.AppClient.SetPrivateProperty(AppResources.ResourceStrings.GetString(73284), AppResources.ResourceStrings.GetString(73312));
        }

        private void topMostMenuItem_Click(object sender, System.EventArgs e)
        {
            MyApp.MainForm.ToggleTopMost();
        }

        private void FadeInStep()
        {
            if (balloonVisible)
            {
                notifyForm.Opacity = System.Math.Min(1, notifyForm.Opacity + 0.1);
                if (notifyForm.Opacity < 1) AsyncManager.SetTimeout(System.TimeSpan.FromMilliseconds(fadeDuration * fadeStepRatio), new Callback(FadeInStep));
            }
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == MainForm.WM_QUERYENDSESSION) m.Result = new System.IntPtr(1);
            else base.WndProc(ref m);
        }

        public System.Windows.Forms.NotifyIcon NotifyIcon
        {
            get { return notifyIcon; }
        }
        private void DetachClientEvents(object sender, System.EventArgs e)
        {
            MyApp.AppClient.AllEvent -= new ChatEventHandler(this.AppClient_AllEvent);
        }
    }
}
