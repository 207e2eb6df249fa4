namespace TalreLio.GhostDoc.Gui
{
	/// <summary>
	/// Event handler for cancelable string list edit box events.
	/// </summary>
	/// <param name="sender">
	/// Event source.
	/// </param>
	/// <param name="e">
	/// Event arguments.
	/// </param>
	public delegate void StringListEditBoxCancelEventHandler(object sender,
		StringListEditBoxCancelEventArgs e);
}
