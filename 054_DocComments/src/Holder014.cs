using System.Text.RegularExpressions;

namespace DocComments
{
    /// <summary>
    /// Stands for match.Groups.
    /// </summary>
    internal static class Holder014
    {
        public static GroupCollection Invoke(Match match)
        {
            return match.Groups;
        }
    }
}
