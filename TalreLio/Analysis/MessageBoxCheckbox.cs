namespace Analysis
{
	/// <summary>
	/// Heights in pixels of the message text of the "do not show this again" boxes, as the
	/// exclude commands pass them to MessageBoxHelper.ShowCustomMessageBox.
	/// </summary>
	internal static class MessageBoxCheckbox
	{
		public const int DonNotShowAgain = 42;
	}
}
