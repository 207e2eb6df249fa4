/*
 * Carries the current and maximum progress values as plain public fields for handlers.
 */
namespace AxSHDocVw
{
	public sealed class DWebBrowserEvents2_ProgressChangeEvent
	{
		public int progress;
		public int progressMax;
		
		public DWebBrowserEvents2_ProgressChangeEvent(int progress, int progressMax)
		{
			this.progress = progress;
			this.progressMax = progressMax;
		}
	}
}
