using Microsoft.VisualStudio.Text;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for span.Span.
    /// </summary>
    internal static class InstanceHolder0022
    {
        public static Span Invoke(ref SnapshotSpan span)
        {
            return span.Span;
        }
    }
}
