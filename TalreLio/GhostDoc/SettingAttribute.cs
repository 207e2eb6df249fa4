using TalreLio.LorvoLor;
using System;

namespace TalreLio.GhostDoc
{
	/// <summary>
	/// Marks a public rule property as a setting that is stored in the configuration and shown in the rule editor.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
	public sealed class SettingAttribute : Attribute
	{
		public string DisplayText { get; set; }

		public int Index { get; set; }

		public bool IsTrigger { get; set; }
	}
}
