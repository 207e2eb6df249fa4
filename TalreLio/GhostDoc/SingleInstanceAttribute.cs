using TalreLio.LorvoLor;
using System;

namespace TalreLio.GhostDoc
{
	/// <summary>
	/// Marks a rule type of which a configuration holds one instance, with the fixed ID given.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
	public sealed class SingleInstanceAttribute : Attribute
	{
		private readonly Guid m_objID;

		public Guid ID
		{
			get { return m_objID; }
		}

		public SingleInstanceAttribute(string id)
		{
			m_objID = new Guid(id);
		}
	}
}
