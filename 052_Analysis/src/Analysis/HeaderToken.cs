using System;
using System.Reflection;

namespace Analysis
{
	/// <summary>
	/// Stands for AssemblyName.Version.
	/// </summary>
	internal static class HeaderToken
	{
		public static Version GetVersion(AssemblyName name)
		{
			return name.Version;
		}

		public static Version Invoke(AssemblyName name)
		{
			return name.Version;
		}
	}
}
