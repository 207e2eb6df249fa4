/*
 * Flags a member access made through 'base' in C# or 'MyBase' in VB when the accessed member is an
 * instance member inherited from an ancestor type and the calling type has no member of that name.
 * It offers to rewrite the access as 'this' or 'Me'. Check resolves the expression and decides,
 * through IsBaseMember, IsNonStaticBaseMember and HasLocalOverridedMember, whether the access
 * qualifies. Once it does, Check caches the member name in _memberCall and the expression info in
 * Element. The description properties, AutoCorrectionOptions and Correct all read that cached
 * state, so they depend on a prior Check on the same rule instance.
 */
using System;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;
using System.Globalization;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;

namespace TalreLio.CodeItRight.Rules.Usage
{
    /// <summary>
    /// TalreLio CodeItRight rule create for the TalreLio CodeItRight Usage
    /// using CodeItRight SDK 2.0.
    /// </summary>
    [Serializable]
    [ModificationDate("12/08/2009")]
    [Category("TalreLio.Usage")]
    public class DoNotPrefixCallsWithBaseUnlessNeeded : TalreLioUsageRuleBase
    {
        #region Constants

        /// <summary>
        /// Rule title constant.
        /// </summary>
        private const string TITLE = "Do not prefix calls with 'base' ('MyBase' in Visual Basic) unless local implementation exists";
        /// <summary>
        /// Rule severity constant.
        /// </summary>
        private const SeverityLevel SEVERITY = SeverityLevel.Error;
        /// <summary>
        /// Rule scopes constant.
        /// </summary>
        private const RuleScopes SCOPES = RuleScopes.ExpressionManager;
        /// <summary>
        /// Rule available targets constant.
        /// </summary>
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.TalreLioUsageExpression;

        #endregion Constants

        #region Private Fields

        /// <summary>
        /// Cached member call text value.
        /// </summary>
        private string _memberCall;

        #endregion Private Fields

        #region Constructor

        /// <summary>
        /// Create new object and initialize rule information.
        /// </summary>
        public DoNotPrefixCallsWithBaseUnlessNeeded()
        {
            // Targets is read from the AvailableTargets property, which returns AVAILABLE_TARGETS,
            // rather than from the constant directly.
            this.Title = TITLE;
            this.Severity = SEVERITY;
            this.Targets = AvailableTargets;
            this.Scopes = SCOPES;
        }

        #endregion Constructor

        #region Rule Properties

        /// <summary>
        /// Violation rule ID. Should be unnigue in rules assembly.
        /// </summary>
        public override string ID
        {
            get { return "US00017"; }
        }

        /// <summary>
        /// Gets available rule targets.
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
                // Element holds whatever Check last stored; if it is not an expression info, the
                // description is the empty string.
                IExpressionInfo expressionInfo = Element as IExpressionInfo;
                if (expressionInfo != null)
                {
                    // C# is assumed when the project file or project is missing, so an expression
                    // without project information gets the 'base' wording.
                    ProjectInfoLanguage language = ProjectInfoLanguage.CSharp;
                    if (expressionInfo != null && expressionInfo.ProjectFile != null && expressionInfo.ProjectFile.Project != null)
                        language = expressionInfo.ProjectFile.Project.Language;
                    // Index 0 selects the C# text and 1 the VB text of the shared usage-rule
                    // descriptions, both formatted with the cached member name; a project in any
                    // other language falls through to the empty string.
                    if (language == ProjectInfoLanguage.CSharp)
                        return GetUsageRulesViolationDescription(0, _memberCall);
                    else if (language == ProjectInfoLanguage.VB)
                        return GetUsageRulesViolationDescription(1, _memberCall);
                }
                return string.Empty;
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
                IExpressionInfo expressionInfo = Element as IExpressionInfo;
                if (expressionInfo != null)
                {
                    ProjectInfoLanguage language = ProjectInfoLanguage.CSharp;
                    if (expressionInfo != null && expressionInfo.ProjectFile != null && expressionInfo.ProjectFile.Project != null)
                        language = expressionInfo.ProjectFile.Project.Language;
                    // Uses the same language mapping as ViolationDescription, but the indices
                    // select the fix text instead of the violation text.
                    if (language == ProjectInfoLanguage.CSharp)
                        return GetUsageRulesFixDescription(0, _memberCall);
                    else if (language == ProjectInfoLanguage.VB)
                        return GetUsageRulesFixDescription(1, _memberCall);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Current rule available auto correction options descriptions strings collection.
        /// </summary>
        /// <value>The auto correction options.</value>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                if (Element != null)
                {
                    IExpressionInfo expressionInfo = Element as IExpressionInfo;
                    if (expressionInfo != null)
                    {
                        ProjectInfoLanguage language = ProjectInfoLanguage.CSharp;
                        if (expressionInfo != null && expressionInfo.ProjectFile != null && expressionInfo.ProjectFile.Project != null)
                            language = expressionInfo.ProjectFile.Project.Language;
                        // Exactly one option is returned, matching index 0 in Correct; e.g. with
                        // _memberCall "Dispose" in C# the text reads: Change 'base' prefix on
                        // 'this' to "Dispose" call.
                        if (language == ProjectInfoLanguage.CSharp)
                            return new string[] { 
                                string.Format(CultureInfo.InvariantCulture, 
                                "Change 'base' prefix on 'this' to \"{0}\" call.", _memberCall) };
                        else if (language == ProjectInfoLanguage.VB)
                            return new string[] { 
                                string.Format(CultureInfo.InvariantCulture,
                                "Change 'MyBase' prefix on 'Me' to \"{0}\" call.", _memberCall) };
                    }
                }

                // An empty array means no auto-correction is offered: no element, a non-expression
                // element, or a language other than C# and VB.
                return new string[0];
            }
        }
        
