using System.Reflection;

namespace TalreLio.GhostDoc.Platform
{
    /// <summary>
    /// The documentation product's names, the same in every Visual Studio version (titles of its
    /// messages, the product key under the company key in the registry), and its version text.
    /// </summary>
    public static class GhostDoc
    {
        public const string VersionIndependentName = "GhostDoc";

        public const string VersionIndependentNameShort = "GhostDoc";

        public static string VersionText
        {
            get { return typeof(GhostDoc).Assembly.GetName().Version.ToString(); }
        }
    }
}
