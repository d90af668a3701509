namespace LiveSupport.Forms
{
    partial class SendMailForm
    {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SendMailForm));
            this.lblSendTo = new System.Windows.Forms.Label();
            this.tbSendTo = new System.Windows.Forms.TextBox();
            this.tbSubject = new System.Windows.Forms.TextBox();
            this.lblSubject = new System.Windows.Forms.Label();
            this.lblBody = new System.Windows.Forms.Label();
            this.tbBody = new System.Windows.Forms.TextBox();
            this.cmdSend = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdStartNow = new System.Windows.Forms.Button();
            this.tbFromAddress = new System.Windows.Forms.TextBox();
            this.lblFromAddress = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblSendTo
            // 
            this.lblSendTo.Location = new System.Drawing.Point(12, 8);
            this.lblSendTo.Name = "lblSendTo";
            this.lblSendTo.Size = new System.Drawing.Size(71, 18);
            this.lblSendTo.TabIndex = 0;
            this.lblSendTo.Text = "To:";
            this.lblSendTo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbSendTo
            // 
            this.tbSendTo.Location = new System.Drawing.Point(71, 8);
            this.tbSendTo.Name = "tbSendTo";
            this.tbSendTo.Size = new System.Drawing.Size(156, 21);
            this.tbSendTo.TabIndex = 1;
            // 
            // tbSubject
            // 
            this.tbSubject.Location = new System.Drawing.Point(71, 56);
            this.tbSubject.Name = "tbSubject";
            this.tbSubject.Size = new System.Drawing.Size(337, 21);
            this.tbSubject.TabIndex = 4;
            // 
            // lblSubject
            // 
            this.lblSubject.Location = new System.Drawing.Point(12, 56);
            this.lblSubject.Name = "lblSubject";
            this.lblSubject.Size = new System.Drawing.Size(71, 18);
            this.lblSubject.TabIndex = 2;
            this.lblSubject.Text = "Subject:";
            this.lblSubject.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblBody
            // 
            this.lblBody.Location = new System.Drawing.Point(12, 79);
            this.lblBody.Name = "lblBody";
            this.lblBody.Size = new System.Drawing.Size(71, 18);
            this.lblBody.TabIndex = 4;
            this.lblBody.Text = "Body:";
            this.lblBody.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbBody
            // 
            this.tbBody.Location = new System.Drawing.Point(71, 80);
            this.tbBody.Multiline = true;
            this.tbBody.Name = "tbBody";
            this.tbBody.Size = new System.Drawing.Size(337, 110);
            this.tbBody.TabIndex = 5;
            // 
            // cmdSend
            // 
            this.cmdSend.Location = new System.Drawing.Point(117, 196);
            this.cmdSend.Name = "cmdSend";
            this.cmdSend.Size = new System.Drawing.Size(75, 21);
            this.cmdSend.TabIndex = 6;
            this.cmdSend.Text = "Send";
            this.cmdSend.UseVisualStyleBackColor = true;
            this.cmdSend.Click += new System.EventHandler(this.cmdSend_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Location = new System.Drawing.Point(228, 196);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 21);
            this.cmdCancel.TabIndex = 7;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdStartNow
            // 
            this.cmdStartNow.Image = global::LiveSupport.Properties.Resources.mail;
            this.cmdStartNow.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.cmdStartNow.Location = new System.Drawing.Point(251, 30);
            this.cmdStartNow.Name = "cmdStartNow";
            this.cmdStartNow.Size = new System.Drawing.Size(157, 21);
            this.cmdStartNow.TabIndex = 3;
            this.cmdStartNow.Text = "Open in mail program";
            this.cmdStartNow.UseVisualStyleBackColor = true;
            this.cmdStartNow.Click += new System.EventHandler(this.cmdStartNow_Click);
            // 
            // tbFromAddress
            // 
            this.tbFromAddress.Location = new System.Drawing.Point(71, 32);
            this.tbFromAddress.Name = "tbFromAddress";
            this.tbFromAddress.Size = new System.Drawing.Size(156, 21);
            this.tbFromAddress.TabIndex = 2;
            // 
            // lblFromAddress
            // 
            this.lblFromAddress.Location = new System.Drawing.Point(12, 32);
            this.lblFromAddress.Name = "lblFromAddress";
            this.lblFromAddress.Size = new System.Drawing.Size(71, 18);
            this.lblFromAddress.TabIndex = 8;
            this.lblFromAddress.Text = "From:";
            this.lblFromAddress.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // SendMailForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(424, 246);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdSend);
            this.Controls.Add(this.tbBody);
            this.Controls.Add(this.lblBody);
            this.Controls.Add(this.tbSubject);
            this.Controls.Add(this.lblSubject);
            this.Controls.Add(this.cmdStartNow);
            this.Controls.Add(this.tbFromAddress);
            this.Controls.Add(this.tbSendTo);
            this.Controls.Add(this.lblFromAddress);
            this.Controls.Add(this.lblSendTo);
            this.Name = "SendMailForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Send Mail";
            this.Load += new System.EventHandler(this.SendMailForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.TextBox tbBody;
        private System.Windows.Forms.Label lblSendTo;
        private System.Windows.Forms.Label lblSubject;
        private System.Windows.Forms.Label lblBody;
        private System.Windows.Forms.Label lblFromAddress;
        private System.Windows.Forms.TextBox tbFromAddress;
        private System.Windows.Forms.Button cmdSend;
        private System.Windows.Forms.TextBox tbSendTo;
        private System.Windows.Forms.TextBox tbSubject;
        private System.Windows.Forms.Button cmdStartNow;
    }
}
