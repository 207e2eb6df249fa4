using TalreLio.GhostDoc;
using TalreLio.LorvoLor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new DelegateRuleArgs(...).
    /// </summary>
    internal static class SingletonHolder056
    {
        public static DelegateRuleArgs Create(RuleConfiguration configuration, int delegateModifiersValue, string returnTypeName, bool isReturnTypeNullable, string delegateName, string[] typeParameterNames, ParameterRuleArgs[] parameters, string existingDocumentationXml, CodeLanguage codeLanguage)
        {
            return new DelegateRuleArgs(configuration, delegateModifiersValue, returnTypeName, isReturnTypeNullable, delegateName, typeParameterNames, parameters, existingDocumentationXml, codeLanguage);
        }
    }
}
