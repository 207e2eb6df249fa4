using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Rules.Globalization
{
    /// <summary>
    /// CA1302:DoNotHardcodeLocaleSpecificStrings
    /// </summary>
    [System.Serializable]
    [CategoryAttribute("TalreLio.Globalization")]
    [FxCopMapping("Microsoft.Globalization", "CA1302:DoNotHardcodeLocaleSpecificStrings")]
    [ModificationDate("12/18/2014")]
    public class DoNotHardcodeLocaleSpecificStrings : TalreLioGlobalizationRuleBase
    {
        private const string TITLE = "Do not hardcode locale specific strings";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        private const RuleScopes SCOPES = RuleScopes.All;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Statement;

        /// <summary>
        /// This table is static and filled once in the type initializer, so every instance shares
        /// it and it is never changed afterwards.
        /// </summary>
        private static readonly CaseInsensitiveDictionary _systemStrings;
        /// <summary>
        /// State from the last successful Check is held on the instance, so the descriptions
        /// reflect only the most recent violation found.
        /// </summary>
        private IMemberInfo _parentMemberInfo = null;
        private string _methodName;

        /// <summary>
        /// Each folder name is registered in four slash variants so that a literal matches whether
        /// or not it carries leading or trailing backslashes.
        /// </summary>
        static DoNotHardcodeLocaleSpecificStrings()
        {
            _systemStrings = new CaseInsensitiveDictionary();
            AddString("Start Menu");
            AddString("All Users");
            AddString("Documents and Settings");
            AddString("SendTo");
            AddString("My Music");
            AddString("Application Data");
            AddString("Common Files");
            AddString("My Documents");
            AddString("WINNT");
            AddString("Temporary Internet Files");
            AddString("Local Settings");
            // Lookups ignore case, so "System32" and "SYSTEM32" match this entry as well.
            AddString("system32");
            AddString("SysWow64");
            // Program Files (x86) is registered separately because the table uses whole-key
            // lookups, not substring matching.
            AddString("Program Files (x86)");
            AddString("Program Files");
        }

        /// <summary>
        /// CA1302:DoNotHardcodeLocaleSpecificStrings
        /// </summary>
        public DoNotHardcodeLocaleSpecificStrings()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        /// <summary>
        /// Gets the rule ID.
        /// </summary>
        /// <value>The rule ID.</value>
        public override string ID
        {
            get
            {
                // The rule ID must stay distinct from the sibling rule's "GL00004".
                return "GL00005";
            }
        }

        /// <summary>
        /// Gets the available targets.
        /// </summary>
        /// <value>The available targets.</value>
        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        /// <summary>
        /// Gets the violation description.
        /// </summary>
        /// <value>The violation description.</value>
        public override string ViolationDescription
        {
            get
            {
                if (Element != null)
                {
                    // _methodName holds the name of the member that contains the offending
                    // literal; it becomes "{0}" in the violation text.
                    return GetGlobalizationRulesViolationDescription(_methodName);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the correct description.
        /// </summary>
        /// <value>The correct description.</value>
        public override string CorrectDescription
        {
            get
            {
                if (Element != null)
                {
                    return GetGlobalizationRulesFixDescription(_methodName);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Corrects the specified correction option index.
        /// </summary>
        /// <param name="correctionOptionIndex">Index of the correction option.</param>
        /// <returns></returns>
        public override bool Correct(int correctionOptionIndex)
        {
            // Automatic correction is not implemented; this always reports failure, which is
            // consistent with CanCorrect.
            return false;
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="TalreLio.CodeItRight.Sdk.Rules.TalreLioRuleBase"/> skips on check all. This may result in faster overall execution time of CodeIt.Right.
        /// </summary>
        /// <value><c>true</c> if skip on check all; otherwise, <c>false</c>.</value>
        public override bool SkipOnCheckAll
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the automatic correction options.
        /// </summary>
        /// <value>The automatic correction options.</value>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                if (Element != null)
                {
                    // The suggestion is text only; Correct does not act on it.
                    return new[] { "Retrieve the location by using the GetFolderPath method" };
                }
                else
                {
                    return new string[0];
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this rule can correct. This value refers to automatic correction, not to correction with suggestions.
        /// </summary>
        /// <value><c>true</c> if this rule can correct; otherwise, <c>false</c>.</value>
        public override bool CanCorrect
        {
            get
            {
                // This always returns false whatever was assigned; the setter stores the value
                // only in the base class.
                return false;
            }
            set
            {
                base.CanCorrect = value;
            }
        }

        /// <summary>
        /// Checks the specified element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>True if the element violates the rule, else False.</returns>
        public override bool Check(IElementInfo element)
        {
            // Only literals whose parent block is this same statement are examined, so a member's
            // literals are not reported again from other statements.
            IStatement statement = GetStatementFromElement(element);

            if (statement != null)
            {
                if (statement.Member != null)
                {
                    if (statement.Member.Literals != null)
                    {
                        if (statement.Member.Literals.Count > 0)
                        {
                            int literalsCount = statement.Member.Literals.Count;
                            for (int i = 0; i < literalsCount; i++)
                            {
                                ILiteral literal = statement.Member.Literals[i];
                                if (literal != null)
                                {
                                    if (literal.Expression != null)
                                    {
                                        IStatement literalParentStatement = literal.Expression.ParentBlock as IStatement;
                                        if (literalParentStatement != null)
                                        {
                                            if (literalParentStatement == statement)
                                            {
                                                // This literal belongs to the statement
                                                string literalValue = literal.Value;
                                                if (!string.IsNullOrEmpty(literalValue))
                                                {
                                                    // The whole literal must equal a registered key. A
                                                    // full path such as "C:\\Program Files\\App" does
                                                    // not match, because no key is a substring match.
                                                    if (_systemStrings.ContainsKey(literalValue))
                                                    {
                                                        // We found a violation but only with the specified string
                                                        if (SetElementFromStatement(statement))
                                                        {
                                                            SetDisplayedElement(CodeElementInfoFactory.GetExpressionInfo(literal.Expression));
                                                            // Fields are set only after SetElementFromStatement
                                                            // succeeds, so a failed attempt leaves the previous
                                                            // state untouched.
                                                            _methodName = literal.Expression.ParentMember.Name;
                                                            _parentMemberInfo = CodeElementInfoFactory.GetMemberInfo(literal.Expression.ParentMember);
                                                            return true;
                                                        }
                                                        else
                                                        {
                                                            // Problems with element info
                                                            return false;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        private static void AddString(string item)
        {
            // Adding a duplicate item would throw from Add inside the type initializer, which
            // makes the rule type unusable; keep the entries unique regardless of case.
            _systemStrings.Add("\\" + item, null);
            _systemStrings.Add("\\" + item + "\\", null);
            _systemStrings.Add(item + "\\", null);
            _systemStrings.Add(item, null);
        }
    }
}
