using mshtml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for anchor.href.
    /// </summary>
    internal static class SingletonHolder1404
    {
        public static string GetHref(HTMLAnchorElementClass anchor)
        {
            return anchor.href;
        }
    }
}
