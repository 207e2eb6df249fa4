namespace DocumentationMaintenance
{
	using System;

	public class AssemblyInfoAttribute : Attribute
	{
		/// <summary>
		/// The argument is accepted and discarded; the attribute stores nothing.
		/// </summary>
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
