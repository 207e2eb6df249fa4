using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new ApplicationException(message).
    /// </summary>
    internal static class GlyphMarker108
    {
        public static ApplicationException Create(string message)
        {
            return new ApplicationException(message);
        }
    }
}
