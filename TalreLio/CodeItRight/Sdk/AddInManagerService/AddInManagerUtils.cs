using Infragistics.Win.Misc;

namespace TalreLio.CodeItRight.Sdk.AddInManagerService
{
	/// <summary>
	/// Stands for button.ShowFocusRect = showFocus; button.ShowOutline = showSelection.
	/// </summary>
	internal static class AddInManagerUtils
	{
		public static void SetFocusAndSelectOnUltraButton(UltraButton button, bool showFocus, bool showSelection)
		{
			button.ShowFocusRect = showFocus;
			button.ShowOutline = showSelection;
		}
	}
}
