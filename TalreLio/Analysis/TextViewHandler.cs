using Microsoft.VisualStudio.TextManager.Interop;

namespace Analysis
{
	/// <summary>
	/// Handles a text view event raised by a text lines event handler.
	/// </summary>
	internal delegate void TextViewHandler(TextLinesEventHandler sender, IVsTextView vsTextView);
}
