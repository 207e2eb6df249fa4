using System.Collections.Generic;
using System.Text;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new Dictionary<object, StringBuilder>().
    /// </summary>
    internal static class GlyphMarker59
    {
        public static IDictionary<object, StringBuilder> BuildCodeElementCommentDictionary()
        {
            return new Dictionary<object, StringBuilder>();
        }
    }
}
