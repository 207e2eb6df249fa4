using System.Text;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: appending text.
    /// </summary>
    internal static class SingletonHolder012
    {
        public static StringBuilder Append(StringBuilder builder, string value)
        {
            return builder.Append(value);
        }
    }
}
