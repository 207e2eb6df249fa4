using TalreLio.GhostDoc;
using TalreLio.LorvoLor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new EnumRuleArgs(...).
    /// </summary>
    internal static class DefaultHolder15
    {
        public static EnumRuleArgs Create(RuleConfiguration configuration, int enumModifiersValue, string enumName, string existingDocumentationXml, CodeLanguage codeLanguage)
        {
            return new EnumRuleArgs(configuration, enumModifiersValue, enumName, existingDocumentationXml, codeLanguage);
        }
    }
}
