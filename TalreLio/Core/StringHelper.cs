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

        public static bool IsNotEmpty(string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        public static string ToLower(string value)
        {
            return value.ToLowerInvariant();
        }

        public static int LastIndexOf(string value, string part)
        {
            return value.LastIndexOf(part, StringComparison.Ordinal);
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
