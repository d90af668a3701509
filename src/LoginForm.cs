/*
 * Shows a sign-in dialog that collects a site URL, a logon name and a password. It checks them
 * locally, then calls MyApp.AppService.SupportLogin and turns the integer result into a message or
 * into DialogResult.OK. The constructor builds the controls and pre-fills them from a per-user
 * registry key through LoadLoginSettings. When the "verifyservicestatus" app setting is "1", it
 * also starts a background check that closes the dialog at once if the service reports a session
 * already logged on. The name is kept in the "Host" value and the password in "LogonName",
 * encrypted with DPAPI for the current Windows user and Base64-encoded. Worker-thread results
 * reach the controls only through AsyncManager callbacks.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using CSharpWin;
using Microsoft.Win32;
using mshtml;
using System.Threading;



namespace LiveSupport
{
    public class LoginForm : DialogSkinForm
    {
        public bool AppearOffline
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Message texts read by the status check and by btnLogon_Click; nothing in this class
        /// assigns them.
        /// </summary>
        public string InvalidNotAgent;
        public string InvalidPassword;
        public string InvalidPermission;
        public string InvalidUnknown;
        public string InvalidUrl;
        public string InvalidUsername;
        public string RequirePassword;
        public string RequireUsername;
        public string ServerSideError;
        public string VerifyingServiceStatus;

        /// <summary>
        /// Registry.GetValue and SetValue take this full path, hive included, so every read and
        /// write in this class goes to the same per-user key.
        /// </summary>
        string regpath = "HKEY_CURRENT_USER\\Software\\Mivania\\yuepro\\SaveLogin";
        System.ComponentModel.IContainer components;

        ButtonEx btnLogon;
        CheckBoxEx cbSaveLogin;
        CustomComboBox cbLogonName;
        CustomComboBox cbPasswordFrame;
        BorderPanel borderPanel;
        TextBoxEx tbLogonPassword;
        CustomComboBox cbDomain;


        public LoginForm()
        {
            InitializeComponent();
            cbDomain.DefaultText = "在此输入客服域名...";
            cbLogonName.DefaultText = "在此输入您的登录名...";
            tbLogonPassword.TempText = "在此输入您的登录密码...";
            tbLogonPassword.TempFore = Color.Gray;
            tbLogonPassword.Fore = Color.Black;

            cbSaveLogin.BaseColor = Color.FromArgb(51, 161, 224);
            cbSaveLogin.ForeColor = Color.FromArgb(30, 61, 84);
            Localizer.Instance.Register(this);

            // Runs from the constructor, before the form is shown, which is why the Load handler
            // FormLoaded has nothing to do.
            LoginForm_Load();
        }

        void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LoginForm));
            btnLogon = new ButtonEx();
            cbSaveLogin = new CheckBoxEx();
            cbLogonName = new CustomComboBox();
            cbPasswordFrame = new CustomComboBox();
            borderPanel = new BorderPanel();
            tbLogonPassword = new TextBoxEx();
            cbDomain = new CustomComboBox();
            borderPanel.SuspendLayout();
            SuspendLayout();
            // 
            // btnLogon
            // 
            btnLogon.BackColor = Color.SpringGreen;
            btnLogon.BackgroundImageLayout = ImageLayout.None;
            btnLogon.Font = new Font("SimSun", 10.5F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            btnLogon.ForeColor = Color.White;
            btnLogon.Location = new Point(168, 174);
            btnLogon.Name = "btnLogon";
            btnLogon.Size = new Size(102, 36);
            btnLogon.TabIndex = 5;
            btnLogon.Text = "登录";
            btnLogon.UseVisualStyleBackColor = false;
            btnLogon.Click += new EventHandler(btnLogon_Click);
            // 
            // cbSaveLogin
            // 
            cbSaveLogin.AutoSize = true;
            cbSaveLogin.BackColor = Color.Transparent;
            cbSaveLogin.BaseColor = Color.FromArgb(51, 161, 224);
            cbSaveLogin.ForeColor = Color.FromArgb(30, 61, 84);
            cbSaveLogin.Location = new Point(28, 185);
            cbSaveLogin.Name = "cbSaveLogin";
            cbSaveLogin.Size = new Size(72, 16);
            cbSaveLogin.TabIndex = 30;
            cbSaveLogin.Text = "记住密码";
            cbSaveLogin.UseVisualStyleBackColor = false;
            // 
            // cbLogonName
            // 
            cbLogonName.DefaultImage = ((Image)(resources.GetObject("cbLogonName.DefaultImage")));
            cbLogonName.Location = new Point(26, 78);
            cbLogonName.Name = "cbLogonName";
            cbLogonName.Size = new Size(244, 33);
            cbLogonName.TabIndex = 31;
            // 
            // cbPasswordFrame
            // 
            cbPasswordFrame.DefaultImage = ((Image)(resources.GetObject("cbPasswordFrame.DefaultImage")));
            cbPasswordFrame.Location = new Point(26, 127);
            cbPasswordFrame.MaxDropDownItem = 0;
            cbPasswordFrame.Name = "cbPasswordFrame";
            cbPasswordFrame.Size = new Size(244, 33);
            cbPasswordFrame.TabIndex = 32;
            // 
            // borderPanel
            // 
            borderPanel.BackColor = Color.White;
            borderPanel.Controls.Add(cbDomain);
            borderPanel.Controls.Add(tbLogonPassword);
            borderPanel.Controls.Add(cbPasswordFrame);
            borderPanel.Controls.Add(btnLogon);
            borderPanel.Controls.Add(cbLogonName);
            borderPanel.Controls.Add(cbSaveLogin);
            borderPanel.Dock = DockStyle.Fill;
            borderPanel.Location = new Point(3, 26);
            borderPanel.Name = "borderPanel";
            borderPanel.Size = new Size(291, 236);
            borderPanel.TabIndex = 33;
            // 
            // tbLogonPassword
            // 
            tbLogonPassword.BorderStyle = BorderStyle.None;
            tbLogonPassword.Location = new Point(61, 136);
            tbLogonPassword.Multiline = true;
            tbLogonPassword.Name = "tbLogonPassword";
            tbLogonPassword.PasswordChar = '*';
            tbLogonPassword.Size = new Size(200, 20);
            tbLogonPassword.TabIndex = 33;
            // 
            // cbDomain
            // 
            cbDomain.DefaultImage = ((Image)(resources.GetObject("cbDomain.DefaultImage")));
            cbDomain.Location = new Point(26, 29);
            cbDomain.Name = "cbDomain";
            cbDomain.Size = new Size(244, 33);
            cbDomain.TabIndex = 34;
            // 
            // LoginForm
            // 
            AcceptButton = btnLogon;
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(30, 61, 84);
            BackgroundImageLayout = ImageLayout.None;
            ClientSize = new Size(297, 265);
            Controls.Add(borderPanel);
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "LoginForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "登录";
            Load += new EventHandler(FormLoaded);
            borderPanel.ResumeLayout(false);
            borderPanel.PerformLayout();
            ResumeLayout(false);
        }

        void FormLoaded(object sender, EventArgs e)
        {
        }

        void LoginForm_Load()
        {
            // The domain box gets the current site URL first; LoadLoginSettings may then switch
            // MyApp to a saved URL, but this box is not refilled afterwards.
            cbDomain.Text = MyApp.SiteUrl;

            LoadLoginSettings();

            var formtext = Text;
            // These locals are captured by the lambdas below: the worker writes islogon and
            // threaderr before queuing the callback that reads them.
            Exception threaderr = null;
            var islogon = false;
            HTMLDocumentClass htmlDocument = null;
            if ("1".Equals(ConfigurationManager.AppSettings["verifyservicestatus"]))
            {
                // Keep the form's controls disabled and show the status text in the title while the
                // worker thread checks the service, so no sign-in can start during the check. The
                // form itself stays enabled: a disabled form cannot be shown as a dialog.
                borderPanel.Enabled = false;
                Text = VerifyingServiceStatus;
                new Thread(() =>
                {
                    try
                    {
                        MyApp.AppService.SupportInit();
                        islogon = MyApp.AppService.SupportIsLogon();
                    }
                    catch (Exception ex)
                    {
                        threaderr = ex;
                    } 
                    // The worker thread must return to the UI thread through AsyncManager before it
                    // touches controls, the title or DialogResult; the form's window may not exist yet.
                    AsyncManager.AddCallback(() => 
                    {
                        borderPanel.Enabled = true;
                        Text = formtext;
                        // An already logged-on session closes the dialog with OK without asking
                        // for credentials, while an error only shows a message and leaves the form
                        // usable.
                        if (islogon)
                            DialogResult = DialogResult.OK;
                        else if (threaderr != null)
                            MessageBoxEx.Show(ExpressString.ServiceStatusError + threaderr, MyApp.AppService.Url);
                        Activate();
                        cbLogonName.Focus();
                    });
                }).Start();
            }
            else
                AsyncManager.AddCallback(ActivateAndFocus);
            // The new document is held only by the local variable.
            AsyncManager.AddCallback(() => htmlDocument = new HTMLDocumentClass());
        }

        void btnLogon_Click(object sender, EventArgs e)
        {
            string siteUrl = cbDomain.Text.Trim();
            try {
                if (siteUrl.ToLower().StartsWith("http") && !siteUrl.ToLower().StartsWith("http://") && !siteUrl.ToLower().StartsWith("https://"))
                {
                    throw new Exception(InvalidUrl);
                }
                MyApp.SetSiteUrl(siteUrl);
            }catch {
                MessageBoxEx.Show(InvalidUrl, MyApp.AppService.Url);
                return;
            }
           
             
            string userName = cbLogonName.Text.Trim();
            if (userName.Length == 0)
            {
                MessageBoxEx.Show(Properties.Resources.PleaseLogin);
                cbLogonName.Focus();
                return;
            }

            // Unlike the URL and the name, the password is not trimmed, so surrounding spaces are
            // sent as typed.
            string password = tbLogonPassword.Text;
            if (password.Length == 0)
            {
                MessageBoxEx.Show(RequirePassword);
                tbLogonPassword.Focus();
                return;
            }

            int code;
            try
            {
                code = MyApp.AppService.SupportLogin(userName, password);
            }
            catch (Exception ex)
            {
                // ServerSideError is used as a format string with the exception as its {0}
                // argument.
                MessageBoxEx.Show(string.Format(ServerSideError, ex), MyApp.AppService.Url);
                return;
            }

            // Codes 2 to 5 show their own message and return, and 0 completes the login; 1 and any
            // other value fall through to the InvalidUnknown message.
            switch (code)
            {
                case 1: // Failure
                    break;

                case 2: // InvalidUsername
                    MessageBoxEx.Show(InvalidUsername);
                    return;

                case 3: // InvalidPassword
                    MessageBoxEx.Show(InvalidPassword);
                    return;

                case 4: // InvalidNotAgent
                    MessageBoxEx.Show(InvalidNotAgent);
                    return;

                case 5: // InvalidPermission
                    MessageBoxEx.Show(InvalidPermission);
                    return;

                case 0: // Success
                    if (cbSaveLogin.Checked)
                    {
                        SaveLoginSettings();
                    }
                    else
                    {
                        //如果原账户为记住登录状态，则清空登录信息
                        string regUserName = (string)Registry.GetValue(regpath, "Host", "");
                        // The stored entries are cleared only when the remembered name ("Host")
                        // equals the current name box text.
                        if (regUserName == cbLogonName.Text)
                        {
                            clearsUser();
                        }

                    }          
                    DialogResult = DialogResult.OK;
                    return;
            }
            MessageBoxEx.Show(InvalidUnknown);

        }

        /// <summary>
        /// Blanks four values under the key; with "Host" empty, LoadLoginSettings leaves the save
        /// box unchecked on the next start.
        /// </summary>
        void clearsUser()
        {
            Microsoft.Win32.Registry.SetValue(regpath, "Host", "");
            Microsoft.Win32.Registry.SetValue(regpath, "LogonName", "");
            Microsoft.Win32.Registry.SetValue(regpath, "password", "");
            Microsoft.Win32.Registry.SetValue(regpath, "DomainName", "");

        }    


        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void LoadLoginSettings()
        {
            string savedName = (string)Registry.GetValue(regpath, "Host", "");
            string savedPassword = UnprotectSetting((string)Registry.GetValue(regpath, "LogonName", ""));
            // Both the name and the decrypted password must be non-empty; for example, a saved
            // name "agent" with an empty "LogonName" fills the name box but leaves the box
            // unchecked and the password empty.
            cbSaveLogin.Checked = !string.IsNullOrEmpty(savedName) && !string.IsNullOrEmpty(savedPassword);
            cbLogonName.Text = savedName;
            tbLogonPassword.Text = savedPassword;
            if (cbSaveLogin.Checked)
            {
                // The saved site URL is applied only when the save box came out checked, and a
                // SetSiteUrl failure is ignored so the form still opens.
                string siteUrl = (string)Registry.GetValue(regpath, "IxtefenUrl", "");
                if (!string.IsNullOrEmpty(siteUrl))
                {
                    try
                    {
                        MyApp.SetSiteUrl(siteUrl);
                    }
                    catch { }
                }
            }  
        } 

        void SaveLoginSettings()
        {
            Microsoft.Win32.Registry.SetValue(regpath, "Host", cbLogonName.Text);
            Microsoft.Win32.Registry.SetValue(regpath, "LogonName", ProtectSetting(tbLogonPassword.Text));
        }

        static string ProtectSetting(string value)
        {
            // A null value is stored as the encryption of an empty string; CurrentUser scope means
            // only the same Windows user can decrypt it.
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(value ?? ""), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        static string UnprotectSetting(string stored)
        {
            // A missing registry value comes back as the "" default and is returned unchanged.
            if (string.IsNullOrEmpty(stored))
                return stored;
            try
            {
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch (FormatException)
            {
                // A value that is not valid Base64, or that DPAPI cannot decrypt, is returned as
                // it is and used as the password text.
                return stored;
            }
            catch (CryptographicException)
            {
                return stored;
            }
        }


        /// <summary>
        /// Queued in place of the service check when "verifyservicestatus" is not "1".
        /// </summary>
        void ActivateAndFocus()
        {
            Activate();
            cbLogonName.Focus();
        }
    }
}
