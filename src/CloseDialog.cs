/*
 * Shows a modal choice between exiting, hiding and cancelling. Each button handler sets
 * DialogResult, which closes the dialog. The exit and hide handlers also raise a flag, which the
 * caller reads through ExitApplication or HideApplication once the dialog returns. Cancel leaves
 * both flags false.
 */
using System;
using System.Windows.Forms;

namespace LiveSupport
{
    public class CloseDialog : CSharpWin.DialogSkinForm
    {
        public CloseDialog()
        {
            InitializeComponent();
            Localizer.Instance.Register(this);
        }

        CSharpWin.ButtonEx exitButton;
        void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;

        }

        CSharpWin.ButtonEx hideButton;
        void exitButton_Click(object sender, EventArgs e)
        {
            exitApplication = true;
            // Exit and hide both return OK, so the result alone cannot tell them apart; callers
            // must check the flags.
            this.DialogResult = DialogResult.OK;
        }

        CSharpWin.ButtonEx cancelButton;
        void hideButton_Click(object sender, EventArgs e)
        {
            hideApplication = true;
            this.DialogResult = DialogResult.OK;
        }
        void CloseDialog_Load(object sender, EventArgs e)
        {
        }
       
        bool hideApplication;
        
        bool exitApplication;

        System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code


        private System.Windows.Forms.Label messageLabel;

        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CloseDialog));
            this.exitButton = new CSharpWin.ButtonEx();
            this.hideButton = new CSharpWin.ButtonEx();
            this.cancelButton = new CSharpWin.ButtonEx();
            this.messageLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            this.exitButton.ForeColor = System.Drawing.Color.White;
            this.exitButton.Location = new System.Drawing.Point(49, 81);
            this.exitButton.Name = AppResources.ResourceStrings.GetString(48614);
            this.exitButton.Size = new System.Drawing.Size(75, 23);
            this.exitButton.TabIndex = 2;
            this.exitButton.Text = AppResources.ResourceStrings.GetString(48638);
            this.exitButton.UseVisualStyleBackColor = false;
            this.exitButton.Click += new System.EventHandler(this.exitButton_Click);
            this.hideButton.ForeColor = System.Drawing.Color.White;
            this.hideButton.Location = new System.Drawing.Point(130, 81);
            this.hideButton.Name = AppResources.ResourceStrings.GetString(48650);
            this.hideButton.Size = new System.Drawing.Size(75, 23);
            this.hideButton.TabIndex = 3;
            this.hideButton.Text = AppResources.ResourceStrings.GetString(48674);
            this.hideButton.UseVisualStyleBackColor = true;
            this.hideButton.Click += new System.EventHandler(this.hideButton_Click);
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.ForeColor = System.Drawing.Color.White;
            this.cancelButton.Location = new System.Drawing.Point(211, 81);
            this.cancelButton.Name = AppResources.ResourceStrings.GetString(48686);
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = AppResources.ResourceStrings.GetString(48714);
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            this.messageLabel.AutoSize = true;
            this.messageLabel.Font = new System.Drawing.Font(AppResources.ResourceStrings.GetString(48730), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.messageLabel.Location = new System.Drawing.Point(57, 46);
            this.messageLabel.Name = AppResources.ResourceStrings.GetString(48774);
            this.messageLabel.Size = new System.Drawing.Size(193, 15);
            this.messageLabel.TabIndex = 0;
            this.messageLabel.Text = AppResources.ResourceStrings.GetString(48790);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(347, 147);
            this.ControlBox = false;
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.hideButton);
            this.Controls.Add(this.exitButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject(AppResources.ResourceStrings.GetString(48862))));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = AppResources.ResourceStrings.GetString(48886);
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = AppResources.ResourceStrings.GetString(48912);
            this.Load += new System.EventHandler(this.CloseDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// These are only meaningful after the dialog closes. Both stay false on cancel, including
        /// Escape, since CancelButton is the cancel button.
        /// </summary>
        public bool ExitApplication { get { return exitApplication; } }
        public bool HideApplication { get { return hideApplication; } }
    }
}
