using Microsoft.VisualStudio.OLE.Interop;

namespace Analysis
{
	/// <summary>
	/// Stands for IOleUndoManager.Add.
	/// </summary>
	internal static class UndoUnitAdder
	{
		public static void Invoke(IOleUndoManager undoManager, IOleUndoUnit unit)
		{
			undoManager.Add(unit);
		}
	}
}
