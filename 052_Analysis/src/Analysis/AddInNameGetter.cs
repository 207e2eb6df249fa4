using EnvDTE;

namespace Analysis
{
	/// <summary>
	/// Stands for AddIn.Name.
	/// </summary>
	internal static class AddInNameGetter
	{
		public static string Invoke(AddIn addIn)
		{
			return addIn.Name;
		}
	}
}
