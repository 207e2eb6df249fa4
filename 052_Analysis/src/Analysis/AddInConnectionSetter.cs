using EnvDTE;

namespace Analysis
{
	/// <summary>
	/// Stands for setting AddIn.Connected.
	/// </summary>
	internal static class AddInConnectionSetter
	{
		public static void Invoke(AddIn addIn, bool connected)
		{
			addIn.Connected = connected;
		}
	}
}
