using System.Text.RegularExpressions;

namespace DocComments
{
    /// <summary>
    /// Stands for new Regex(pattern).
    /// </summary>
    internal static class SelfInstanceHolder19
    {
        public static Regex Call(string pattern)
        {
            return new Regex(pattern);
        }
    }
}
