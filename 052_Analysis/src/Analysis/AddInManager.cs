using System.Windows.Forms;

namespace Analysis
{
	/// <summary>
	/// Stands for the wait cursor shown while a dialog of the analysis window edits the excluded
	/// lists: Cursor.Current = Cursors.WaitCursor, and back to Cursors.Default.
	/// </summary>
	internal static class AddInManager
	{
		public static void DisableCodeItRightBackgroundParser()
		{
			Cursor.Current = Cursors.WaitCursor;
		}

		public static void EnableCodeItRightBackgroundParser()
		{
			Cursor.Current = Cursors.Default;
		}
	}
}
