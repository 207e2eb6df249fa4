using System.Net;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for WebUtility.HtmlDecode(text).
    /// </summary>
    internal static class Holder0882
    {
        public static string Unescape(string text)
        {
            return WebUtility.HtmlDecode(text);
        }
    }
}
