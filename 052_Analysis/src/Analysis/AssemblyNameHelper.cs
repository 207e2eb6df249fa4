using System.Reflection;

namespace Analysis
{
	/// <summary>
	/// Stands for Assembly.GetName.
	/// </summary>
	internal static class AssemblyNameHelper
	{
		public static AssemblyName GetName(Assembly assembly)
		{
			return assembly.GetName();
		}

		public static AssemblyName Invoke(Assembly assembly)
		{
			return assembly.GetName();
		}
	}
}
