using System.Windows.Forms;

namespace Analysis
{
	/// <summary>
	/// Stands for Message.Msg.
	/// </summary>
	internal static class Clamp
	{
		public static int GetMsg(ref Message m)
		{
			return m.Msg;
		}
	}
}
