/*
 * Carries the new status text in one public field.
 */
namespace AxSHDocVw
{
	public sealed class DWebBrowserEvents2_StatusTextChangeEvent
	{
		public string text;
		
		public DWebBrowserEvents2_StatusTextChangeEvent(string text)
		{
			this.text = text;
		}
	}
}
