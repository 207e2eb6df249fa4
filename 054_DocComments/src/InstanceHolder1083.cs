using System.Text.RegularExpressions;

namespace DocComments
{
    /// <summary>
    /// Stands for regex.Match(input).
    /// </summary>
    internal static class InstanceHolder1083
    {
        public static Match Invoke(Regex regex, string input)
        {
            return regex.Match(input);
        }
    }
}
