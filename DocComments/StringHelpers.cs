using System;

namespace DocComments
{
    /// <summary>
    /// Text helpers of the dialogs: a link's target with its escapes undone.
    /// </summary>
    internal static class StringHelpers
    {
        public static string Unescape(string text)
        {
            return Uri.UnescapeDataString(text);
        }
    }
}
