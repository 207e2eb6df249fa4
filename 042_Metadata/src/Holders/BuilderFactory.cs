using System.Text;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class BuilderFactory
    {
        public static StringBuilder Call()
        {
            return new StringBuilder();
        }
    }
}
