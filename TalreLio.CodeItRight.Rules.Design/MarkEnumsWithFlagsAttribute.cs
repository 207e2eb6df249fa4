/*
 * Defines a design rule for enumerations whose only correction adds System.FlagsAttribute to the
 * selected enum. Check never reports a violation by itself. Correct lets the base class run first,
 * then dispatches option index 0 to Correct_0 with the current Element converted to a type info.
 * Any other index returns false.
 */
using System;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace TalreLio.CodeItRight.Rules.Design
{
    [Serializable]
    [ModificationDate("05/10/2007")]
    [Category("TalreLio.Design")]
    internal class MarkEnumsWithFlagsAttribute : TalreLioDesignRuleBase
    {
        #region Constants
        private const string FlagsAttributeName = "System.FlagsAttribute";
        private const string TITLE = "Mark enums with flags attribute";
        private const SeverityLevel SEVERITY = SeverityLevel.Information;
        /// <summary>
        /// The rule applies to all source code files, and the VB.NET and C# language flags are
        /// combined into the same scope.
        /// </summary>
        private const RuleScopes SCOPES = RuleScopes.AllSourceCodeFiles | RuleScopes.Language_VBdotNET |
                RuleScopes.Language_CSharp;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Enumeration;
        #endregion

        #region Properties
        public override string[] AutoCorrectionOptions
        {
            get 
            {
                // A single option, so index 0 is the only value that Correct dispatches.
                return new string[]{"Mark enum with System.FlagsAttribute"}; 
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Check the specified element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>Always returns <value>false</value>.</returns>
        public override bool Check(IElementInfo element)
        {
            return false;
        }

        #region Corrections
        /// <summary>
        /// Adds System.FlagsAttribute with null parameters, because the attribute takes no
        /// arguments; a null type info is skipped and still returns true.
        /// </summary>
        private static bool Correct_0(ITypeInfo typeInfo)
        {
            if (typeInfo != null)
            {
                typeInfo.AddAttribute(FlagsAttributeName, null);
                return true;
            }

            return true;
        }
        #endregion
        #endregion

        #region Constructors
        public MarkEnumsWithFlagsAttribute()
        {
            // Fill data for description of the rule
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }
        #endregion

        #region IRule Members

        public override string ID
        {
            get { return "DE00008"; }
        }

        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        /// <summary>
        /// The violation description of the rule.
        /// </summary>
        public override string ViolationDescription
        {
            // The violation text is an empty string because Check never flags an element.
            get { return ""; }
        }

        /// <summary>
        /// Corrects the specified correction option index.
        /// </summary>
        /// <param name="correctionOptionIndex">Index of the correction option.</param>
        /// <returns>Returns <value>true</value> if correct successfully, otherwise returns <value>false</value>.</returns>
        public override bool Correct(int correctionOptionIndex)
        {
            base.Correct(correctionOptionIndex);
            // Indices other than 0 fall through to return false without changing the type.
            switch (correctionOptionIndex)
            {
                case 0:
                    return Correct_0(Element.ToTypeInfo());
            }

            return false;
        }
        #endregion
    }
}
