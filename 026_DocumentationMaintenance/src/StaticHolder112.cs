using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.DotNet;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for language.RegisterDisplayItemClassificationTypeProviders().
    /// </summary>
    internal static class StaticHolder112
    {
        public static void Apply(ISyntaxLanguage language)
        {
            language.RegisterDisplayItemClassificationTypeProviders();
        }
    }
}
