/*
 * Shows a chat customer's or support session's details and keeps them current. Outside the
 * designer, loading subscribes to the app client's chat events, arranges unsubscription on dispose
 * and renders via UpdateDisplay. A matching event replaces the held customer and redraws, while
 * the nested holders let a later IP lookup refill country and city.
 */
using System;
using System.Windows.Forms;
using LiveSupport;
using LiveSupport.Properties;
#pragma warning disable 1591

namespace LiveSupport
{
	public partial class CustomerInfo : UserControl
	{
		/// <summary>
		/// Keeps the IPInfo made in UpdateDisplay's customer branch so its update callback can
		/// refill country and city.
		/// </summary>
		private sealed class CustomerDisplayState
		{
			public IPInfo ipInfo;

			public CustomerInfo owner;

			public CustomerDisplayState()
			{
			}

			public void OnIpInfoUpdated(object sender, EventArgs e)
			{
				this.owner.countryTextBox.Text = this.ipInfo.Country;
				this.owner.cityTextBox.Text = this.ipInfo.City;
			}
		}

		private sealed class SessionDisplayState
		{
			public IPInfo ipInfo;

			public CustomerInfo owner;

			public SessionDisplayState()
			{
			}

			public void OnIpInfoUpdated(object sender, EventArgs e)
			{
				this.owner.countryTextBox.Text = this.ipInfo.Country;
				this.owner.cityTextBox.Text = this.ipInfo.City;
			}
		}
	}

	public partial class CustomerInfo
	{
		public CustomerInfo()
		{
			this.InitializeComponent();
		}

		private void btnMore_Click(object sender, EventArgs e)
		{
		}

		private void CustomerInfo_Load(object sender, EventArgs e)
		{
			// Skipping this in design mode keeps the designer away from MyApp.AppClient.
			if (!base.DesignMode)
			{
				MyApp.AppClient.AttachChatEvent(AppResources.ResourceStrings.GetString(42558), new ChatEventHandler(this.OnChatEvent));
				base.Disposed += new EventHandler(this.CustomerInfo_Disposed);
				this.UpdateDisplay();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void OnChatEvent(string type, string name, object eventData, object arg2, object arg3)
		{
			if (type == AppResources.ResourceStrings.GetString(42578) && this.customer != null)
			{
				ChatCustomer chatCustomer = eventData as ChatCustomer;
				// Events about other customers, or arriving with no customer set, change nothing.
				if (chatCustomer != null && chatCustomer.UserId == this.customer.UserId)
				{
					this.customer = chatCustomer;
					this.UpdateDisplay();
				}
			}
		}

		public void HideMoreButton()
		{
			this.btnMore.Visible = false;
		}
	}
}
