/*
 * Declares delegate signatures for GUI events, each taking the raising object and its own argument
 * type.
 */
namespace TalreLio.GhostDoc.Gui
{
	public delegate void LinkBoxEventHandler( object sender, LinkBoxEventArgs e );

	/// <summary>
	/// These two share one shape and differ only in their argument class.
	/// </summary>
	public delegate void RuleTreeCancelEventHandler( object sender, RuleTreeCancelEventArgs args );
	public delegate void RuleTreeEventHandler( object sender, RuleTreeEventArgs args );

	public delegate void StringListEditBoxCancelEventHandler( object sender, StringListEditBoxCancelEventArgs e );
}
