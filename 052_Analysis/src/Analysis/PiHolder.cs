using System.Windows.Forms;

namespace Analysis
{
	/// <summary>
	/// Stands for calling a MethodInvoker.
	/// </summary>
	internal static class PiHolder
	{
		public static void Invoke(MethodInvoker method)
		{
			method();
		}
	}
}
