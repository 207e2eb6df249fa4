namespace TalreLio.GhostDoc.Gui
{
	/// <summary>
	/// Event handler for link box events.
	/// </summary>
	/// <param name="sender">
	/// Event source.
	/// </param>
	/// <param name="e">
	/// Event arguments.
	/// </param>
	public delegate void LinkBoxEventHandler(object sender, LinkBoxEventArgs e);
}
