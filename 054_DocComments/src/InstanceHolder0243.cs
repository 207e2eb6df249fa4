using System.Text.RegularExpressions;

namespace DocComments
{
    /// <summary>
    /// Stands for match.Index.
    /// </summary>
    internal static class InstanceHolder0243
    {
        public static int Invoke(Match match)
        {
            return match.Index;
        }
    }
}
