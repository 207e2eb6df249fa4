using mshtml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for anchor.innerText.
    /// </summary>
    internal static class AnchorTextReader
    {
        public static string GetText(HTMLAnchorElementClass anchor)
        {
            return anchor.innerText;
        }
    }
}
