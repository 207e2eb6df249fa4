using TalreLio.LorvoLor;
using System;

namespace TalreLio.GhostDoc
{
	/// <summary>
	/// Marks a rule-argument property that templates may reach through $(...) macros.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
	public sealed class DiscoverableAttribute : Attribute
	{
	}
}
