using System.Text.RegularExpressions;

namespace DocComments
{
    /// <summary>
    /// Stands for new Regex(pattern, options).
    /// </summary>
    internal static class SelfInstanceHolder24
    {
        public static Regex InvokeStatic(string pattern, RegexOptions options)
        {
            return new Regex(pattern, options);
        }
    }
}
