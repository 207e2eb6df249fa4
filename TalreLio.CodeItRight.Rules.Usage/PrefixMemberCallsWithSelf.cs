/*
 * Flags a bare, unprefixed name of a non-static member of the enclosing type when it is invoked,
 * indexed, read as a property or used as an event, and offers to insert 'this.' or 'Me.' before
 * it. Check unwraps a method invocation to its name and drops static members. It then confirms the
 * kind of use through IsCall and the declaration through IsLocalMember, which resolves the
 * identifier and tests each candidate with IsNonStaticLocalMember, where constants are dropped. On
 * a hit, Check stores the member name and prefix in fields and replaces Element with the name
 * expression. The correction options, both descriptions and Correct_0 therefore all depend on
 * state left by the most recent Check. Correct_0 inserts the prefix only if the expression's last
 * identifier still matches the stored name.
 */
using System;
using System.CodeDom;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel;
using CodeObjectModel_Reflection = TalreLio.CodeObjectModel.Reflection;

using System.Globalization;

namespace TalreLio.CodeItRight.Rules.Usage
{
	[Serializable]
	[Category("TalreLio.Usage")]
	[ModificationDate("12/08/2009")]
    /// <summary>
    /// <P>When calling a local member then the expression must be prefixed by "this." (in C#) or "Me." (in Visual Basic) to indicate that the item is a member of class</P> <P>Auto-correct options supported by the rule:<BR> <UL> 
    /// <LI>"Me." or "this." prefix to member call</LI></UL></P>
    /// </summary>
    public class PrefixMemberCallsWithSelf : TalreLioUsageRuleBase
	{

		#region Constants
		//Rule info
		private const string TITLE = "Calls to local members should be prefixed with 'this.' ('Me.' in Visual Basic)";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        private const RuleScopes SCOPES = RuleScopes.MethodsAndProperties;
        /// <summary>
        /// The target is a member call, but Check accepts an element that is either an
        /// IExpressionElementInfo or an IExpressionInfo.
        /// </summary>
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.MemberCall;

		#endregion


		#region Structur
		/// <summary>
		/// This holds the prefix chosen by the last successful Check: "Me." when the expression's
		/// project is Visual Basic, and "this." in every other case, including when there is no
		/// project. It is null until Check first succeeds.
		/// </summary>
		private string _prefix;
		/// <summary>
		/// This holds the identifier name from the last successful Check. Correct_0 compares it
		/// with the expression's last identifier before editing anything.
		/// </summary>
		private string _memberCall;

		#endregion


		#region AutoCorrectionOptions
		/// <summary>
		/// Gets the attribute specific auto correction options.
		/// </summary>
		public override string[] AutoCorrectionOptions
		{
			get
			{
				if (this.Element != null)
				{
					//Check if its an expression.
					IExpressionInfo expressionInfo = this.Element as IExpressionInfo;
					// The text is built from the fields set by Check. If Element is an expression
					// that was not set by a successful Check, both fields may still be null, and
					// string.Format shows null arguments as empty text.
					if (expressionInfo != null)
					{
						return new string[] {string.Format(CultureInfo.InvariantCulture, "The call to \"{0}\" must begin with the '{1}' prefix to indicate that the item is a member of class", _memberCall, _prefix)};
					}
				}
				return new string[0];
			}
		}
		#endregion

