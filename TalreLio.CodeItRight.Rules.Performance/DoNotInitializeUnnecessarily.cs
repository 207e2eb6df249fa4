// Sdk
using TalreLio.CodeItRight.Sdk.Core.Rules;
using Reflection = TalreLio.CodeItRight.Sdk.Core.Reflection;

using System;
using System.Globalization;

namespace TalreLio.CodeItRight.Rules.Performance
{
    /// <summary>
    /// Represents the implementation of Performance Rules.
    /// </summary>
    [Serializable]
    [FxCopMapping("Microsoft.Performance", new string[] { "CA1805:DoNotInitializeUnnecessarily" })]
    [ModificationDate("12/30/2009")]
    [Category("TalreLio.Performance")]
    public class DoNotInitializeUnnecessarily : TalreLioPerformanceRuleBase
    {
        #region Inits

        // Rule metadata that the constructor copies into the base rule's Title and Severity.
        const string TITLE = "Do not initialize unnecessarily";
        const SeverityLevel SEVERITY = SeverityLevel.Attention;

        // Scope flags passed to the base Scopes property: the five default accessibility scopes,
        // their five web counterparts, and InWeb.
        const RuleScopes SCOPES =
            RuleScopes.WebDefaultPublic | RuleScopes.WebDefaultProtected | RuleScopes.WebDefaultPrivate | RuleScopes.WebDefaultFriend | RuleScopes.WebDefaultInternal |
            RuleScopes.DefaultPublic | RuleScopes.DefaultProtected | RuleScopes.DefaultPrivate | RuleScopes.DefaultFriend | RuleScopes.DefaultInternal |
            RuleScopes.InWeb;

        // Plain category text; the class attribute carries the "TalreLio.Performance" category.
        const string CATEGORY = "Performance";

        // Only fields are targeted, so Check and Correct_0 receive IFieldInfo elements.
        const RuleTargets AVAILABLE_TARGETS =
            RuleTargets.Fields;

        #region Primitives
        // C# Integral Types
        private static readonly string[] _csharpIntegerDefaultInitValues = new string[] { "0", "0u", "0l", "0ul", "0lu", "0x0", "0x0u", "0x0l", "0x0ul", "0x0lu", @"'\0'", @"'\x0'" };
        // C# Real Types
        private static readonly string[] _csharpRealDefaultInitValues = new string[] { "0", "0f", "0d", "0m", "0x0", "0x0m", "0.0", "0.0f", "0.0d", "0.0m", @"'\0'", @"'\x0'" };
        // VB Integral Types
        private static readonly string[] _vbIntegerDefaultInitValues = new string[] {
            "0", "0s", "0us", "0i", "0ui", "0l", "0ul",
            "&h0", "&h0s", "&h0us", "&h0i", "&h0ui", "&h0l", "&h0ul",
            "&o0", "&o0s", "&o0us", "&o0i", "&o0ui", "&o0l", "&o0ul"
        };

        // VB Real Types
        private static readonly string[] _vbRealDefaultInitValues = new string[] {
            "0", "0f", "0r", "0d", "0!", "0#", "0@",
            "&h0", "&h0r", "&h0!", "&h0#", "&h0@",
            "&o0", "&o0f", "&o0r", "&o0d", "&o0!", "&o0#", "&o0@",
            "0.0", "0.0f", "0.0r", "0.0d", "0.0!", "0.0#", "0.0@"
        };

        // VB Char Type
        private static readonly string[] _vbCharDefaultInitValues = new string[] {
            "nothing", "\"\"", "new char", "new char()", "controlchars.nullchar", "vbnullchar", "chrw(0)"
        };
        #endregion
        #endregion

        #region Properties

