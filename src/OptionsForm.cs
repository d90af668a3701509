/*
 * Lets the current user edit their settings. Load copies values from MyApp.AppClient.MyInfo into
 * the controls and snapshots the private properties into oldProperties. The combo box switches one
 * shared set of controls between two mode groups, which are kept in oldProperties under the
 * "AppClient.AcceptMode." and "AppClient.InviteMode." prefixes, with shownMode recording which
 * group the controls hold. OK checks the home URL by fetching it, then writes the general settings
 * and every mode key to AppClient, and sets DialogResult.
 */
using CSharpWin;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace LiveSupport
{
    public class OptionsForm : DialogSkinForm
    {
        /// <summary>
        /// Load adds these two texts as combo items in this order, so index 0 means the accept
        /// prefix and index 1 the invite prefix throughout the form.
        /// </summary>
        public string AutoAcceptItem;
        public string AutoInviteItem;
        private Button btnOk;
        private CheckBox cb_p_broadcastVisitorsCount;
        private CheckBox cb_p_responseAlertPanelVisible;
        private CheckBox cb_p_showMessageApplyfor;
        private CheckBox cb_p_showMessageConnect;
        private CheckBox cb_p_showMessageStarted;
        private CheckBox cb_p_userPushEnabled;
        private ComboBox comAutoMode;
        private IContainer components;
        private HtmlBox htmlBox;
        /// <summary>
        /// Format string whose {0} is filled with the resolved absolute URL, not the text as typed.
        /// </summary>
        public string InvalidUrl;
        private Label label_p_homeURL;
        private Label label_p_softPhoneSize;
        private Label label_p_title;
        private Label label_p_userPushDelay;
        private Label label_p_userPushHtml;
        private Label label_p_userPushText;
        private Label label_p_userPushURL;
        private Label label_p_weight;
        /// <summary>
        /// -1 before the first selection, then the combo index whose values the mode controls
        /// currently show.
        /// </summary>
        private int shownMode;
        private NumericUpDown numElapsedSeconds;
        private TabControl tabcontrol;
        private TabPage tabPage_p_connection;
        private TabPage tabPage_p_property_lang;
        private TabPage tabPage_p_settings;
        private TextBox txt_p_homeURL;
        private TextBox txt_p_softPhoneSize;
        private TextBox txt_p_title;
        private TextBox txt_p_userPushText;
        private TextBox txt_p_userPushURL;
        /// <summary>
        /// Working copy of the private properties; mode edits collect here and reach AppClient only
        /// when OK succeeds.
        /// </summary>
        private NameValueCollection oldProperties;

        public OptionsForm()
        {
            AutoAcceptItem = "自动接受";
            AutoInviteItem = "自动邀请";
            InvalidUrl =
                "提示：【{0}】 \r\n不是网页地址，请 修改成网页地址。\r\n如果确定是网页地址，请刷新网页或检出网络设置！";
            this.shownMode = -1;
            this.oldProperties = new NameValueCollection();
            InitializeComponent();
            Localizer.Instance.Register(this);
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            string txt = this.txt_p_homeURL.Text.Trim();
            string baseURL = txt;
            // The home URL is made absolute only for the reachability check; the saved value below
            // is the trimmed text as typed.
            if (!(txt.ToLower().StartsWith("http://") || txt.ToLower().StartsWith("https://")))
            {
                if (txt.StartsWith("/"))
                {
                    txt = MyApp.BaseUrl.Substring(0,
                                                 MyApp.BaseUrl.IndexOf("/", MyApp.BaseUrl.IndexOf("://") + 4)) + txt;
                }
                else
                {
                    txt = MyApp.BaseUrl + txt;
                }
            }
            // An empty field skips the check, so the home URL can be cleared.
            if ((baseURL != "") && !IsWeb(txt))
            {
                MyApp.Alert(this, string.Format(this.InvalidUrl, txt), "提示");
                // Returning before DialogResult is set keeps the dialog open with nothing saved.
                return;
            }
            MyApp.AppClient.SetPrivateProperty("p_userPushText", this.htmlBox.HTMLContent);
            MyApp.AppClient.SetPrivateProperty("p_userPushTextPlain", this.htmlBox.TextContent);
            // Only the home URL is a public property; everything else on this form is private.
            MyApp.AppClient.SetPublicProperty("p_homeURL", this.txt_p_homeURL.Text.Trim());
            MyApp.AppClient.SetPrivateProperty("p_softPhoneSize", this.txt_p_softPhoneSize.Text.Trim());
            // bool.ToString gives "True" or "False", which is the capitalised text Load compares
            // against.
            MyApp.AppClient.SetPrivateProperty("p_showMessageApplyfor", this.cb_p_showMessageApplyfor.Checked.ToString());
            MyApp.AppClient.SetPrivateProperty("p_showMessageConnect",
                                               this.cb_p_showMessageConnect.Checked.ToString());
            MyApp.AppClient.SetPrivateProperty("p_showMessageStarted",
                                               this.cb_p_showMessageStarted.Checked.ToString());
            MyApp.AppClient.SetPrivateProperty("p_responseAlertPanelVisible",
                                               this.cb_p_responseAlertPanelVisible.Checked.ToString());
            // The controls still hold unsaved edits for the shown mode, so they are copied into
            // oldProperties before the loop below sends the values.
            if (this.shownMode == 0)
            {
                this.SetNewProperty("AppClient.AcceptMode.");
            }
            if (this.shownMode == 1)
            {
                this.SetNewProperty("AppClient.InviteMode.");
            }
            // Only mode-prefixed keys are sent, for both modes, whether or not they changed; the
            // other snapshot keys are not written back.
            foreach (string str in this.oldProperties.AllKeys)
            {
                if (str.StartsWith("AppClient.AcceptMode.") || str.StartsWith("AppClient.InviteMode."))
                {
                    MyApp.AppClient.SetPrivateProperty(str, this.oldProperties[str]);
                }
            }
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Returns true only if a response arrives without an exception. A malformed URL, a network
        /// failure or an HTTP error status (which WebRequest raises as WebException) gives false.
        /// The call blocks until the server answers or the request times out.
        /// </summary>
        private static bool IsWeb(string url)
        {
            try
            {
                using (WebResponse response = WebRequest.Create(url).GetResponse())
                {
                    using (response.GetResponseStream())
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// shownMode is the mode whose values are still in the controls, so they must be saved under
        /// its prefix before shownMode changes and the new mode is loaded.
        /// </summary>
        private void comAutoMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.shownMode == 0)
            {
                this.SetNewProperty("AppClient.AcceptMode.");
            }
            if (this.shownMode == 1)
            {
                this.SetNewProperty("AppClient.InviteMode.");
            }
            // shownMode starts at -1, so the first selection made in Load saves nothing and only loads
            // the accept mode.
            this.shownMode = this.comAutoMode.SelectedIndex;
            if (this.shownMode == 0)
            {
                this.InitSettings("AppClient.AcceptMode.");
            }
            if (this.shownMode == 1)
            {
                this.InitSettings("AppClient.InviteMode.");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// numElapsedSeconds keeps its default minimum of 0 and gets a maximum of 1000.
        /// tabPage_p_property_lang has no controls and is removed in Load.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof (OptionsForm));
            this.label_p_userPushHtml = new Label();
            this.btnOk = new Button();
            this.label_p_homeURL = new Label();
            this.txt_p_homeURL = new TextBox();
            this.cb_p_showMessageStarted = new CheckBox();
            this.cb_p_showMessageConnect = new CheckBox();
            this.txt_p_softPhoneSize = new TextBox();
            this.label_p_softPhoneSize = new Label();
            this.cb_p_showMessageApplyfor = new CheckBox();
            this.tabcontrol = new TabControl();
            this.tabPage_p_settings = new TabPage();
            this.cb_p_responseAlertPanelVisible = new CheckBox();
            this.htmlBox = new HtmlBox();
            this.tabPage_p_property_lang = new TabPage();
            this.tabPage_p_connection = new TabPage();
            this.cb_p_broadcastVisitorsCount = new CheckBox();
            this.cb_p_userPushEnabled = new CheckBox();
            this.txt_p_userPushURL = new TextBox();
            this.label_p_userPushURL = new Label();
            this.txt_p_userPushText = new TextBox();
            this.label_p_userPushText = new Label();
            this.txt_p_title = new TextBox();
            this.label_p_title = new Label();
            this.label_p_weight = new Label();
            this.numElapsedSeconds = new NumericUpDown();
            this.label_p_userPushDelay = new Label();
            this.comAutoMode = new ComboBox();
            this.tabcontrol.SuspendLayout();
            this.tabPage_p_settings.SuspendLayout();
            this.tabPage_p_connection.SuspendLayout();
            ((ISupportInitialize) (this.numElapsedSeconds)).BeginInit();
            base.SuspendLayout();
            this.label_p_userPushHtml.ForeColor = Color.Black;
            this.label_p_userPushHtml.Location = new Point(3, 87);
            this.label_p_userPushHtml.Name = "label_p_userPushHtml";
            this.label_p_userPushHtml.Size = new Size(398, 18);
            this.label_p_userPushHtml.TabIndex = 1;
            this.label_p_userPushHtml.Text = "默认邀请提示:";
            this.label_p_userPushHtml.TextAlign = ContentAlignment.MiddleLeft;
            this.btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOk.ForeColor = Color.Black;
            this.btnOk.Location = new Point(349, 500);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 21);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "确定(&O)";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            this.label_p_homeURL.ForeColor = Color.Black;
            this.label_p_homeURL.Location = new Point(3, 3);
            this.label_p_homeURL.Name = "label_p_homeURL";
            this.label_p_homeURL.Size = new Size(398, 18);
            this.label_p_homeURL.TabIndex = 4;
            this.label_p_homeURL.Text = "首页URL:";
            this.label_p_homeURL.TextAlign = ContentAlignment.MiddleLeft;
            this.txt_p_homeURL.Location = new Point(3, 24);
            this.txt_p_homeURL.Name = "txt_p_homeURL";
            this.txt_p_homeURL.Size = new Size(398, 21);
            this.txt_p_homeURL.TabIndex = 1;
            this.cb_p_showMessageStarted.ForeColor = Color.Black;
            this.cb_p_showMessageStarted.Location = new Point(3, 282);
            this.cb_p_showMessageStarted.Name = "cb_p_showMessageStarted";
            this.cb_p_showMessageStarted.Size = new Size(398, 18);
            this.cb_p_showMessageStarted.TabIndex = 9;
            this.cb_p_showMessageStarted.Text = "显示自动弹出提示";
            this.cb_p_showMessageStarted.UseVisualStyleBackColor = true;
            this.cb_p_showMessageConnect.ForeColor = Color.Black;
            this.cb_p_showMessageConnect.Location = new Point(3, 258);
            this.cb_p_showMessageConnect.Name = "cb_p_showMessageConnect";
            this.cb_p_showMessageConnect.Size = new Size(398, 18);
            this.cb_p_showMessageConnect.TabIndex = 8;
            this.cb_p_showMessageConnect.Text = "显示客服连接提示";
            this.cb_p_showMessageConnect.UseVisualStyleBackColor = true;
            this.txt_p_softPhoneSize.Location = new Point(3, 66);
            this.txt_p_softPhoneSize.Name = "txt_p_softPhoneSize";
            this.txt_p_softPhoneSize.Size = new Size(398, 21);
            this.txt_p_softPhoneSize.TabIndex = 7;
            this.label_p_softPhoneSize.ForeColor = Color.Black;
            this.label_p_softPhoneSize.Location = new Point(3, 45);
            this.label_p_softPhoneSize.Name = "label_p_softPhoneSize";
            this.label_p_softPhoneSize.Size = new Size(398, 18);
            this.label_p_softPhoneSize.TabIndex = 6;
            this.label_p_softPhoneSize.Text = "宽高:";
            this.label_p_softPhoneSize.TextAlign = ContentAlignment.MiddleLeft;
            this.cb_p_showMessageApplyfor.ForeColor = Color.Black;
            this.cb_p_showMessageApplyfor.Location = new Point(3, 234);
            this.cb_p_showMessageApplyfor.Name = "cb_p_showMessageApplyfor";
            this.cb_p_showMessageApplyfor.Size = new Size(398, 18);
            this.cb_p_showMessageApplyfor.TabIndex = 5;
            this.cb_p_showMessageApplyfor.Text = "显示请求接入提示";
            this.cb_p_showMessageApplyfor.UseVisualStyleBackColor = true;
            this.tabcontrol.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tabcontrol.Controls.Add(this.tabPage_p_settings);
            this.tabcontrol.Controls.Add(this.tabPage_p_property_lang);
            this.tabcontrol.Controls.Add(this.tabPage_p_connection);
            this.tabcontrol.Location = new Point(12, 38);
            this.tabcontrol.Name = "tabcontrol";
            this.tabcontrol.SelectedIndex = 0;
            this.tabcontrol.Size = new Size(426, 457);
            this.tabcontrol.TabIndex = 8;
            this.tabPage_p_settings.AutoScroll = true;
            this.tabPage_p_settings.Controls.Add(this.cb_p_responseAlertPanelVisible);
            this.tabPage_p_settings.Controls.Add(this.cb_p_showMessageStarted);
            this.tabPage_p_settings.Controls.Add(this.cb_p_showMessageConnect);
            this.tabPage_p_settings.Controls.Add(this.label_p_homeURL);
            this.tabPage_p_settings.Controls.Add(this.txt_p_softPhoneSize);
            this.tabPage_p_settings.Controls.Add(this.label_p_userPushHtml);
            this.tabPage_p_settings.Controls.Add(this.label_p_softPhoneSize);
            this.tabPage_p_settings.Controls.Add(this.htmlBox);
            this.tabPage_p_settings.Controls.Add(this.cb_p_showMessageApplyfor);
            this.tabPage_p_settings.Controls.Add(this.txt_p_homeURL);
            this.tabPage_p_settings.Location = new Point(4, 0x16);
            this.tabPage_p_settings.Name = "tabPage_p_settings";
            this.tabPage_p_settings.Padding = new Padding(3);
            this.tabPage_p_settings.Size = new Size(0x1a2, 0x1af);
            this.tabPage_p_settings.TabIndex = 0;
            this.tabPage_p_settings.Text = "设置";
            this.tabPage_p_settings.UseVisualStyleBackColor = true;
            this.cb_p_responseAlertPanelVisible.ForeColor = Color.Black;
            this.cb_p_responseAlertPanelVisible.Location = new Point(3, 306);
            this.cb_p_responseAlertPanelVisible.Name = "cb_p_responseAlertPanelVisible";
            this.cb_p_responseAlertPanelVisible.Size = new Size(398, 18);
            this.cb_p_responseAlertPanelVisible.TabIndex = 10;
            this.cb_p_responseAlertPanelVisible.Text = "显示应答仪表盘";
            this.cb_p_responseAlertPanelVisible.UseVisualStyleBackColor = true;
            this.htmlBox.Location = new Point(3, 109);
            this.htmlBox.Name = "htmlBox";
            this.htmlBox.Size = new Size(398, 120);
            this.htmlBox.TabIndex = 2;
            this.tabPage_p_property_lang.Location = new Point(4, 0x16);
            this.tabPage_p_property_lang.Name = "tabPage_p_property_lang";
            this.tabPage_p_property_lang.Size = new Size(0x1a2, 0x1af);
            this.tabPage_p_property_lang.TabIndex = 2;
            this.tabPage_p_property_lang.Text = "语言";
            this.tabPage_p_property_lang.UseVisualStyleBackColor = true;
            this.tabPage_p_connection.AutoScroll = true;
            this.tabPage_p_connection.Controls.Add(this.cb_p_broadcastVisitorsCount);
            this.tabPage_p_connection.Controls.Add(this.cb_p_userPushEnabled);
            this.tabPage_p_connection.Controls.Add(this.txt_p_userPushURL);
            this.tabPage_p_connection.Controls.Add(this.label_p_userPushURL);
            this.tabPage_p_connection.Controls.Add(this.txt_p_userPushText);
            this.tabPage_p_connection.Controls.Add(this.label_p_userPushText);
            this.tabPage_p_connection.Controls.Add(this.txt_p_title);
            this.tabPage_p_connection.Controls.Add(this.label_p_title);
            this.tabPage_p_connection.Controls.Add(this.label_p_weight);
            this.tabPage_p_connection.Controls.Add(this.numElapsedSeconds);
            this.tabPage_p_connection.Controls.Add(this.label_p_userPushDelay);
            this.tabPage_p_connection.Controls.Add(this.comAutoMode);
            this.tabPage_p_connection.Location = new Point(4, 0x16);
            this.tabPage_p_connection.Name = "tabPage_p_connection";
            this.tabPage_p_connection.Padding = new Padding(3);
            this.tabPage_p_connection.Size = new Size(0x1a2, 0x1af);
            this.tabPage_p_connection.TabIndex = 1;
            this.tabPage_p_connection.Text = "连接";
            this.tabPage_p_connection.UseVisualStyleBackColor = true;
            this.cb_p_broadcastVisitorsCount.ForeColor = Color.Black;
            this.cb_p_broadcastVisitorsCount.Location = new Point(6, 283);
            this.cb_p_broadcastVisitorsCount.Name = "cb_p_broadcastVisitorsCount";
            this.cb_p_broadcastVisitorsCount.Size = new Size(0x18e, 0x12);
            this.cb_p_broadcastVisitorsCount.TabIndex = 15;
            this.cb_p_broadcastVisitorsCount.Text = "在线访客统计";
            this.cb_p_broadcastVisitorsCount.UseVisualStyleBackColor = true;
            this.cb_p_userPushEnabled.ForeColor = Color.Black;
            this.cb_p_userPushEnabled.Location = new Point(6, 0x103);
            this.cb_p_userPushEnabled.Name = "cb_p_userPushEnabled";
            this.cb_p_userPushEnabled.Size = new Size(0x18e, 0x12);
            this.cb_p_userPushEnabled.TabIndex = 14;
            this.cb_p_userPushEnabled.Text = "显示弹出会话窗口";
            this.cb_p_userPushEnabled.UseVisualStyleBackColor = true;
            this.txt_p_userPushURL.Location = new Point(6, 219);
            this.txt_p_userPushURL.Name = "txt_p_userPushURL";
            this.txt_p_userPushURL.Size = new Size(398, 21);
            this.txt_p_userPushURL.TabIndex = 13;
            this.label_p_userPushURL.ForeColor = Color.Black;
            this.label_p_userPushURL.Location = new Point(6, 198);
            this.label_p_userPushURL.Name = "label_p_userPushURL";
            this.label_p_userPushURL.Size = new Size(406, 18);
            this.label_p_userPushURL.TabIndex = 12;
            this.label_p_userPushURL.Text = "会话窗口模式:";
            this.label_p_userPushURL.TextAlign = ContentAlignment.MiddleLeft;
            this.txt_p_userPushText.Location = new Point(6, 164);
            this.txt_p_userPushText.Name = "txt_p_userPushText";
            this.txt_p_userPushText.Size = new Size(398, 21);
            this.txt_p_userPushText.TabIndex = 11;
            this.label_p_userPushText.ForeColor = Color.Black;
            this.label_p_userPushText.Location = new Point(6, 143);
            this.label_p_userPushText.Name = "label_p_userPushText";
            this.label_p_userPushText.Size = new Size(406, 18);
            this.label_p_userPushText.TabIndex = 10;
            this.label_p_userPushText.Text = "邀请提示:";
            this.label_p_userPushText.TextAlign = ContentAlignment.MiddleLeft;
            this.txt_p_title.Location = new Point(6, 108);
            this.txt_p_title.Name = "txt_p_title";
            this.txt_p_title.Size = new Size(398, 21);
            this.txt_p_title.TabIndex = 9;
            this.label_p_title.ForeColor = Color.Black;
            this.label_p_title.Location = new Point(6, 87);
            this.label_p_title.Name = "label_p_title";
            this.label_p_title.Size = new Size(406, 18);
            this.label_p_title.TabIndex = 8;
            this.label_p_title.Text = "应答提示:";
            this.label_p_title.TextAlign = ContentAlignment.MiddleLeft;
            this.label_p_weight.ForeColor = Color.Black;
            this.label_p_weight.Location = new Point(0x86, 0x36);
            this.label_p_weight.Name = "label_p_weight";
            this.label_p_weight.Size = new Size(0x55, 0x12);
            this.label_p_weight.TabIndex = 7;
            this.label_p_weight.Text = "接单权重:";
            this.label_p_weight.TextAlign = ContentAlignment.MiddleLeft;
            this.numElapsedSeconds.Location = new Point(8, 0x33);
            this.numElapsedSeconds.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.numElapsedSeconds.Name = "numElapsedSeconds";
            this.numElapsedSeconds.Size = new Size(120, 0x15);
            this.numElapsedSeconds.TabIndex = 6;
            this.label_p_userPushDelay.ForeColor = Color.Black;
            this.label_p_userPushDelay.Location = new Point(6, 0x1d);
            this.label_p_userPushDelay.Name = "label_p_userPushDelay";
            this.label_p_userPushDelay.Size = new Size(406, 18);
            this.label_p_userPushDelay.TabIndex = 5;
            this.label_p_userPushDelay.Text = "弹出间隔:";
            this.label_p_userPushDelay.TextAlign = ContentAlignment.MiddleLeft;
            this.comAutoMode.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comAutoMode.FormattingEnabled = true;
            this.comAutoMode.Location = new Point(6, 6);
            this.comAutoMode.Name = "comAutoMode";
            this.comAutoMode.Size = new Size(406, 20);
            this.comAutoMode.TabIndex = 0;
            this.comAutoMode.SelectedIndexChanged += new EventHandler(this.comAutoMode_SelectedIndexChanged);
            base.ClientSize = new Size(450, 0x215);
            base.Controls.Add(this.tabcontrol);
            base.Controls.Add(this.btnOk);
            base.Icon = (Icon) resources.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "OptionsForm";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "属性设置";
            base.Load += new EventHandler(this.OptionsForm_Load);
            this.tabcontrol.ResumeLayout(false);
            this.tabPage_p_settings.ResumeLayout(false);
            this.tabPage_p_settings.PerformLayout();
            this.tabPage_p_connection.ResumeLayout(false);
            this.tabPage_p_connection.PerformLayout();
            ((ISupportInitialize) (this.numElapsedSeconds)).EndInit();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// This reads and writes the same suffixes as SetNewProperty. The pairs must stay matched,
        /// including UrlMatch with txt_p_userPushURL.
        /// </summary>
        private void InitSettings(string key)
        {
            string str = this.oldProperties[key + "ElapsedSeconds"];
            if (string.IsNullOrEmpty(str))
            {
                // A missing interval shows as 0, which leaves the queue's timed rule off.
                str = "0";
            }
            // This throws on non-numeric text, and on values outside numElapsedSeconds's range of 0 to 1000.
            this.numElapsedSeconds.Value = int.Parse(str);
            // A missing key gives null, which a TextBox shows as empty.
            this.txt_p_title.Text = this.oldProperties[key + "TextMatch"];
            this.txt_p_userPushText.Text = this.oldProperties[key + "UserPushText"];
            this.txt_p_userPushURL.Text = this.oldProperties[key + "UrlMatch"];
            // Flags are stored in lower case, as the queue compares them, so only the exact text
            // "true" reads as checked.
            this.cb_p_userPushEnabled.Checked = "true".Equals(this.oldProperties[key + "Enabled"]);
            this.cb_p_broadcastVisitorsCount.Checked = "true".Equals(this.oldProperties[key + "VisitorOnly"]);
        }

        /// <summary>
        /// The order matters. oldProperties must be filled before SelectedIndex is set, because
        /// that assignment raises SelectedIndexChanged, which loads the accept mode from
        /// oldProperties.
        /// </summary>
        private void OptionsForm_Load(object sender, EventArgs e)
        {
            this.htmlBox.HTMLContent = MyApp.AppClient.MyInfo.PrivateProperties["p_userPushText"];
            this.txt_p_homeURL.Text = MyApp.AppClient.MyInfo.PublicProperties["p_homeURL"];
            this.txt_p_softPhoneSize.Text = MyApp.AppClient.MyInfo.PrivateProperties["p_softPhoneSize"];
            // A missing key is null and leaves the box unchecked.
            this.cb_p_showMessageApplyfor.Checked = "True".Equals(MyApp.AppClient.MyInfo.PrivateProperties["p_showMessageApplyfor"]);
            this.cb_p_showMessageConnect.Checked = "True".Equals(MyApp.AppClient.MyInfo.PrivateProperties["p_showMessageConnect"]);
            this.cb_p_responseAlertPanelVisible.Checked = "True".Equals(MyApp.AppClient.MyInfo.PrivateProperties["p_responseAlertPanelVisible"]);
            this.cb_p_showMessageStarted.Checked = "True".Equals(MyApp.AppClient.MyInfo.PrivateProperties["p_showMessageStarted"]);
            // The copy constructor copies the entries, so mode edits do not change MyInfo until OK
            // sends them.
            this.oldProperties = new NameValueCollection(MyApp.AppClient.MyInfo.PrivateProperties);
            this.comAutoMode.Items.Add(this.AutoAcceptItem);
            this.comAutoMode.Items.Add(this.AutoInviteItem);
            this.comAutoMode.SelectedIndex = 0;
            // Mode settings are editable only by administrators; a hidden TabPage still shows its
            // tab, so the page is removed.
            if (!MyApp.AppClient.MyInfo.IsAdmin)
            {
                this.tabcontrol.TabPages.Remove(this.tabPage_p_connection);
            }
            // The language page is removed for every user.
            this.tabcontrol.TabPages.Remove(this.tabPage_p_property_lang);
        }

        /// <summary>
        /// Writes only into oldProperties. Closing the form without OK discards these values.
        /// </summary>
        private void SetNewProperty(string key)
        {
            // The interval is in whole seconds, because numElapsedSeconds has no decimal places.
            this.oldProperties[key + "ElapsedSeconds"] = Convert.ToInt32(this.numElapsedSeconds.Value).ToString();
            this.oldProperties[key + "TextMatch"] = this.txt_p_title.Text;
            this.oldProperties[key + "UserPushText"] = this.txt_p_userPushText.Text;
            this.oldProperties[key + "UrlMatch"] = this.txt_p_userPushURL.Text;
            this.oldProperties[key + "Enabled"] = this.cb_p_userPushEnabled.Checked.ToString().ToLower();
            this.oldProperties[key + "VisitorOnly"] = this.cb_p_broadcastVisitorsCount.Checked.ToString().ToLower();
        }

        /// <summary>
        /// Takes the tab position as text; any value other than "0", "1" or "2" leaves the
        /// selection unchanged.
        /// </summary>
        public void SetTabPageIndex(string index)
        {
            if (index == "0")
            {
                this.tabcontrol.SelectedTab = this.tabPage_p_settings;
            }
            if (index == "1")
            {
                this.tabcontrol.SelectedTab = this.tabPage_p_property_lang;
            }
            if (index == "2")
            {
                this.tabcontrol.SelectedTab = this.tabPage_p_connection;
            }
        }
    }
}
