using TalreLio.GhostDoc;
using TalreLio.LorvoLor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new NamespaceRuleArgs(...).
    /// </summary>
    internal static class InstanceHolder111
    {
        public static NamespaceRuleArgs CreateArgs(RuleConfiguration configuration, string namespaceName, string existingDocumentationXml, CodeLanguage codeLanguage)
        {
            return new NamespaceRuleArgs(configuration, namespaceName, existingDocumentationXml, codeLanguage);
        }
    }
}
