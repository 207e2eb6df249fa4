/*
 * Declares a handler signature that receives a TextLinesWatcher sender and an IVsTextView.
 */
#region

using Microsoft.VisualStudio.TextManager.Interop;

#endregion

namespace DocumentationMaintenance
{
    internal delegate void TextViewEventHandler(TextLinesWatcher sender, IVsTextView vsTextView);
}
