using System.Net;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for WebUtility.HtmlEncode(text).
    /// </summary>
    internal static class DefaultHolder18
    {
        public static string Escape(string text)
        {
            return WebUtility.HtmlEncode(text);
        }
    }
}
