/*
 * Holds one support session's details and fills them from a positional argument list.
 */
using System;
using System.ComponentModel;

namespace LiveSupport
{
	public class SupportSession
	{
		public DateTime ActiveTime;
		public int AgentRating;
		public string AgentUserId;
		public DateTime BeginTime;
		public string Browser;

		public string Culture;
		public string CustomerId;
		public int DepartmentId;
		public string DisplayName;
		public string Email;

		public string IPAddress;

		public string Platform;

		public string SessionData;
		public int SessionId;

		/// <summary>
		/// Reads fourteen values in a fixed order, so the sender must supply them in exactly this
		/// order. int.Parse and long.Parse throw on malformed numbers, while a bad rating leaves
		/// AgentRating at 0.
		/// </summary>
		public void FromArgs(ItemArgs args)
		{
			int p = 0;
			this.SessionId = int.Parse(args[p++]);
			// The argument is a tick count; the resulting time is treated as UTC, converted to
			// local time, then adjusted by MyApp.ToClientTime.
			this.BeginTime = MyApp.ToClientTime(new DateTime(long.Parse(args[p++])).ToLocalTime());
			this.DepartmentId = int.Parse(args[p++]);
			this.AgentUserId = args[p++];

			this.CustomerId = args[p++];
			this.DisplayName = args[p++];
			this.ActiveTime = MyApp.ToClientTime(new DateTime(long.Parse(args[p++])).ToLocalTime());
			this.Email = args[p++];

			this.IPAddress = args[p++];
			this.Culture = args[p++];
			this.Platform = args[p++];
			this.Browser = args[p++];
		
			int.TryParse(args[p++], out this.AgentRating);
			this.SessionData = args[p++];
		}
	}
}
