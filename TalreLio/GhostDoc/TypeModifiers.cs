using TalreLio.LorvoLor;
using System;

namespace TalreLio.GhostDoc
{
	/// <summary>Modifiers of a type.</summary>
  [Flags]
	public enum TypeModifiers
	{
		///<summary>None</summary>
		None = 0,
		///<summary>public</summary>
		Public = 1,
		///<summary>protected</summary>
		Protected = 2,
		///<summary>private</summary>
		Private = 4,
		///<summary>internal</summary>
		Internal = 8,
		///<summary>static</summary>
		Static = 16
	}
}
