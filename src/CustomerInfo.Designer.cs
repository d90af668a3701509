namespace LiveSupport
{
	public partial class CustomerInfo : global::System.Windows.Forms.UserControl
	{
		private ChatCustomer customer;

		private SupportSession session;

		private global::System.Windows.Forms.TextBox browserTextBox;

		private global::System.Windows.Forms.Button btnMore;

		private global::System.Windows.Forms.TextBox cityTextBox;

		private global::System.ComponentModel.IContainer components;

		private global::System.Windows.Forms.TextBox countryTextBox;

		private global::System.Windows.Forms.TextBox cultureTextBox;

		private global::System.Windows.Forms.TextBox customDataTextBox;

		private global::System.Windows.Forms.TextBox departmentTextBox;

		private global::System.Windows.Forms.TextBox emailTextBox;

		private global::System.Windows.Forms.TextBox ipAddressTextBox;

		private global::System.Windows.Forms.Label label3;

		private global::System.Windows.Forms.Label label15;

		private global::System.Windows.Forms.Label label4;

		private global::System.Windows.Forms.Label label2;

		private global::System.Windows.Forms.Label label5;

		private global::System.Windows.Forms.Label label9;

		private global::System.Windows.Forms.Label label10;

		private global::System.Windows.Forms.Label label16;

		private global::System.Windows.Forms.Label label11;

		private global::System.Windows.Forms.Label label12;

		private global::System.Windows.Forms.Label label1;

		private global::System.Windows.Forms.Label label8;

		private global::System.Windows.Forms.Label label14;

		private global::System.Windows.Forms.Label label6;

		private global::System.Windows.Forms.Label label13;

		private global::System.Windows.Forms.Label label7;

		private global::System.Windows.Forms.TextBox nameTextBox;

		private global::System.Windows.Forms.TextBox agentTextBox;

		private global::System.Windows.Forms.TextBox platformTextBox;

		private global::System.Windows.Forms.TextBox questionTextBox;

		private global::System.Windows.Forms.TextBox referrerTextBox;

		private global::System.Windows.Forms.TextBox statusTextBox;

		private global::System.Windows.Forms.TextBox durationTextBox;

		private global::System.Windows.Forms.TextBox urlTextBox;

		private void InitializeComponent()
		{
			this.durationTextBox = new global::System.Windows.Forms.TextBox();
			this.label15 = new global::System.Windows.Forms.Label();
			this.referrerTextBox = new global::System.Windows.Forms.TextBox();
			this.label14 = new global::System.Windows.Forms.Label();
			this.urlTextBox = new global::System.Windows.Forms.TextBox();
			this.label9 = new global::System.Windows.Forms.Label();
			this.cultureTextBox = new global::System.Windows.Forms.TextBox();
			this.label10 = new global::System.Windows.Forms.Label();
			this.ipAddressTextBox = new global::System.Windows.Forms.TextBox();
			this.label11 = new global::System.Windows.Forms.Label();
			this.countryTextBox = new global::System.Windows.Forms.TextBox();
			this.label12 = new global::System.Windows.Forms.Label();
			this.cityTextBox = new global::System.Windows.Forms.TextBox();
			this.platformTextBox = new global::System.Windows.Forms.TextBox();
			this.label5 = new global::System.Windows.Forms.Label();
			this.browserTextBox = new global::System.Windows.Forms.TextBox();
			this.label2 = new global::System.Windows.Forms.Label();
			this.emailTextBox = new global::System.Windows.Forms.TextBox();
			this.label4 = new global::System.Windows.Forms.Label();
			this.questionTextBox = new global::System.Windows.Forms.TextBox();
			this.label6 = new global::System.Windows.Forms.Label();
			this.label3 = new global::System.Windows.Forms.Label();
			this.nameTextBox = new global::System.Windows.Forms.TextBox();
			this.label1 = new global::System.Windows.Forms.Label();
			this.statusTextBox = new global::System.Windows.Forms.TextBox();
			this.label8 = new global::System.Windows.Forms.Label();
			this.agentTextBox = new global::System.Windows.Forms.TextBox();
			this.label13 = new global::System.Windows.Forms.Label();
			this.label16 = new global::System.Windows.Forms.Label();
			this.departmentTextBox = new global::System.Windows.Forms.TextBox();
			this.btnMore = new global::System.Windows.Forms.Button();
			this.label7 = new global::System.Windows.Forms.Label();
			this.customDataTextBox = new global::System.Windows.Forms.TextBox();
			this.SuspendLayout();
			this.durationTextBox.Location = new global::System.Drawing.Point(71, 319);
			this.durationTextBox.Name = "textBox23";
			this.durationTextBox.Size = new global::System.Drawing.Size(123, 21);
			this.durationTextBox.TabIndex = 31;
			this.durationTextBox.Text = "";
			this.label15.Location = new global::System.Drawing.Point(0, 325);
			this.label15.Name = "label15";
			this.label15.Size = new global::System.Drawing.Size(71, 12);
			this.label15.TabIndex = 15;
			this.label15.Text = "Duration";
			this.label15.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;
			this.referrerTextBox.Location = new global::System.Drawing.Point(71, 301);
			this.referrerTextBox.Multiline = true;
			this.referrerTextBox.Name = "textBox21";
			this.referrerTextBox.Size = new global::System.Drawing.Size(123, 18);
			this.referrerTextBox.TabIndex = 30;
			this.referrerTextBox.Text = "";
			this.label14.Location = new global::System.Drawing.Point(0, 304);
			this.label14.Name = "label14";
			this.label14.Size = new global::System.Drawing.Size(71, 12);
			this.label14.TabIndex = 14;
			this.label14.Text = "Referrer";
			this.label14.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;
			this.urlTextBox.Location = new global::System.Drawing.Point(71, 280);
			this.urlTextBox.Name = "textBox20";
			this.urlTextBox.Size = new global::System.Drawing.Size(123, 21);
			this.urlTextBox.TabIndex = 29;
			this.urlTextBox.Text = "";
			this.label9.Location = new global::System.Drawing.Point(0, 199);
			this.label9.Name = "label9";
			this.label9.Size = new global::System.Drawing.Size(71, 12);
			this.label9.TabIndex = 9;
			this.label9.Text = "Culture";
			this.label9.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;
			this.cultureTextBox.Location = new global::System.Drawing.Point(71, 196);
			this.cultureTextBox.Name = "textBox17";
			this.cultureTextBox.Size = new global::System.Drawing.Size(123, 21);
			this.cultureTextBox.TabIndex = 25;
			this.cultureTextBox.Text = "";
			this.label10.Location = new global::System.Drawing.Point(0, 220);
			this.label10.Name = "label10";
			this.label10.Size = new global::System.Drawing.Size(71, 12);
			this.label10.TabIndex = 10;
			this.label10.Text = "IPAddress";
			this.label10.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;
			this.ipAddressTextBox.Location = new global::System.Drawing.Point(71, 217);
			this.ipAddressTextBox.Name = "textBox16";
			this.ipAddressTextBox.Size = new global::System.Drawing.Size(123, 21);
			this.ipAddressTextBox.TabIndex = 26;
			this.ipAddressTextBox.Text = "";
			this.label11.Location = new global::System.Drawing.Point(0, 241);
			this.label11.Name = "label11";
			this.label11.Size = new global::System.Drawing.Size(71, 12);
			this.label11.TabIndex = 11;
			this.label11.Text = "Country";
			this.label11.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;
			this.countryTextBox.Location = new global::System.Drawing.Point(71, 238);
			this.countryTextBox.Name = "textBox15";
			this.countryTextBox.Size = new global::System.Drawing.Size(123, 21);
			this.countryTextBox.TabIndex = 27;
			this.countryTextBox.Text = "";
			this.label12.Location = new global::System.Drawing.Point(0, 262);
			this.label12.Name = "label12";
			this.label12.Size = new global::System.Drawing.Size(71, 12);
			this.label12.TabIndex = 12;
			this.label12.Text = "City";
			this.label12.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;
			this.cityTextBox.Location = new global::System.Drawing.Point(71, 259);
			this.cityTextBox.Name = "textBox14";
			this.cityTextBox.Size = new global::System.Drawing.Size(123, 21);
			this.cityTextBox.TabIndex = 28;
			this.cityTextBox.Text = "";
			this.platformTextBox.Location = new global::System.Drawing.Point(71, 154);
			this.platformTextBox.Name = "textBox13";
			this.platformTextBox.Size = new global::System.Drawing.Size(123, 21);
			this.platformTextBox.TabIndex = 23;
			this.platformTextBox.Text = "";
			this.label5.Location = new global::System.Drawing.Point(0, 178);
			this.label5.Name = "label5";
			this.label5.Size = new global::System.Drawing.Size(71, 12);
			this.label5.TabIndex = 8;
			this.label5.Text = "Browser";
			this.label5.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;
			this.browserTextBox.Location = new global::System.Drawing.Point(71, 175);
			this.browserTextBox.Name = "textBox12";
			this.browserTextBox.Size = new global::System.Drawing.Size(123, 21);
			this.browserTextBox.TabIndex = 24;
			this.browserTextBox.Text = "";
			this.label2.Location = new global::System.Drawing.Point(0, 157);
			this.label2.Name = "label2";
			this.label2.Size = new global::System.Drawing.Size(71, 12);
			this.label2.TabIndex = 7;
			this.label2.Text = "Platform";
			this.label2.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;
			this.emailTextBox.Location = new global::System.Drawing.Point(71, 133);
			this.emailTextBox.Name = "textBox11";
			this.emailTextBox.Size = new global::System.Drawing.Size(123, 21);
			this.emailTextBox.TabIndex = 22;
			this.emailTextBox.Text = "";
			this.label4.Location = new global::System.Drawing.Point(0, 136);
			this.label4.Name = "label4";
			this.label4.Size = new global::System.Drawing.Size(71, 12);
			this.label4.TabIndex = 6;
			this.label4.Text = "Email";
			this.label4.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;
			this.questionTextBox.Location = new global::System.Drawing.Point(71, 91);
			this.questionTextBox.Name = "textBox9";
			this.questionTextBox.Size = new global::System.Drawing.Size(123, 21);
			this.questionTextBox.TabIndex = 20;
			this.questionTextBox.Text = "";
			this.label6.Location = new global::System.Drawing.Point(0, 73);
			this.label6.Name = "label6";
			this.label6.Size = new global::System.Drawing.Size(71, 12);
			this.label6.TabIndex = 3;
			this.label6.Text = "Department";
			this.label6.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;
			this.label3.Location = new global::System.Drawing.Point(0, 10);
			this.label3.Name = "label3";
			this.label3.Size = new global::System.Drawing.Size(71, 12);
			this.label3.TabIndex = 0;
			this.label3.Text = "Name";
			this.label3.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;
			this.nameTextBox.Location = new global::System.Drawing.Point(71, 7);
			this.nameTextBox.Name = "textBox8";
			this.nameTextBox.Size = new global::System.Drawing.Size(123, 21);
			this.nameTextBox.TabIndex = 16;
			this.nameTextBox.Text = "";
			this.label1.Location = new global::System.Drawing.Point(0, 31);
			this.label1.Name = "label1";
			this.label1.Size = new global::System.Drawing.Size(71, 12);
			this.label1.TabIndex = 1;
			this.label1.Text = "Status";
			this.label1.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;
			this.statusTextBox.Location = new global::System.Drawing.Point(71, 28);
			this.statusTextBox.Name = "textBox10";
			this.statusTextBox.Size = new global::System.Drawing.Size(123, 21);
			this.statusTextBox.TabIndex = 17;
			this.statusTextBox.Text = "";
			this.label8.Location = new global::System.Drawing.Point(0, 52);
			this.label8.Name = "label8";
			this.label8.Size = new global::System.Drawing.Size(71, 12);
			this.label8.TabIndex = 2;
			this.label8.Text = "Agent";
			this.label8.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;
			this.agentTextBox.Location = new global::System.Drawing.Point(71, 49);
			this.agentTextBox.Name = "textBox18";
			this.agentTextBox.Size = new global::System.Drawing.Size(123, 21);
			this.agentTextBox.TabIndex = 18;
			this.agentTextBox.Text = "";
			this.label13.Location = new global::System.Drawing.Point(0, 94);
			this.label13.Name = "label13";
			this.label13.Size = new global::System.Drawing.Size(71, 12);
			this.label13.TabIndex = 4;
			this.label13.Text = "Question";
			this.label13.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;
			this.label16.Location = new global::System.Drawing.Point(0, 283);
			this.label16.Name = "label16";
			this.label16.Size = new global::System.Drawing.Size(71, 12);
			this.label16.TabIndex = 13;
			this.label16.Text = "Url";
			this.label16.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;
			this.departmentTextBox.Location = new global::System.Drawing.Point(71, 70);
			this.departmentTextBox.Name = "textBox6";
			this.departmentTextBox.Size = new global::System.Drawing.Size(123, 21);
			this.departmentTextBox.TabIndex = 19;
			this.departmentTextBox.Text = "";
			this.btnMore.BackColor = global::System.Drawing.SystemColors.Control;
			this.btnMore.Image = global::LiveSupport.Properties.Resources.profile;
			this.btnMore.Location = new global::System.Drawing.Point(66, 346);
			this.btnMore.Name = "btnMore";
			this.btnMore.Size = new global::System.Drawing.Size(128, 21);
			this.btnMore.TabIndex = 32;
			this.btnMore.Text = "More Customer Info";
			this.btnMore.TextImageRelation = global::System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.btnMore.UseVisualStyleBackColor = false;
			this.btnMore.Click += new global::System.EventHandler(this.btnMore_Click);
			this.label7.Location = new global::System.Drawing.Point(0, 115);
			this.label7.Name = "label7";
			this.label7.Size = new global::System.Drawing.Size(71, 12);
			this.label7.TabIndex = 5;
			this.label7.Text = "Custom Data";
			this.label7.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;
			this.customDataTextBox.Location = new global::System.Drawing.Point(71, 112);
			this.customDataTextBox.Name = "textBox19";
			this.customDataTextBox.Size = new global::System.Drawing.Size(123, 21);
			this.customDataTextBox.TabIndex = 21;
			this.customDataTextBox.Text = "";
			this.AutoScaleDimensions = new global::System.Drawing.SizeF(6f, 12f);
			this.BackColor = global::System.Drawing.Color.Transparent;
			this.Controls.Add(this.label7);
			this.Controls.Add(this.customDataTextBox);
			this.Controls.Add(this.durationTextBox);
			this.Controls.Add(this.label15);
			this.Controls.Add(this.referrerTextBox);
			this.Controls.Add(this.label14);
			this.Controls.Add(this.urlTextBox);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.cultureTextBox);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.ipAddressTextBox);
			this.Controls.Add(this.label11);
			this.Controls.Add(this.countryTextBox);
			this.Controls.Add(this.label12);
			this.Controls.Add(this.cityTextBox);
			this.Controls.Add(this.platformTextBox);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.browserTextBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.emailTextBox);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.questionTextBox);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.nameTextBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.statusTextBox);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.agentTextBox);
			this.Controls.Add(this.label13);
			this.Controls.Add(this.label16);
			this.Controls.Add(this.departmentTextBox);
			this.Controls.Add(this.btnMore);
			this.Name = "CustomerInfo";
			this.Size = new global::System.Drawing.Size(200, 473);
			this.Load += new global::System.EventHandler(this.CustomerInfo_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public void SetCustomer(ChatCustomer customer)
		{
			this.customer = customer;
			this.UpdateDisplay();
		}

		public void SetSession(SupportSession session)
		{
			this.session = session;
			this.UpdateDisplay();
		}

		private void UpdateDisplay()
		{
			if (this.customer == null)
			{
				this.btnMore.Enabled = false;
				this.nameTextBox.Text = "";
				this.statusTextBox.Text = "";
				this.agentTextBox.Text = "";
				this.departmentTextBox.Text = "";
				this.questionTextBox.Text = "";
				this.emailTextBox.Text = "";
				this.platformTextBox.Text = "";
				this.browserTextBox.Text = "";
				this.cultureTextBox.Text = "";
				this.ipAddressTextBox.Text = "";
				this.countryTextBox.Text = "";
				this.cityTextBox.Text = "";
				this.urlTextBox.Text = "";
				this.referrerTextBox.Text = "";
				this.durationTextBox.Text = "";
				this.customDataTextBox.Text = "";
			}
			else
			{
				CustomerInfo.CustomerDisplayState customerDisplayState = new CustomerInfo.CustomerDisplayState();
				customerDisplayState.owner = this;
				this.btnMore.Enabled = true;
				this.nameTextBox.Text = this.customer.DisplayName;
				this.statusTextBox.Text = MyUtility.GetCustomerStatusText(this.customer.Status);
				this.agentTextBox.Text = this.customer.AgentUserName;
				this.departmentTextBox.Text = this.customer.Department;
				this.emailTextBox.Text = this.customer.Email;
				this.platformTextBox.Text = this.customer.Platform;
				this.browserTextBox.Text = this.customer.Browser;
				this.cultureTextBox.Text = this.customer.Culture;
				if (this.customer.IPAddress == global::AppResources.ResourceStrings.GetString(44044))
				{
					this.ipAddressTextBox.Text = "";
				}
				else
				{
					this.ipAddressTextBox.Text = this.customer.IPAddress;
				}
				customerDisplayState.ipInfo = new IPInfo(this.customer.IPAddress);
				this.countryTextBox.Text = customerDisplayState.ipInfo.Country;
				this.cityTextBox.Text = customerDisplayState.ipInfo.City;
				customerDisplayState.ipInfo.AddUpdateHandler(new global::System.EventHandler(customerDisplayState.OnIpInfoUpdated));
				this.urlTextBox.Text = this.customer.Url;
				this.referrerTextBox.Text = this.customer.Referrer;
				this.customDataTextBox.Text = this.customer.CustomData;
				this.questionTextBox.Text = this.customer.Question;
				global::System.TimeSpan timeSpan = MyApp.GetServerNow() - this.customer.BeginTime;
				this.durationTextBox.Text = timeSpan.Hours.ToString(global::AppResources.ResourceStrings.GetString(44062)) + "h " + timeSpan.Minutes.ToString(global::AppResources.ResourceStrings.GetString(44076)) + "m " + timeSpan.Seconds.ToString(global::AppResources.ResourceStrings.GetString(44090));
			}
			if (this.session != null)
			{
				CustomerInfo.SessionDisplayState sessionDisplayState = new CustomerInfo.SessionDisplayState();
				sessionDisplayState.owner = this;
				this.nameTextBox.Text = this.session.DisplayName;
				this.emailTextBox.Text = this.session.Email;
				this.platformTextBox.Text = this.session.Platform;
				this.browserTextBox.Text = this.session.Browser;
				this.cultureTextBox.Text = this.session.Culture;
				if (this.session.IPAddress == global::AppResources.ResourceStrings.GetString(44098))
				{
					this.ipAddressTextBox.Text = "";
				}
				else
				{
					this.ipAddressTextBox.Text = this.session.IPAddress;
				}
				sessionDisplayState.ipInfo = new IPInfo(this.session.IPAddress);
				this.countryTextBox.Text = sessionDisplayState.ipInfo.Country;
				this.cityTextBox.Text = sessionDisplayState.ipInfo.City;
				sessionDisplayState.ipInfo.AddUpdateHandler(new global::System.EventHandler(sessionDisplayState.OnIpInfoUpdated));
				if (!string.IsNullOrEmpty(this.session.SessionData))
				{
					global::System.Xml.XmlDocument xmlDocument = new global::System.Xml.XmlDocument();
					xmlDocument.XmlResolver = null;
					xmlDocument.LoadXml(this.session.SessionData);
					this.customDataTextBox.Text = xmlDocument.DocumentElement.GetAttribute(global::AppResources.ResourceStrings.GetString(44128));
					this.questionTextBox.Text = xmlDocument.DocumentElement.GetAttribute(global::AppResources.ResourceStrings.GetString(44152));
				}
			}
		}

		private void CustomerInfo_Disposed(object sender, global::System.EventArgs e)
		{
			MyApp.AppClient.DetachChatEvent(global::AppResources.ResourceStrings.GetString(44172), new ChatEventHandler(this.OnChatEvent));
		}
	}
}
