using Microsoft.VisualStudio.Text;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for buffer.Delete(span).
    /// </summary>
    internal static class SingletonHolder044
    {
        public static ITextSnapshot Invoke(ITextBuffer buffer, Span span)
        {
            return buffer.Delete(span);
        }
    }
}
