using System;

namespace DocComments
{
    /// <summary>
    /// Text pieces of the generated topic lists.
    /// </summary>
    internal static class TextUtility
    {
        /// <summary>A line break and the two-space indentation of a topic entry.</summary>
        public static readonly string NewLineIndentation = Environment.NewLine + "  ";
    }
}
