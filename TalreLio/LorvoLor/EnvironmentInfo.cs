/*
 * Exposes the current date, time, machine name and user name as strings, read afresh on every
 * property access.
 */
using TalreLio.GhostDoc;
using System;
using System.ComponentModel;

namespace TalreLio.LorvoLor
{
	/// <summary>
	/// Represents a class which provides environment information, e.g. user name,
	/// </summary>
	public class EnvironmentInfo
	{
		[Discoverable]
		[Description("The current date.")]
		public string Date
		{
			get
			{
				// Short date pattern of the current culture; Date and Time each query the clock,
				// so reading both can straddle midnight.
				return DateTime.Now.ToString("d");
			}
		}
		
		[Discoverable]
		[Description("The current time.")]
		public string Time
		{
			get
			{
				return DateTime.Now.ToString("t");
			}
		}

		[Discoverable]
		[Description("The name of the computer.")]
		public string MachineName
		{
			get { return Environment.MachineName; }
		}

		[Discoverable]
		[Description("The name of the current user.")]
		public string UserName
		{
			get { return Environment.UserName; }
		}
	}
}
