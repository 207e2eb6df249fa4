using System.IO;
using System.Text;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new StringWriter(builder).
    /// </summary>
    internal static class Singleton083
    {
        public static StringWriter CreateStringWriter(StringBuilder builder)
        {
            return new StringWriter(builder);
        }
    }
}
