using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for textView.TextBuffer.
    /// </summary>
    internal static class PlaylistIndex
    {
        public static ITextBuffer Invoke(ITextView textView)
        {
            return textView.TextBuffer;
        }
    }
}