        /// <summary>
        /// Gets the automatic correction options.
        /// </summary>
        /// <value>The automatic correction options.</value>
        public override string[] AutoCorrectionOptions
        {
            // Offers one option only when the current Element is a field; index 0 of this array
            // maps to Correct_0 through Correct.
            get
            {
                // Element is set by the base rule, so this getter reflects whichever field was
                // last reported.
                Reflection.IFieldInfo @field = Element as Reflection.IFieldInfo;
                if (@field != null)
                {
                    return new string[] { "Remove the field initialization" };
                }

                // An empty array, not null, tells the caller there is nothing to correct.
                return new string[0];
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Checks the violated element using the specified <see cref="TalreLio.CodeItRight.Sdk.Core.Reflection.IElementInfo"/> instance.
        /// </summary>
        /// <param name="element">The <see cref="TalreLio.CodeItRight.Sdk.Core.Reflection.IElementInfo"/> instance to analyse.</param>
        /// <returns>True if the instance is violated, otherwise false.</returns>
        public override bool Check(Reflection.IElementInfo element)
        {
            // Compared against text that has already been lowercased, so C# null in any letter
            // case matches.
            const string C_SHARP_NULL_LITERAL = "null";
            // Upper case here is harmless because the VB comparison below ignores case.
            const string VB_NULL_LITERAL = "NOTHING";
            // get the IFieldInfo instance
            Reflection.IFieldInfo fieldInfo = element as Reflection.IFieldInfo;
            // if the current field is a class member (and not a struct member)
            if (fieldInfo != null && fieldInfo.Parent is Reflection.IClassInfo)
            {
                // get the field return type
                Reflection.IReturnTypeInfo fieldReturn = fieldInfo.ReturnType;
                // Fields with no resolved return type cannot be classified and are never reported.
                if (fieldReturn != null)
                {
                    // check the field return type
                    if (IsIntegralType(fieldReturn.FullyQualifiedName))
                    {
                        // obtain the IExpression instance associated to this field
                        CodeObjectModel.Reflection.IExpression fieldInitExpression = Sdk.Utils.RuleUtilities.GetFieldInitExpression(fieldInfo);
                        // if the field is initialized with a custom expression
                        if (fieldInitExpression != null)
                        {
                            // get the language
                            CodeObjectModel.Reflection.ProjectLanguage language = CodeObjectModel.Reflection.ProjectLanguage.CSharp;
                            // Language defaults to C# when the expression has no project; VB
                            // literal tables are used only when the project says VisualBasic.
                            if (fieldInitExpression.ProjectFile != null && fieldInitExpression.ProjectFile.Project != null)
                            {
                                // Decides which literal tables apply below: C# forms such as
                                // 0x0ul, or VB forms such as &h0ul.
                                language = fieldInitExpression.ProjectFile.Project.Language;
                            }
                            // get the field init value as string
                            string fieldInitValue = GetFieldInitExpressionStringValue(fieldInitExpression);
                            // A missing or empty init text means there is nothing to compare, so
                            // the field is not reported.
                            if (fieldInitValue != null && fieldInitValue.Length > 0)
                            {
                                // Lowercasing lets the all-lowercase tables cover every suffix
                                // casing; for example "0x0UL" becomes "0x0ul", which is in the C#
                                // integer table, and VB "&H0S" becomes "&h0s".
                                fieldInitValue = fieldInitValue.ToLower(CultureInfo.InvariantCulture);
                                // ckeck default initialized value
                                if ((language == CodeObjectModel.Reflection.ProjectLanguage.CSharp && fieldInitValue == C_SHARP_NULL_LITERAL) ||
                                    (language == CodeObjectModel.Reflection.ProjectLanguage.VisualBasic && string.Compare(fieldInitValue, VB_NULL_LITERAL, StringComparison.OrdinalIgnoreCase) == 0))
                                {
                                    // is not necessary to initialize, because "null" is the default initialized value
                                    return true;
                                }
                                // check a common explicitly initialization
                                switch (fieldReturn.FullyQualifiedName)
                                {
                                    // Integer types share one table per language; each value is an
                                    // exact string match on the whole init text, so "00" or "0 "
                                    // would not match.
                                    case "System.Byte":
                                    case "System.SByte":
                                    case "System.Int16":
                                    case "System.Int32":
                                    case "System.Int64":
                                    case "System.UInt16":
                                    case "System.UInt32":
                                    case "System.UInt64":
                                        // C#
                                        if (language == CodeObjectModel.Reflection.ProjectLanguage.CSharp && Array.IndexOf(_csharpIntegerDefaultInitValues, fieldInitValue) >= 0)
                                            return true;
                                        // VB
                                        if (language == CodeObjectModel.Reflection.ProjectLanguage.VisualBasic && Array.IndexOf(_vbIntegerDefaultInitValues, fieldInitValue) >= 0)
                                            return true;
                                        // error
                                        break;
                                    // Real types use their own tables, which add forms such as
                                    // "0.0", "0f" and "0m" for C#, and "0r", "0!", "0#" and "0@"
                                    // for VB.
                                    case "System.Single":
                                    case "System.Double":
                                    case "System.Decimal":
                                        // C#
                                        if (language == CodeObjectModel.Reflection.ProjectLanguage.CSharp && Array.IndexOf(_csharpRealDefaultInitValues, fieldInitValue) >= 0)
                                            return true;
                                        // VB
                                        if (language == CodeObjectModel.Reflection.ProjectLanguage.VisualBasic && Array.IndexOf(_vbRealDefaultInitValues, fieldInitValue) >= 0)
                                            return true;
                                        // error
                                        break;
                                    // Only the literal false counts as a default initializer here;
                                    // true or any other expression falls to break.
                                    case "System.Boolean":
                                        // The text was lowercased above, so "False" arrives as
                                        // "false" on either branch of this comparison.
                                        if ((fieldInfo.CaseSensitive ?
                                            string.Compare(fieldInitValue, "false", StringComparison.Ordinal) : string.Compare(fieldInitValue, "false", StringComparison.OrdinalIgnoreCase)) == 0)
                                            return true;
                                        break;
                                    // Both languages share this case, and the language checks
                                    // inside pick which block runs.
                                    case "System.Char":
                                        #region [C#] Char initializations
                                        if (language == CodeObjectModel.Reflection.ProjectLanguage.CSharp)
                                        {
                                            // Matches the two C# char literals directly, before
                                            // trying cast forms.
                                            if (fieldInitValue == @"'\0'" || fieldInitValue == @"'\x0'")
                                                return true;
                                            // Excludes the last two entries of the integer table,
                                            // which are the char literals already tested above.
                                            const int LAST_INDEX = 2;
                                            // Runs j from 0 to 9, because the table has 12 entries
                                            // minus LAST_INDEX 2. Each integer zero form is
                                            // prefixed with "(char)", so "(char)0x0u" matches,
                                            // while "(char) 0" with a space does not.
                                            for (int i = _csharpIntegerDefaultInitValues.Length - LAST_INDEX, j = 0; j < i; j++)
                                            {
                                                // example: (char)0x0, (char)0, (char)0u, (char)0l, (char)0ul, (char)0x0u
                                                if (fieldInitValue == "(char)" + _csharpIntegerDefaultInitValues[j])
                                                    return true;
                                            }
                                        }
                                        #endregion

                                        #region [VB] Char initializations
                                        // VB char defaults include Nothing, an empty string, a new
                                        // Char, and the named null-character constants, all in
                                        // lowercase to match the lowered text.
                                        if (language == CodeObjectModel.Reflection.ProjectLanguage.VisualBasic)
                                        {
                                            // An exact match against the lowercased text; for
                                            // example "ChrW(0)" becomes "chrw(0)" and is found.
                                            if (Array.IndexOf(_vbCharDefaultInitValues, fieldInitValue) >= 0)
                                                return true;
                                        }
                                        #endregion

                                        // error
                                        break;
                                }
                            }
                        }
                    }
                }
            }

            // Reached for struct fields, non-listed types, missing initializers, and any
            // non-default value.
            return false;
        }
        #region Corrections
        // Repeats Check's class-member and initializer lookups on the element it is given, so it
        // does not depend on state saved by Check.
        private bool Correct_0(Reflection.IElementInfo elementInfo)
        {
            Reflection.IFieldInfo fieldInfo = elementInfo as Reflection.IFieldInfo;
            if (fieldInfo != null && fieldInfo.Parent is Reflection.IClassInfo)
            {
                // The same helper Check used, so the expression acted on is the one that was
                // reported.
                CodeObjectModel.Reflection.IExpression fieldInitExpression = Sdk.Utils.RuleUtilities.GetFieldInitExpression(fieldInfo);
                if (fieldInitExpression != null)
                {
                    // Wraps the raw init expression in a new element info, so Comment can act on
                    // it without a field-level wrapper.
                    Reflection.IExpressionElementInfo expressionInfo = new Sdk.Reflection.ExpressionElementInfo();
                    expressionInfo.Expression = fieldInitExpression;
                    expressionInfo.Comment();
                    // Reports success as soon as an init expression exists and Comment has been
                    // called.
                    return true;
                }
            }

            // False when the element is not a class field or has no initializer, for example when
            // the source changed after Check.
            return false;
        }
        #endregion
        /// <summary>
        /// Corrects the violated element.
        /// </summary>
        /// <param name="correctionOptionIndex">Index of the correction.</param>
        /// <returns>True if the solution is applied, otherwise false.</returns>
        public override bool Correct(int correctionOptionIndex)
        {
            // The base class runs first for every index, including ones rejected below.
            base.Correct(correctionOptionIndex);

            // Index 0 is the only option offered by AutoCorrectionOptions, and any other index
            // returns false.
            switch(correctionOptionIndex)
            {
                case 0:
                    return Correct_0(Element);
                default:
                    break;
            }

            return false;
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DoNotInitializeUnnecessarily"/> class with default settings.
        /// </summary>
        public DoNotInitializeUnnecessarily()
            : base()
        {
            // The settings come from the constants above; Targets is read through the overridable
            // AvailableTargets property.
            this.Title = TITLE;
            this.Severity = SEVERITY;
            this.Targets = AvailableTargets;
            this.Scopes = SCOPES;
        }
        #endregion

        #region Override Properties

        /// <summary>
        /// Gets the unique identifier of the rule.
        /// </summary>
        public override string ID
        {
            // Fixed identifier for this rule within the performance rule set.
            get { return "PE00010"; }
        }

        /// <summary>
        /// Gets the available targets for the rule.
        /// </summary>
        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        /// <summary>
        /// Gets the violation description.
        /// </summary>
        public override string ViolationDescription
        {
            get
            {
                // Empty text is returned unless the current Element is a field.
                if(base.Element != null)
                {
                    Reflection.IFieldInfo @field = base.Element as Reflection.IFieldInfo;
                    if(@field != null)
                    {
                        // The field name is passed to the shared description helper, presumably
                        // for insertion into the message text.
                        return GetPerformanceRulesViolationDescription(
                            @field.Name
                        );
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the correction description.
        /// </summary>
        public override string CorrectDescription
        {
            // Mirrors ViolationDescription's guard, but uses the fix description helper without
            // arguments.
            get
            {
                if (base.Element != null)
                {
                    Reflection.IFieldInfo @field = base.Element as Reflection.IFieldInfo;
                    if (@field != null)
                    {
                        return GetPerformanceRulesFixDescription();
                    }
                }
                return string.Empty;
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Determines whether the specified field return type information name is integral type.
        /// </summary>
        /// <param name="fieldReturnTypeInfoName">Name of the field return type info.</param>
        /// <returns>
        /// 	<c>true</c> if the specified field return type information name is integral type; otherwise, <c>false</c>.
        /// </returns>
        private bool IsIntegralType(string fieldReturnTypeInfoName)
        {
            // Despite its name, this also accepts the real types, Boolean and Char. It acts as the
            // gate for Check's switch, so a type added here but not there can only be reported
            // through the null-literal test.
            switch (fieldReturnTypeInfoName)
            {
                case "System.Byte":
                case "System.SByte":
                case "System.Int16":
                case "System.Int32":
                case "System.Int64":
                case "System.UInt16":
                case "System.UInt32":
                case "System.UInt64":
                case "System.Single":
                case "System.Double":
                case "System.Decimal":
                case "System.Boolean":
                case "System.Char":
                    return true;
            }
            // Strings, enums, and reference types fail here, so Check never examines their
            // initializers.
            return false;
        }

        /// <summary>
        /// Gets the field init expression string value.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <returns>A <see cref="System.String"/> value.</returns>
        private string GetFieldInitExpressionStringValue(CodeObjectModel.Reflection.IExpression expression)
        {
            // Returns the raw source text of the initializer's region, with no trimming or
            // normalization. Check's exact table matches therefore depend on this text being
            // exactly the literal.
            return Sdk.Core.Utils.FileUtilityServiceProxy.GetProjectFileRegionContent(expression.ProjectFile, expression.Region);
        }
        #endregion
    }
}
