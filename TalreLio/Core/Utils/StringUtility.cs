namespace TalreLio.Core.Utils
{
    /// <summary>
    /// String tests and edits the core and its callers share.
    /// </summary>
    public static class StringUtility
    {
        public static bool IsEmpty(string value)
        {
            return value == null || value.Length == 0;
        }

        public static bool IsNullOrEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNullOrWhiteSpace(string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        public static bool EndsWith(string value, string end)
        {
            return value != null && value.EndsWith(end, System.StringComparison.Ordinal);
        }

        public static string Replace(string value, string oldValue, string newValue)
        {
            return value.Replace(oldValue, newValue);
        }

        /// <summary>
        /// Keeps the last maxLength characters, so a long name shows its end.
        /// </summary>
        public static string TrimLeft(string value, int maxLength)
        {
            if (value == null || value.Length <= maxLength)
            {
                return value;
            }
            return value.Substring(value.Length - maxLength);
        }
    }
}
