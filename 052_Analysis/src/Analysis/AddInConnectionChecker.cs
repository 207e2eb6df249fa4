using EnvDTE;

namespace Analysis
{
	/// <summary>
	/// Stands for AddIn.Connected.
	/// </summary>
	internal static class AddInConnectionChecker
	{
		public static bool Invoke(AddIn addIn)
		{
			return addIn.Connected;
		}
	}
}
