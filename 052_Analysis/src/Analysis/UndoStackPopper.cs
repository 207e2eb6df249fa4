using Microsoft.VisualStudio.OLE.Interop;

namespace Analysis
{
	/// <summary>
	/// Stands for IOleUndoManager.UndoTo.
	/// </summary>
	internal static class UndoStackPopper
	{
		public static void Invoke(IOleUndoManager undoManager, IOleUndoUnit unit)
		{
			undoManager.UndoTo(unit);
		}
	}
}
