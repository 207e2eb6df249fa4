using System.Text;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: appending a character.
    /// </summary>
    internal static class PathCursor
    {
        public static StringBuilder Append(StringBuilder builder, char value)
        {
            return builder.Append(value);
        }
    }
}
