using System.Collections.Generic;
using TalreLio.GhostDoc;
using TalreLio.LorvoLor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new EventRuleArgs(...).
    /// </summary>
    internal static class SelfHolder025
    {
        public static EventRuleArgs Invoke(RuleConfiguration configuration, string declaringTypeKind, string declaringTypeName, string[] declaringTypeTypeParameters, int memberModifiersValue, string eventTypeName, bool isEventTypeNullable, string eventName, ParameterRuleArgs[] parameters, string existingDocumentationXml, string inheritedDocumentationXml, CodeLanguage codeLanguage, Dictionary<string, ICollection<string>> exceptions)
        {
            return new EventRuleArgs(configuration, declaringTypeKind, declaringTypeName, declaringTypeTypeParameters, memberModifiersValue, eventTypeName, isEventTypeNullable, eventName, parameters, existingDocumentationXml, inheritedDocumentationXml, codeLanguage, exceptions);
        }
    }
}
