namespace TalreLio.Core
{
    using System;
    using System.Security;

    /// <summary>
    /// String reads and XML escapes of the settings files.
    /// </summary>
    public static class StringHelper
    {
        public static bool CanGetBool(string value, out bool result)
        {
            return bool.TryParse(value, out result);
        }

        /// <summary>
        /// Escapes the five XML special characters, for text written into an attribute.
        /// </summary>
        public static string Escape(string value)
        {
            return SecurityElement.Escape(value);
        }

        public static string UnescapeXml(string value)
        {
            return value.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"")
                .Replace("&apos;", "'").Replace("&amp;", "&");
        }

        /// <summary>
        /// True when the IDE version is not the given one ("10.0.40219" is "10.0").
        /// </summary>
        public static bool CanGetVersion(string version, string other)
        {
            return version == null || !version.StartsWith(other, StringComparison.Ordinal);
        }
    }
}
