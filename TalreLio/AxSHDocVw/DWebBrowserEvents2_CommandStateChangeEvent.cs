/*
 * Holds a command identifier and its enabled flag as public fields for handlers.
 */
namespace AxSHDocVw
{
	public sealed class DWebBrowserEvents2_CommandStateChangeEvent
	{
		public int command;
		public bool enable;
		
		public DWebBrowserEvents2_CommandStateChangeEvent(int command, bool enable)
		{
			this.command = command;
			this.enable = enable;
		}
	}
}
