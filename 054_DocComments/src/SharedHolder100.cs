using System.Text.RegularExpressions;

namespace DocComments
{
    /// <summary>
    /// Stands for match.Success.
    /// </summary>
    internal static class SharedHolder100
    {
        public static bool Invoke(Match match)
        {
            return match.Success;
        }
    }
}