        #endregion

        #region Rule Methods

        /// <summary>
        /// Method must implement type specific checking logic.
        /// </summary>
        /// <param name="element">Checking element.</param>
        /// <returns>
        /// True if only informationtal rule and element not invalidate with this rule, otherwise return false.
        /// </returns>
        public override bool Check(IElementInfo element)
        {
            // The element may arrive as an expression element that already carries its expression,
            // or as an expression info that must be resolved through the factory; anything else
            // leaves expression null and yields false.
            IExpression expression = null;
            IExpressionElementInfo expressionElement = element as IExpressionElementInfo;
            if (expressionElement != null)
                expression = expressionElement.Expression;
            else
            {
                IExpressionInfo expressionInfo = element as IExpressionInfo;
                if (expressionInfo != null)
                    expression = CodeElementFactory.GetExpression(expressionInfo);
            }

            if (expression != null)
            {
                // Only a base access naming exactly one identifier is examined, such as base.Foo;
                // an access with zero or several identifiers is never reported.
                if (expression.ExpressionType == ExpressionType.BaseAccess && expression.Identifiers != null && expression.Identifiers.Count == 1)
                {
                    // If the member the proxy returns for this expression is static, no violation
                    // is reported; the same member later decides the project language inside
                    // IsBaseMember.
                    IMember expressionMember = ExpressionCommonProxy.GetExpressionMember(expression);
                    if (expressionMember != null && expressionMember.IsStatic)
                        return false;
                    // With a count of one, LastItem is the single identifier, the name of the
                    // accessed member.
                    IIdentifier identifier = expression.Identifiers.LastItem;
                    if (IsBaseMember(identifier, expression, expressionMember))
                    {
                        // The name and the expression info are stored before the round-trip test
                        // below, so they stay set even when Check then returns false.
                        _memberCall = identifier.Name;
                        Element = CodeElementInfoFactory.GetExpressionInfo(expression);

                        IExpression resultExpression = null;
                        // The info just stored is resolved back into an expression; any exception
                        // from that resolution is swallowed and leaves resultExpression null.
                        try
                        {
                            resultExpression = CodeElementFactory.GetExpression((IExpressionInfo)Element);
                        }
                        catch (Exception)
                        {
                            // For some cases - exception happens. Ignore error.
                        }
                        // The comparison is by reference: a violation is reported only when
                        // resolving Element gives back the very expression object that was
                        // examined, and a null or different object yields false.
                        if (resultExpression == null || resultExpression != expression)
                            return false;
                        
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// One the available auto correction options descriptions.
        /// </summary>
        /// <param name="element">Checking element.</param>
        /// <returns>
        /// True if correction was successful, otherwise return false.
        /// </returns>
        private bool Correct_0(IElementInfo elementInfo)
        {
            if (elementInfo != null)
            {
                IExpressionInfo expressionInfo = elementInfo as IExpressionInfo;
                // Correct_0 re-validates the element independently of Check: it must still be an
                // expression info of base-access type whose resolved expression is also a base
                // access.
                if (expressionInfo != null && expressionInfo.ExpressionType == ExpressionType.BaseAccess)
                {
                    IExpression expression = CodeElementFactory.GetExpression(expressionInfo);
                    if (expression != null && expression.ExpressionType == ExpressionType.BaseAccess && expression.Identifiers != null)
                    {
                        if (expression.Identifiers.Count == 1)
                        {
                            IIdentifier identifier = expression.Identifiers.LastItem;
                            // The single identifier must still equal the name cached by Check;
                            // e.g. an element now reading base.Bar when "Foo" was cached is left
                            // alone and the method returns false.
                            if (identifier != null && identifier.Name == _memberCall)
                            {
                                string memberCall = "base." + _memberCall;
                                // The replacement defaults to C# syntax; e.g. _memberCall "Foo"
                                // gives this.Foo.
                                string newMemberCall = "this." + _memberCall;

                                IProjectFileInfo projectFileInfo = expressionInfo.ProjectFile;
                                // VB is chosen only when project information is present and says
                                // VB; for MyBase.Foo the replacement becomes Me.Foo.
                                if (projectFileInfo != null && projectFileInfo.Project != null && projectFileInfo.Project.Language == ProjectInfoLanguage.VB)
                                {
                                    memberCall = "MyBase." + _memberCall;
                                    newMemberCall = "Me." + _memberCall;
                                }
                                
                                if (!string.IsNullOrEmpty(memberCall) && !string.IsNullOrEmpty(newMemberCall))
                                {
                                    // The code block of the base-access expression is replaced
                                    // with the new text, and the method reports success.
                                    expressionInfo.ReplaceCodeBlock(newMemberCall);
                                    return true;
                                }
                            }
                        }
                        
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Perform correction for current element.
        /// </summary>
        /// <returns>
        /// True if correction was successful, otherwise return false.
        /// </returns>
        public override bool Correct(int correctionOptionIndex)
        {
            // The base implementation runs first for every index; only index 0, the single option
            // listed by AutoCorrectionOptions, performs a correction, and every other index
            // returns false.
            base.Correct(correctionOptionIndex);

            switch (correctionOptionIndex)
            {
                case 0:
                    return Correct_0(Element);
            }

            return false;
        }

        #endregion

        #region Private Static Methods

        /// <summary>
        /// Checks base class member uses.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="expression">The expression.</param>
        /// <param name="expressionMember">The expression member.</param>
        /// <returns></returns>
        private bool IsBaseMember(IIdentifier identifier, IExpression expression, IMember expressionMember)
        {
            // Language defaults to C# and becomes VB only when the expression member's project
            // says so; it is passed on to every IsNonStaticBaseMember call.
            ProjectLanguage language = ProjectLanguage.CSharp;
            if (expressionMember != null && expressionMember.ProjectFile != null && expressionMember.ProjectFile.Project != null 
                && expressionMember.ProjectFile.Project.Language == ProjectLanguage.VisualBasic)
            {
                language = ProjectLanguage.VisualBasic;
            }

            // The checks below use expressionType as the calling type: the accessed member must be
            // declared in one of its ancestors and not in itself, and with no type the access is
            // not reported.
            IType expressionType = ExpressionCommonProxy.GetExpressionType(expression);

            if (expressionType != null)
            {
                // The identifier is resolved against expressionType, cast to a class. The result
                // may be a single member, a typed collection of same-named members, or an
                // ArrayList of mixed candidates, and each shape is tested in turn.
                object definition = RuleUtilities.ResolveIdentifierDefinition(identifier, expression, expressionType as IClassBase, true);
                if (definition != null)
                {
                    IMember info = definition as IMember;
                    // A constant is never reported, even when it is inherited.
                    if (info is IConstant)
                        return false;
                    else if (IsNonStaticBaseMember(info, expressionType, expressionMember, language))
                        return true;
                    else
                    {
                        // For overloads, the first candidate that passes IsNonStaticBaseMember is
                        // enough; e.g. if base.Foo resolves to a static Foo() and an instance
                        // Foo(int) declared in the base class, the second makes the access a
                        // violation.
                        MethodCollection methods = definition as MethodCollection;
                        if (methods != null)
                        {
                            for (int i = 0, l = methods.Count; i < l; i++)
                            {
                                info = methods[i];
                                if (IsNonStaticBaseMember(info, expressionType, expressionMember, language))
                                    return true;
                            }
                        }

                        PropertyCollection properties = definition as PropertyCollection;
                        if (properties != null)
                        {
                            for (int i = 0, l = properties.Count; i < l; i++)
                            {
                                info = properties[i];
                                if (IsNonStaticBaseMember(info, expressionType, expressionMember, language))
                                    return true;
                            }
                        }

                        IndexerCollection indexers = definition as IndexerCollection;
                        if (indexers != null)
                        {
                            for (int i = 0, l = indexers.Count; i < l; i++)
                            {
                                info = indexers[i];
                                if (IsNonStaticBaseMember(info, expressionType, expressionMember, language))
                                    return true;
                            }
                        }

                        EventCollection events = definition as EventCollection;
                        if (events != null)
                        {
                            for (int i = 0, l = events.Count; i < l; i++)
                            {
                                info = events[i];
                                if (IsNonStaticBaseMember(info, expressionType, expressionMember, language))
                                    return true;
                            }
                        }

                        FieldCollection fields = definition as FieldCollection;
                        if (fields != null)
                        {
                            for (int i = 0, l = fields.Count; i < l; i++)
                            {
                                info = fields[i];
                                if (IsNonStaticBaseMember(info, expressionType, expressionMember, language))
                                    return true;
                            }
                        }

                        OperatorCollection operators = definition as OperatorCollection;
                        if (operators != null)
                        {
                            for (int i = 0, l = operators.Count; i < l; i++)
                            {
                                info = operators[i];
                                if (IsNonStaticBaseMember(info, expressionType, expressionMember, language))
                                    return true;
                            }
                        }

                        // The ArrayList is scanned in order, and a constant stops the scan with
                        // false. A constant at index 0 therefore hides any qualifying member after
                        // it, while a qualifying member before it still yields true. Nested method
                        // collections are expanded; other nested collection kinds are not
                        // examined.
                        System.Collections.ArrayList infos = definition as System.Collections.ArrayList;
                        if (infos != null)
                        {
                            for (int i = 0, l = infos.Count; i < l; i++)
                            {
                                info = infos[i] as IMember;
                                if (info is IConstant)
                                    return false;
                                else if (IsNonStaticBaseMember(info, expressionType, expressionMember, language))
                                    return true;
                                else
                                {
                                    methods = infos[i] as MethodCollection;
                                    if (methods != null)
                                    {
                                        for (int j = 0, m = methods.Count; j < m; j++)
                                        {
                                            info = methods[j];
                                            if (IsNonStaticBaseMember(info, expressionType, expressionMember, language))
                                                return true;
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

        /// <summary>
        /// Determines whether [is non static base member] [the specified member].
        /// </summary>
        /// <param name="member">The member.</param>
        /// <param name="parentType">Type of the parent.</param>
        /// <param name="expressionMember">The expression member.</param>
        /// <param name="language">The language.</param>
        /// <returns>
        /// 	<c>true</c> if [is non static base member] [the specified member]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsNonStaticBaseMember(IMember member, IType parentType, IMember expressionMember, ProjectLanguage language)
        {
            // All conditions must hold: the member is an instance member, it belongs to a type
            // other than parentType, parentType inherits from that type, and parentType has no
            // member of that name. E.g. base.Run() inside class B : A, where Run is an instance
            // method of A and B declares nothing named Run, passes and is reported.
            if (member != null && !member.IsStatic && member.Parent != null && member.Parent != parentType && 
                ClassHelperProxy.IsInheritedFrom(parentType as IClassInterface, member.Parent as IClassInterface) && 
                !HasLocalOverridedMember(parentType, member))
            {
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Determines whether [has local overrideed member] [the specified parent type].
        /// </summary>
        /// <param name="parentType">Type of the parent.</param>
        /// <param name="member">The member.</param>
        /// <returns>
        /// 	<c>true</c> if [has local overrided member] [the specified parent type]; otherwise, <c>false</c>.
        /// </returns>
        private static bool HasLocalOverridedMember(IType parentType, IMember member)
        {
            // A type that is not an IClassInterface is treated as having no local member, so the
            // check falls to the other conditions.
            IClassInterface iInfo = parentType as IClassInterface;
            if (iInfo != null)
            {
                // Matching is by name only: any member SearchMembers returns for the name,
                // whatever its kind or signature, counts as a local implementation and suppresses
                // the violation. E.g. if it returns B's Run(int) for "Run", base.Run() referring
                // to A.Run() is not reported.
                MemberCollection localMembers = iInfo.SearchMembers(member.Name);
                if (localMembers != null && localMembers.Count > 0)
                    return true;
            }
            return false;
        }

        #endregion
    }
}
