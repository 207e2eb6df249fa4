using System;

using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Naming
{
    /// <summary>
    /// (NA00009) Identifiers Should Not Match Keywords
    /// </summary>
    [Serializable]
    [ModificationDate("12/30/2008")]
    [Category("TalreLio.Naming")]
    [FxCopMapping("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords")]
    public class IdentifiersShouldNotMatchKeywords : TalreLioNamingRuleBase
    {
        private const string TITLE = "Identifiers should not match keywords";
        private const SeverityLevel SEVERITY = SeverityLevel.Error;
        private const RuleScopes SCOPES = RuleScopes.Types | RuleScopes.Methods | RuleScopes.Properties
            | RuleScopes.Events | RuleScopes.Fields | RuleScopes.Parameters | RuleScopes.Indexers;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.C | RuleTargets.VisualBasic;

        /// <summary>
        /// Checks the specified element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public override bool Check(IElementInfo element)
        {
            if (element != null)
            {
                ICodeElementInfo codeElement = element as ICodeElementInfo;
                if (codeElement != null)
                {
                    string elementName = codeElement.DisplayName;
                    if (elementName != null && IsExcludedWord(element, elementName))
                    {
                        return false;
                    }

                    // Names that don't conflict with keywords pass.
                    if (!NamingRuleUtilities.IsConflictWithKeywords(elementName))
                    {
                        return false;
                    }

                    // if type is standart System type
                    ITypeInfo type = codeElement as ITypeInfo;
                    // Keyword-like names of types in the System namespace are exempt.
                    if (type != null && type.Namespace != null && type.Namespace.Name == "System")
                    {
                        return false;
                    }

                    return true;
                }
            }

            // A null element, or one that isn't an ICodeElementInfo, falls through to false and so
            // is not counted as a violation.
            return false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IdentifiersShouldNotMatchKeywords"/> class.
        /// </summary>
        public IdentifiersShouldNotMatchKeywords()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        #region Properties

        /// <summary>
        /// Gets the rule ID.
        /// </summary>
        public override string ID
        {
            get { return "NA00009"; }
        }

        /// <summary>
        /// Gets available rule targets.
        /// </summary>
        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }


        /// <summary>
        /// Gets the rule violation description.
        /// </summary>
        public override string ViolationDescription
        {
            get
            {
                if (Element != null)
                {
                    ICodeElementInfo codeElement = Element.ToCodeElementInfo();
                    if (codeElement != null)
                    {
                        // Any element that is not a type is described as "namespace".
                        return GetNamingRulesViolationDescription(ItemFullyQualifiedName,
                            (codeElement is ITypeInfo) ? "type" : "namespace");
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the rule correct description.
        /// </summary>
        public override string CorrectDescription
        {
            get
            {
                if (Element != null)
                {
                    ICodeElementInfo codeElement = Element.ToCodeElementInfo();
                    if (codeElement != null)
                    {
                        return GetNamingRulesFixDescription(ItemFullyQualifiedName,
                            (codeElement is ITypeInfo) ? "type" : "namespace");
                    }
                }

                return string.Empty;
            }
        }
        #endregion
    }
}
