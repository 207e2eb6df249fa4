using System.Windows.Forms;

namespace Analysis
{
	/// <summary>
	/// Stands for setting Control.Cursor.
	/// </summary>
	internal static class ContextToken
	{
		public static void Invoke(Control control, Cursor cursor)
		{
			control.Cursor = cursor;
		}
	}
}
