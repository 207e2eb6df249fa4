using System.Reflection;

namespace Analysis
{
	/// <summary>
	/// Stands for Assembly.GetExecutingAssembly.
	/// </summary>
	internal static class AssemblyAccessor
	{
		public static Assembly GetAssembly()
		{
			return Assembly.GetExecutingAssembly();
		}

		public static Assembly Invoke()
		{
			return Assembly.GetExecutingAssembly();
		}
	}
}