		#region Check
		/// <summary>
		/// Checks the specified element info.
		/// </summary>
		/// <param name="element">The element info.</param>
		public override bool Check(IElementInfo element)
		{
            // The expression comes either from an expression element directly or from an
            // expression info through CodeElementFactory. If the element is neither, it stays null
            // and Check returns false.
            CodeObjectModel_Reflection.IExpression expression = null;

			//Check if its a expression or an expression element.
            IExpressionElementInfo expressionElementInfo = element as IExpressionElementInfo;
			if (expressionElementInfo != null)
			{
				//If its an expression element, get the expression
				expression = expressionElementInfo.Expression;
			}
			else
			{
				//Check if its a expression.
                IExpressionInfo expressionInfo = element as IExpressionInfo;
				if (expressionInfo != null)
				{
					expression = CodeElementFactory.GetExpression(expressionInfo);
				}
			}

            // The walk reaches the call, Invocation(Primary(name), arguments): its bare name is the member reference.
            if ((expression != null) && (expression.ExpressionType == CodeObjectModel_Reflection.ExpressionType.MethodInvokeExpression) && (expression.InnerExpressions != null) && (expression.InnerExpressions.Count > 0)
                && (expression.InnerExpressions[0].InnerExpressions != null) && (expression.InnerExpressions[0].InnerExpressions.Count > 0))
            {
                // Only this unwrapping step is taken. An expression of any other kind moves on
                // unchanged and has to be a SimpleName already in order to go further.
                expression = expression.InnerExpressions[0].InnerExpressions[0];
            }

            // Only a SimpleName with identifiers goes further; every other shape ends in false.
            if ((expression != null) && (expression.ExpressionType == CodeObjectModel_Reflection.ExpressionType.SimpleName) && (expression.Identifiers != null))
			{
                CodeObjectModel_Reflection.IMember expressionMember = ExpressionCommonProxy.GetExpressionMember(expression);
                // A static member cannot take an instance prefix, so it is never flagged. When the
                // member does not resolve, expressionMember stays null and the later checks still
                // run.
                if ((expressionMember != null) && (expressionMember.IsStatic))
                {
                    return false;
                }
                // The last identifier supplies the name that is reported, stored in _memberCall
                // and later compared by Correct_0.
                CodeObjectModel_Reflection.IIdentifier identifier = expression.Identifiers.LastItem;

                // Because && short-circuits, the more costly IsLocalMember resolution runs only
                // for names that IsCall accepts.
                if (IsCall(expression) && IsLocalMember(identifier, expression, expressionMember))
                {
                   _memberCall = identifier.Name;
                   // Element is replaced with the name expression, so the prefix is later inserted
                   // directly before the name. This happens before the round-trip test below, so
                   // Element stays replaced even when that test returns false.
                   this.Element = CodeElementInfoFactory.GetExpressionInfo(expression);

                   CodeObjectModel_Reflection.IExpression expression2 = null;
                   //sometimes the rule returns an elementinfo that can not be resolved as an expression.
                   try
                   {
                       // The cast to IExpressionInfo or the lookup may throw. The exception is
                       // swallowed, which leaves expression2 null, and Check returns false.
                       expression2 = CodeElementFactory.GetExpression((IExpressionInfo)this.Element);
                   }
                   catch (Exception) { }
                   // This is a reference comparison. The new info must map back to the very same
                   // expression object, or else Correct_0 would act on a different node.
                   if ((expression2 == null) || (expression2 != expression))
                   {
                       return false;
                   }

                   _prefix = "this.";
                   // The language is read from the expression's own project. If there is no
                   // project or no project file, the prefix stays "this.".
                   if ((expression != null) && (expression.ProjectFile != null) && (expression.ProjectFile.Project != null) && (expression.ProjectFile.Project.Language == CodeObjectModel_Reflection.ProjectLanguage.VisualBasic))
                   {
                       _prefix = "Me.";
                   }
                   return true;
                }
			}

			return false;

		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the rule ID.
		/// </summary>
		public override string ID
        { 
            get { return "US00016"; } 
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
		public override string ViolationDescription
		{
			get
			{
				IExpressionInfo expressionInfo = this.Element as IExpressionInfo;

				if (expressionInfo != null)
				{
					// The violation text is built from the name and prefix of the last successful
					// Check.
					return GetUsageRulesViolationDescription(_memberCall, _prefix);
				}

				return string.Empty;

			}
		}

		/// <summary>
		/// Gets the correct description.
		/// </summary>
		public override string CorrectDescription
		{
			get
			{
				IExpressionInfo expressionInfo = this.Element as IExpressionInfo;

				if (expressionInfo != null)
				{
					// The same two values are passed here with the prefix first, which is the
					// opposite order to ViolationDescription.
					return GetUsageRulesFixDescription(_prefix, _memberCall);
				}

				return string.Empty;
			}
		}

		#endregion

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="PrefixMemberCallsWithSelf"/> class.
		/// </summary>
		public PrefixMemberCallsWithSelf()
		{
			// The rule's constants are copied into the base properties. Targets is read through
			// the AvailableTargets override.
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			Scopes = SCOPES;

		}

		#endregion


		#region Correct
		/// <summary>
		/// Corrects the code block using the specified correction option index.
		/// </summary>
		/// <param name="correctionOptionIndex">Index of the correction option.</param>
		/// <returns></returns>
		public override bool Correct(int correctionOptionIndex)
		{
			base.Correct(correctionOptionIndex);

			switch (correctionOptionIndex)
			{
				// Correct_0 receives Element, which a successful Check has set to the SimpleName
				// expression.
				case 0: return Correct_0(this.Element);
			}
			return false;
		}

		#region Correct_0

		/// <summary>
		/// Inserts the prefix before the call.
		/// </summary>
		/// <param name="elementInfo">The element info.</param>
		/// <returns></returns>
		private bool Correct_0(IElementInfo elementInfo)
		{
            if (elementInfo != null)
            {
                IExpressionInfo expressionInfo = elementInfo as IExpressionInfo;
                // Element must still be a SimpleName expression info; for anything else Correct_0
                // makes no edit and returns false.
                if ((expressionInfo != null) && (expressionInfo.ExpressionType == CodeObjectModel_Reflection.ExpressionType.SimpleName))
                {
                    CodeObjectModel_Reflection.IExpression expression = CodeElementFactory.GetExpression(expressionInfo);

                    if ((expression != null) && (expression.ExpressionType == CodeObjectModel_Reflection.ExpressionType.SimpleName) && (expression.Identifiers != null))
                    {
                        CodeObjectModel_Reflection.IIdentifier identifier = expression.Identifiers.LastItem;
                        // The edit goes ahead only when the stored name matches the identifier and
                        // a prefix exists. Calling Correct without a prior successful Check
                        // therefore changes nothing.
                        if ((identifier != null) && (identifier.Name == _memberCall) && (_prefix != null) && (_prefix.Length > 0))
                        {
                            // The prefix is inserted as text directly before the name. For
                            // example, Foo(1) in C# becomes this.Foo(1).
                            expressionInfo.InsertCodeBlockBefore(_prefix);
                            return true;
                        }
                    }
                }

            }
			return false;
		}

		#endregion

		#endregion

        #region private boolean IsLocalMember(CodeObjectModel_Reflection.IIdentifier identifier, CodeObjectModel_Reflection.IExpression expression)
        /// <summary>
        /// The language is taken from expressionMember, and C# is the default. The identifier is
        /// resolved against the type from GetExpressionType, which is also the parent type that a
        /// candidate must belong to. The definition may be a single member, a typed collection of
        /// same-named members, or an ArrayList that mixes members and method collections. The first
        /// candidate that IsNonStaticLocalMember accepts gives true.
        /// </summary>
        private bool IsLocalMember(CodeObjectModel_Reflection.IIdentifier identifier, CodeObjectModel_Reflection.IExpression expression, CodeObjectModel_Reflection.IMember expressionMember)
        {
            CodeObjectModel_Reflection.ProjectLanguage projectLanguage = CodeObjectModel_Reflection.ProjectLanguage.CSharp;
            if ((expressionMember != null) && (expressionMember.ProjectFile != null) && (expressionMember.ProjectFile.Project != null) && (expressionMember.ProjectFile.Project.Language == CodeObjectModel_Reflection.ProjectLanguage.VisualBasic))
            {
                projectLanguage = CodeObjectModel_Reflection.ProjectLanguage.VisualBasic;
            }

            CodeObjectModel_Reflection.IType expressionType = ExpressionCommonProxy.GetExpressionType(expression);
            if (expressionType != null)
            {
                object definition = RuleUtilities.ResolveIdentifierDefinition(identifier, expression, expressionType as CodeObjectModel_Reflection.IClassBase, true);
                if (definition != null)
                {
                    CodeObjectModel_Reflection.IMember member = definition as CodeObjectModel_Reflection.IMember;
                    // A resolved constant ends the search with false. Since a constant is not a
                    // member collection, none of the collection checks below would apply to it
                    // anyway.
                    if (member is CodeObjectModel_Reflection.IConstant)
                    {
                        return false;
                    }

                    if (IsNonStaticLocalMember(member, expressionType, expressionMember, projectLanguage))
                    {
                        return true;
                    }

                    // For overloaded methods, any single overload that passes the test is enough
                    // to flag the call.
                    CodeObjectModel_Reflection.MethodCollection methodCollection = definition as CodeObjectModel_Reflection.MethodCollection;
                    if (methodCollection != null)
                    {
                        int count = methodCollection.Count;
                        for (int index = 0; index < count; index++)
                        {
                            member = methodCollection[index];
                            if (IsNonStaticLocalMember(member, expressionType, expressionMember, projectLanguage))
                            {
                                return true;
                            }
                        }
                    }

                    CodeObjectModel_Reflection.PropertyCollection propertyBaseCollection = definition as CodeObjectModel_Reflection.PropertyCollection;
                    if (propertyBaseCollection != null)
                    {
                        int count = propertyBaseCollection.Count;
                        for (int index = 0; index < count; index++)
                        {
                            member = propertyBaseCollection[index];
                            if (IsNonStaticLocalMember(member, expressionType, expressionMember, projectLanguage))
                            {
                                return true;
                            }
                        }
                    }


                    CodeObjectModel_Reflection.IndexerCollection indexerCollection = definition as CodeObjectModel_Reflection.IndexerCollection;
                    if (indexerCollection != null)
                    {
                        int count = indexerCollection.Count;
                        for (int index = 0; index < count; index++)
                        {
                            member = indexerCollection[index];
                            if (IsNonStaticLocalMember(member, expressionType, expressionMember, projectLanguage))
                            {
                                return true;
                            }
                        }
                    }

                    CodeObjectModel_Reflection.EventCollection eventCollection = definition as CodeObjectModel_Reflection.EventCollection;
                    if (eventCollection != null)
                    {
                        int count = eventCollection.Count;
                        for (int index = 0; index < count; index++)
                        {
                            member = eventCollection[index];
                            if (IsNonStaticLocalMember(member, expressionType, expressionMember, projectLanguage))
                            {
                                return true;
                            }
                        }

                    }

                    CodeObjectModel_Reflection.FieldCollection fieldCollection = definition as CodeObjectModel_Reflection.FieldCollection;
                    if (fieldCollection != null)
                    {
                        int count = fieldCollection.Count;
                        for (int index = 0; index < count; index++)
                        {
                            member = fieldCollection[index];
                            if (IsNonStaticLocalMember(member, expressionType, expressionMember, projectLanguage))
                            {
                                return true;
                            }
                        }
                    }

                    CodeObjectModel_Reflection.OperatorCollection operatorCollection = definition as CodeObjectModel_Reflection.OperatorCollection;
                    if (operatorCollection != null)
                    {
                        int count = operatorCollection.Count;
                        for (int index = 0; index < count; index++)
                        {
                            member = operatorCollection[index];
                            if (IsNonStaticLocalMember(member, expressionType, expressionMember, projectLanguage))
                            {
                                return true;
                            }
                        }
                    }


                    // Entries are tested in order. A constant entry ends the search with false,
                    // although entries before it may already have returned true.
                    System.Collections.ArrayList arrayList = definition as System.Collections.ArrayList;
                    if (arrayList != null)
                    {
                        int count = arrayList.Count;
                        for (int index = 0; index < count; index++)
                        {
                            member = arrayList[index] as CodeObjectModel_Reflection.IMember;
                            if (member is CodeObjectModel_Reflection.IConstant)
                            {
                                return false;
                            }

                            if (IsNonStaticLocalMember(member, expressionType, expressionMember, projectLanguage))
                            {
                                return true;
                            }

                            // Each entry may itself be a method collection, and every overload in
                            // it is tested.
                            methodCollection = arrayList[index] as CodeObjectModel_Reflection.MethodCollection;
                            if (methodCollection != null)
                            {
                                int count2 = methodCollection.Count;
                                for (int index2 = 0; index2 < count2; index2++)
                                {
                                    member = methodCollection[index2];
                                    if (IsNonStaticLocalMember(member, expressionType, expressionMember, projectLanguage))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // This is reached when the identifier or the expression type does not resolve, or when
            // no candidate qualifies.
            return false;
        }
        #endregion

        #region IsNonStaticLocalMember
        /// <summary>
        /// A member counts only if it is non-static and its Parent is the same object as
        /// parentType, so a member whose Parent is any other type object does not count.
        /// </summary>
        private bool IsNonStaticLocalMember(CodeObjectModel_Reflection.IMember member, CodeObjectModel_Reflection.IType parentType, CodeObjectModel_Reflection.IMember expressionMember, CodeObjectModel_Reflection.ProjectLanguage language)
        {

            if ((member != null) && (!member.IsStatic) && (member.Parent != null) && (member.Parent == parentType))
            {
                // In Visual Basic, a candidate that is the same member the expression itself
                // resolves to is not counted.
                if ((language == CodeObjectModel_Reflection.ProjectLanguage.VisualBasic) && (expressionMember == member))
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        #endregion

        #region IsCall(CodeObjectModel_Reflection.IExpression expression)
        /// <summary>
        /// Walks up from the member reference, past one primary wrapper, to decide whether the
        /// reference is being invoked, indexed, read as a property or used as an event.
        /// </summary>
        private static bool IsCall(CodeObjectModel_Reflection.IExpression expression)
        {
            //Could be event also like: this.SampleNonStatic2Function3 += delegate { };
            if ((expression != null) && (expression.ExpressionType == CodeObjectModel_Reflection.ExpressionType.SimpleName))
            {
                // For the name Foo in Foo(1), the parent is a Primary wrapper, and its parent is
                // the MethodInvokeExpression. At most one Primary level is skipped.
                expression = expression.Parent as CodeObjectModel_Reflection.IExpression;
                if ((expression != null) && (expression.ExpressionType == CodeObjectModel_Reflection.ExpressionType.Primary))
                {
                    expression = expression.Parent as CodeObjectModel_Reflection.IExpression;
                }


                if (expression != null)
                {
                    if ((expression.ExpressionType == CodeObjectModel_Reflection.ExpressionType.MethodInvokeExpression) ||
                        (expression.ExpressionType == CodeObjectModel_Reflection.ExpressionType.IndexerExpression) ||
                        (expression.ExpressionType == CodeObjectModel_Reflection.ExpressionType.PropertyInvokeExpression) ||
                        (expression.ExpressionType == CodeObjectModel_Reflection.ExpressionType.EventReferenceExpression))
                    {
                        // The language is read from the parent expression's project, and C# is the
                        // default when there is no project.
                        CodeObjectModel_Reflection.ProjectLanguage projectLanguage = CodeObjectModel_Reflection.ProjectLanguage.CSharp;
                        if ((expression != null) && (expression.ProjectFile != null) && (expression.ProjectFile.Project != null))
                        {
                            projectLanguage = expression.ProjectFile.Project.Language;
                        }

                        // In C#, the parent must also resolve to a method, a property base or an
                        // event. A parent that does not resolve, or resolves to something else,
                        // gives false.
                        if (projectLanguage == CodeObjectModel_Reflection.ProjectLanguage.CSharp)
                        {
                            CodeObjectModel_Reflection.IMember member = ExpressionCommonProxy.GetExpressionMember(expression);
                            if (member != null)
                            {
                                if ((member is CodeObjectModel_Reflection.IMethod) || (member is CodeObjectModel_Reflection.IPropertyBase) || (member is CodeObjectModel_Reflection.IEvent))
                                {
                                    return true;
                                }
                            }
                            return false;
                        }

                        // Projects in other languages accept any of the four parent kinds without
                        // resolving a member.
                        return true;
                    }
                }
            }
            // A name whose parent, after one Primary level, is not one of the four kinds, or is
            // missing, is not treated as a call.
            return false;
        }
        #endregion

    }
}
