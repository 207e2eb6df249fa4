namespace Singletons
{
	/// <summary>
	/// Stands for IWpfTextView.Background.
	/// </summary>
	internal static class ViewBackgroundReader
	{
		public static System.Windows.Media.Brush Call(Microsoft.VisualStudio.Text.Editor.IWpfTextView view)
		{
			return view.Background;
		}
	}
}
