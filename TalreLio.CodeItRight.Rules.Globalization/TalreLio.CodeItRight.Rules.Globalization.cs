/*
 * Implements two globalization analysis rules that inspect parsed expressions. The first rule
 * flags string literals passed to parameters it judges localizable. It resolves the invoked method
 * or constructor, then consults Localizable attributes, overridden or implemented base members and
 * parameter-name heuristics. It then filters out matching default values, control-only text and
 * XML-like tags. The second rule flags DataTable or DataSet creations whose Locale property is
 * never set, and can insert the missing assignment. In both rules a successful Check stores state
 * in fields that the description and correction members read afterwards, so Check must succeed
 * before those members give useful output.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using TalreLio.Core.Services;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Rules.Globalization
{
	/// <summary>
	/// Rule that reports a string literal argument when the receiving parameter looks localizable.
	/// Only the first literal argument that reaches a decision settles the result, because most
	/// outcomes return instead of moving on to the next argument.
	/// </summary>
	[Serializable]
	[ModificationDate("12/11/2014")]
	[CategoryAttribute("TalreLio.Globalization")]
	[FxCopMapping("Microsoft.Globalization", new string[] { "CA1303:DoNotPassLiteralsAsLocalizedParameters" })]
	public class DoNotPassLiteralsAsLocalizedParameters : TalreLioGlobalizationRuleBase
	{
		private const string StringComparisonFullName = "System.StringComparison";

		private const string StringComparisonCurrentCulture = "StringComparison.CurrentCulture";

		private const string StringComparisonInvariantCulture = "StringComparison.InvariantCulture";

		private const string StringComparisonOrdinal = "StringComparison.Ordinal";

		private const string RULE_ID = "GL00003";

		private const string TITLE = "Do not pass literals as localized parameters";
		
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		
		private const RuleScopes SCOPES = RuleScopes.Question | RuleScopes.Method | RuleScopes.Class | RuleScopes.Namespace | RuleScopes.Property | RuleScopes.TypeDeclaration | RuleScopes.File | RuleScopes.Project | RuleScopes.Solution;
		
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Expression;

		// Six string method names; the shown methods of this class never read this array.
		private static readonly string[] _methodsToCheck = 
			new string[] { "Compare", 
                           "EndsWith", 
						   "Equals", 
						   "IndexOf", 
						   "LastIndexOf", 
						   "StartsWith" };
		
		// Display information for the member that contains the flagged call. Check sets it on
		// success and ViolationDescription reads it.
		private IMemberInfo _parentMemberInfo;

		// Offers a single manual instruction once an element has been flagged, and no options
		// otherwise. Correct always returns false, so nothing is changed automatically.
		public override string[] AutoCorrectionOptions
		{
			get
			{
				if (Element != null)
				{
					return new string[] { "Replace the string literal with a string retrieved through an instance of the ResourceManager class manually" };
				}

				return new string[] { };
			}
		}

		// The getter ignores any stored value and always reports false; the setter still forwards
		// to the base class.
		public override bool CanCorrect
		{
			get { return false; }
			set { base.CanCorrect = value; }
		}
		
		public override bool SkipOnCheckAll
		{
			get { return true; }
		}
		
		// Walks the arguments of an invocation or object creation and flags the first literal
		// whose parameter should be localized. It returns false at once if the literal sits inside
		// a type derived from System.Exception, matches the parameter's default value, holds no
		// printable character, or is made only of XML-like tags.
		public override bool Check(IElementInfo element)
		{
			IExpression ei = GetExpressionFromElement(element);            
			
			if (ei != null )
			{
				if (ei.ExpressionType == ExpressionType.Invocation || ei.ExpressionType== ExpressionType.Creation)
				{
					// Name matching in the helpers below follows the project's case-sensitivity
					// setting.
					bool isCaseSensitive = ei.Unit.Project.CaseSensitive;

					// The last inner expression is treated as the argument list, so a child's
					// position there is used as the parameter index.
					IExpression invokeExpression = ei.InnerExpressions[ei.InnerExpressions.Count - 1];
					if (invokeExpression != null)
					{
						for (int nChild = 0; nChild < invokeExpression.InnerExpressions.Count; nChild++) 
						{
							IExpression expr = invokeExpression.InnerExpressions[nChild];
						
							if (expr.ExpressionType == ExpressionType.Primary)
							{
								IExpression literalStringExpression = expr.FindByType(ExpressionType.Literal);
								if (literalStringExpression != null)
								{
									// Any literal inside an exception type ends the whole check as
									// not a violation, not just this argument.
									if (CheckOnExceptionType(literalStringExpression))
										return false;

									int paramIndex = nChild;

									IParameter localizableParameter;
									// A non-localizable parameter only skips this argument, so
									// later arguments are still examined.
									if (!ShouldBeLocalized(ei, paramIndex, isCaseSensitive, out localizableParameter))
										continue;

									string literalString = literalStringExpression.ToString();
									if (!string.IsNullOrEmpty(literalString))
									{
										// Words are split on spaces with empty entries dropped.
										// For example, a literal of only spaces yields an empty
										// array, which the control-character test below turns into
										// no violation.
										string[] stringLiterals = literalString.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

										if (IsDefaultValue(localizableParameter, literalString, stringLiterals))
											return false;

										// Some strings should not be localized even if they are assigned to parameters or 
										// whatever else we catch since they do not contain any language specific strings.
										if (!LiteralValuesHaveNonControlCharacters(literalString, stringLiterals))
											return false;
										
										// Remove literals that look like Xml tags
										List<string> newStringLiterals = new List<string>();
										// Example: "<b>Hello</b>" splits into the one word
										// "<b>Hello</b>", which starts with < and ends with >, so
										// it is removed and nothing is flagged. "<b> Hello" keeps
										// "Hello" and is flagged.
										foreach (string literal in stringLiterals)
										{
											if (!LooksLikeXmlTag(literal))
											{
												newStringLiterals.Add(literal);
											}
										}

										// If no literals left after removing the Xml tags...
										if (newStringLiterals.Count > 0 && SetElementFromExpression(literalStringExpression))
										{
											// Recorded only after the element is set, so
											// ViolationDescription can name the containing member.
											_parentMemberInfo = CodeElementInfoFactory.GetMemberInfo(ei.ParentMember);

											return true;
										}

										return false;
									}
									else
									{
										// An empty rendered literal skips all filtering and is
										// flagged directly when the element can be set.
										if (SetElementFromExpression(literalStringExpression))
										{
											_parentMemberInfo = CodeElementInfoFactory.GetMemberInfo(ei.ParentMember);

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

		// Copies the rule's constant title, severity, targets and scopes into the base rule's
		// properties.
		public DoNotPassLiteralsAsLocalizedParameters()
		{
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			Scopes = SCOPES;
		}

		#region IRule Members
		
		public override string ID
		{
			get { return RULE_ID; }
		}
		
		public override RuleTargets AvailableTargets
		{
			get { return AVAILABLE_TARGETS; }
		}
		
		// Empty until Check has both set an element and recorded the containing member.
		public override string ViolationDescription
		{
			get
			{
				if (Element != null && _parentMemberInfo != null)
				{
					return GetGlobalizationRulesViolationDescription(_parentMemberInfo.DisplayName);
				}

				return string.Empty;
			}
		}
		
		public override string CorrectDescription
		{
			get
			{
				if (Element != null)
				{
					return GetGlobalizationRulesFixDescription();
				}

				return string.Empty;
			}
		}
		
		// This rule never edits code; AutoCorrectionOptions only describes a manual change.
		public override bool Correct(int correctionOptionIndex)
		{
			return false;
		}
		#endregion

        // Returns true when the type enclosing the literal inherits from System.Exception. The
        // cast yields null for other kinds of type, and the helper is then left to handle the
        // null.
        private bool CheckOnExceptionType(IExpression expression)
        {
            IClassInterface typeInfo = expression.ParentType as IClassInterface;

            return ClassHelperProxy.IsInheritedFrom(typeInfo, "System.Exception", true);
        }

        // Resolves the invoked method or constructor and picks the parameter at the argument's
        // index. It reports false when the call cannot be resolved or has too few parameters. The
        // out parameter is set whenever a parameter exists, so Check can reuse it for the
        // default-value test.
        private bool ShouldBeLocalized(IExpression expression, int paramIndex, bool isCaseSensitive, out IParameter parameter)
        {
            parameter = null;
            IMethod execMethod = null;

            if (expression.ExpressionType == ExpressionType.Invocation)
            {
                execMethod = ExpressionEvaluatorProxy.EvaluateInvocation(expression, isCaseSensitive);
            }
            else 
            {
                execMethod = ExpressionEvaluatorProxy.EvaluateCreation(expression, isCaseSensitive);
            }

            if (execMethod != null)
            {
                ParameterCollection parameters = execMethod.Parameters;
                if (parameters != null && parameters.Count > paramIndex)
                {
                    parameter = parameters[paramIndex];
                    return ShouldBeLocalized(execMethod, parameter, paramIndex, isCaseSensitive);
                }
            }

            return false;
        }
		
		// Decides in stages whether a string parameter is localizable. A non-string parameter is
		// rejected. A Localizable attribute on the parameter (or, failing that, on the method)
		// rejects the parameter unless the attribute reads true. Name-based exceptions also reject
		// it. If base members exist, every base parameter at the same index must pass the same
		// test. Otherwise the name heuristics below decide.
		private bool ShouldBeLocalized(IMethod execMethod, IParameter parameter, int paramIndex, bool isCaseSensitive)
		{
			AttributeCollection attributes = null;
			if (execMethod != null)
			{
				if (parameter != null)
				{
					// A parameter whose type is unknown passes this filter; only a known
					// non-string type rejects it.
					if (parameter.ReturnType != null && parameter.ReturnType.FullyQualifiedName != "System.String")
                        return false;

                    if (parameter.Attributes != null && parameter.Attributes.Count > 0)
						attributes = parameter.Attributes.FindAttributesByName(new string[] { "System.ComponentModel.LocalizableAttribute" }, isCaseSensitive);
				}
				
				if (attributes == null && execMethod.Attributes != null && execMethod.Attributes.Count > 0)
					attributes = execMethod.Attributes.FindAttributesByName(new string[] { "System.ComponentModel.LocalizableAttribute" }, isCaseSensitive);
			}

			// A Localizable attribute whose value is true does not by itself make the parameter
			// localizable; it only avoids rejection, and the later stages still decide.
			if (attributes != null && attributes.Count > 0 && !GetLocalizationAttributeValue(execMethod, attributes, isCaseSensitive))
            {
                return false;
            }


            if (IsNameHeuristicException(execMethod, parameter, isCaseSensitive))
            {
                return false;
            }

			// Recursing into each base member means a Localizable(false) or an exception on any
			// overridden or implemented declaration rejects the parameter here too.
			MemberCollection basemethods = GetBaseMethods(execMethod);

			if (basemethods != null && basemethods.Count > 0)
			{
				for (int n = 0; n < basemethods.Count; n++)
				{
					IMethod baseMethod = basemethods[n] as IMethod;
					IParameter baseParameter = null;
					if (baseMethod.Parameters != null && baseMethod.Parameters.Count > paramIndex)
						baseParameter = baseMethod.Parameters[paramIndex];

					if (baseParameter != null && !ShouldBeLocalized(baseMethod, baseParameter, paramIndex, isCaseSensitive))
						return false;
				}
				
				// When base members exist and none rejects the parameter, the result is true
				// without consulting the name heuristics below.
				return true;
			}

			if (parameter != null)
			{
				string pname = parameter.Name;
				// Parameter names message, text and caption count as localizable, compared
				// ignoring case.
				if (pname.Equals("message", StringComparison.OrdinalIgnoreCase) ||
					pname.Equals("text", StringComparison.OrdinalIgnoreCase) ||
					pname.Equals("caption", StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}

				// A parameter named value counts only inside a method named Text, Caption or
				// Message, compared ignoring case.
				if (pname.Equals("value", StringComparison.OrdinalIgnoreCase))
				{
					string methodName = execMethod.Name;
					if (methodName.Equals("Text", StringComparison.OrdinalIgnoreCase) ||
						methodName.Equals("Caption", StringComparison.OrdinalIgnoreCase) ||
						methodName.Equals("Message", StringComparison.OrdinalIgnoreCase))
					{
						return true;
					}
				}
			}

			if (execMethod != null)
			{
				string methodName = execMethod.Name;
				// Console output: a format or value parameter of System.Console.Write, or of any
				// method named WriteLine, counts as localizable.
				if ((execMethod.Parent.FullyQualifiedName == "System.Console" && methodName.Equals("Write", StringComparison.OrdinalIgnoreCase)) ||
					methodName.Equals("WriteLine", StringComparison.OrdinalIgnoreCase))
				{
					if (parameter != null)
					{
						string parameterName = parameter.Name;
						if (parameterName.Equals("format", StringComparison.OrdinalIgnoreCase) ||
							parameterName.Equals("value", StringComparison.OrdinalIgnoreCase))
						{
							return true;
						}
					}
				}
			}
			
            return false;
		}

        // Finds the attribute whose resolved type is System.ComponentModel.LocalizableAttribute
        // and reads its single positional argument. It resolves names in the namespace of the
        // member's type declaration within the member's own file, and returns false when no such
        // attribute or argument is found.
        private static bool GetLocalizationAttributeValue(IMember member, AttributeCollection attributes, bool isCaseSensitive)
        {
			INamespaceDeclaration ns = member.Parent.TypeDeclarations[member.ProjectFile.FullName].NamespaceDeclaration;
			IAttribute attribute = null;
            for (int n = attributes.Count, i = 0; i < n; i++)
            {
                IAttribute a = attributes[i];
                IType type = RuleUtilities.ResolveAttributeType(ns, a.Name, isCaseSensitive);
                // The length comparison is a cheap pre-filter before the full string comparison,
                // which is ordinal and ignores case only in case-insensitive projects.
                if (type != null && type.FullyQualifiedName != null &&
                    type.FullyQualifiedName.Length == "System.ComponentModel.LocalizableAttribute".Length)
                {
                    if (string.Compare(type.FullyQualifiedName, "System.ComponentModel.LocalizableAttribute", (isCaseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        attribute = a;
                        break;
                    }
                }
            }
            
            if (attribute != null && attribute.PositionalArguments != null && attribute.PositionalArguments.Count == 1)
            {
                IExpression param = attribute.PositionalArguments[0];

                // The argument is judged by the width of its source text: four columns, as in
                // true, gives true, while false spans five columns and gives false.
                if (param.Region != null && param.Region.EndColumn - param.Region.StartColumn == "True".Length)
                {
                    // Localizable(true)
                    return true;
                }
            }

            return false;
        }
		
		// Lists calls whose string arguments are never treated as localizable. These are
		// XmlWriter.WriteString, any method named WriteProcessingInstruction, members of
		// LiteralControl and the unit-testing assert classes, and any method marked with
		// System.Diagnostics.ConditionalAttribute.
		private static bool IsNameHeuristicException(IMember execMethod, IParameter parameter, bool isCaseSensitive)
        {
            if (execMethod != null)
            {
                string methodName = execMethod.Name;

                if (execMethod.Parent.FullyQualifiedName == "System.Xml.XmlWriter" && methodName.Equals("WriteString", StringComparison.OrdinalIgnoreCase) ||
                    methodName.Equals("WriteProcessingInstruction", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                IType parentType = execMethod.Parent;
                if (parentType != null)
                {
                    string fullName = parentType.FullyQualifiedName;
                    if (fullName == "System.Web.UI.LiteralControl" ||
						fullName == "Microsoft.VisualStudio.TestTools.UnitTesting.Assert" ||
						fullName == "Microsoft.VisualStudio.TestTools.UnitTesting.CollectionAssert" ||
						fullName == "Microsoft.VisualStudio.TestTools.UnitTesting.StringAssert")
                        return true;
                }

				AttributeCollection conditionalAttributes = null;
				if (execMethod.Attributes != null && execMethod.Attributes.Count > 0)
				{
					if ((conditionalAttributes = execMethod.Attributes.FindAttributesByName(new string[] { "System.Diagnostics.ConditionalAttribute" }, isCaseSensitive)) != null &&
                        conditionalAttributes.Count > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        // Returns the member's ImplementInterfaceMembers collection. If that collection is empty
        // and the member belongs to a class or interface in a known project, it first asks the
        // parser service to update that type's base types and members, so the collection can be
        // filled on demand.
        public static MemberCollection GetBaseMethods(IMember member)
        {
			IClassInterface parent = member.Parent as IClassInterface;

			if (parent != null && member.ImplementInterfaceMembers.Count == 0 && member.ProjectFile != null && member.ProjectFile.Project != null)
			{
				bool caseSensitive = member.ProjectFile.Project.CaseSensitive;
			
                // The service lookup result is used without a null check, so this path depends on
                // the parser service being registered.
                IParserService ps = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
				ps.UpdateClassInterfaceBaseTypesAndMembers(parent, caseSensitive, true);
			}

			return member.ImplementInterfaceMembers;
		}

        // Reports true only for an optional parameter, a literal of at most one word, and a
        // default literal whose rendered text equals that word. Example: default "Hello" and
        // argument "Hello" give ["Hello"], so IndexOf finds it and Check reports no violation.
        private static bool IsDefaultValue(IParameter parameter, string literalString, string[] stringLiterals)
        {
            // If this is an optional parameter, make sure it doesn't have the string literal as its default value.
            if (!parameter.IsOptional)
                return false;

            // A multi-word literal cannot match a default value here, so it is never exempted by
            // this test.
            if (stringLiterals != null && stringLiterals.Length > 1)
                return false;

            if (parameter.InitExpression != null)
            {
                IExpression literalStringExpression = parameter.InitExpression.FindByType(ExpressionType.Literal);
                if (literalStringExpression != null)
                {
                    // Make sure the parameter's InitExpression contains the StringLiteral. A 
                    // literal that ends with special escapes (such as "\n")  doesn't get split 
                    // correctly otherwise. 

                    string pattern = literalStringExpression.ToString();
                    if (!String.IsNullOrEmpty(pattern))
                    {
                        return (Array.IndexOf(stringLiterals, pattern) >= 0);
                    }
                }
            }

            return false;
        }

        // Returns true as soon as any character in any word is not a control character. An empty
        // or null word array returns false.
        private static bool LiteralValuesHaveNonControlCharacters(string literalString, string[] stringLiterals)
        {
            if (stringLiterals != null)
            {
                for (int j = 0; j < stringLiterals.Length; j++)
                {
                    for (int i = 0; i < stringLiterals[j].Length; i++)
                    {
                        if (!Char.IsControl(stringLiterals[j][i]))
                            return true;
                    }
                }
            }
            return false;
        }

        // Example: "<b>" (length 3) counts as a tag, while "<>" (length 2) and "<a" do not.
        // Because Check splits on spaces first, "<a href='x'>" becomes "<a" and "href='x'>", and
        // neither counts as a tag.
        private static bool LooksLikeXmlTag(string literal)
        {
            string trimmedLiteral = literal.Trim();
            return ((trimmedLiteral.Length > 2) &&
                    (trimmedLiteral[0] == '<') &&
                    (trimmedLiteral[trimmedLiteral.Length - 1] == '>'));
        }
	}
    
    /// <summary>
    /// Rule that reports a new DataTable or DataSet whose Locale is never assigned, and offers to
    /// insert an assignment to the invariant or current culture.
    /// </summary>
    [Serializable]
	[ModificationDate("2/21/2018")]
	[CategoryAttribute("TalreLio.Globalization")]
	[FxCopMapping("Microsoft.Globalization", new string[] { "CA1306:SetLocaleForDataTypes" } )]
	public class SetLocaleForDataTypes : TalreLioGlobalizationRuleBase
    {
        // Name of the member containing the flagged creation; ViolationDescription reads it.
        private string _methodName;
		// Full name of the created type, taken from _types; its being set also enables the
		// correction options.
		private string _typeFullName;
		// Name of the variable or field receiving the new object; inserted code assigns Locale on
		// this name.
		private string _varOrFieldName;

		private const string GlobalizationNamespace = "System.Globalization";

		// Source text placed on the right of the inserted assignment; it is prefixed with the
		// namespace when System.Globalization is not imported.
		private const string CurrentCulture = "CultureInfo.CurrentCulture";

		private const string InvariantCulture = "CultureInfo.InvariantCulture";

		private const string LocaleProperty = "Locale";

		// The index returned by CreatationExpressionTypeIndexOf is used to read this array, so
		// both must use the same order.
		private static readonly string[] _types = { "System.Data.DataTable", "System.Data.DataSet" };

        private const string RULE_ID = "GL00008";

        private const string TITLE = "Set locale for data types";
        
        private const SeverityLevel SEVERITY = SeverityLevel.Error;
        
        private const RuleScopes SCOPES = RuleScopes.Question |
                                          RuleScopes.Method |
                                          RuleScopes.Class |
                                          RuleScopes.Namespace |
                                          RuleScopes.Property |
                                          RuleScopes.TypeDeclaration |
                                          RuleScopes.File |
                                          RuleScopes.Project |
                                          RuleScopes.Solution;
        
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Expression;
        
        // The order of these two options must match the cases in Correct: index 0 is the invariant
        // culture and index 1 is the current culture.
        public override string[] AutoCorrectionOptions
        {
            get
            {
                if (Element != null && _typeFullName != null)
				{
					return new string[] { "Explicitly set the Locale property to InvariantCulture",
                        "Explicitly set the Locale property to CurrentCulture" };
				}

				return new string[] { };
            }
        }
		
		// Flags a DataTable or DataSet creation assigned to a variable or field when no Locale
		// assignment is found. It looks in three places in turn: the creation itself, its object
		// initializer, and every reference to the variable or field. The third search runs only
		// when the expression evaluator service is available and finds at least one reference.
		public override bool Check(IElementInfo element)
        {
            IExpression ei = GetExpressionFromElement(element);
            
            if (ei != null && ei.ExpressionType == ExpressionType.Creation)
            {
                bool isCaseSensitive = ei.Unit.Project.CaseSensitive;
            
                int init_index;
                if ((init_index = RuleUtilities.CreatationExpressionTypeIndexOf(ei, _types)) >= 0)
                {
					// A creation that is not assigned to anything has no name to check or correct,
					// so it is never flagged.
					IReturnTypeContent field = ei.GetAssignedFieldOrVariable();
					if (field != null)
					{
						// Locale property of DataTable/DataSet => CultureInfo (C# = System.Globalization.CultureInfo)
						IExpression localeNode = ei.FindByType(ExpressionType.MemberAccess);
						// Property names are compared ignoring case only in case-insensitive
						// projects, because the third argument of Compare is the ignore-case flag.
						if (localeNode != null &&
							string.Compare(localeNode.Identifiers[0].Name, LocaleProperty, !isCaseSensitive) == 0)
						{
							// nothing to check anymore
							return false;
						}

						// Check for if ei is in a initializer
						IExpression objectInitializer = ei.FindByTypeInAllExpressions(ExpressionType.Expression);
						if (objectInitializer != null && objectInitializer.InnerExpressions != null)
						{
							for (int i = 0; i < objectInitializer.InnerExpressions.Count; i++)
							{
								IExpression expression = objectInitializer.InnerExpressions[i];
								if (expression.ExpressionType == ExpressionType.MemberAccess &&
									string.Compare(expression.Identifiers[0].Name, LocaleProperty, !isCaseSensitive) == 0)
								{
									// nothing to check anymore
									return false;
								}
							}
						}
						
						
						IExpressionEvaluatorService evalService = (IExpressionEvaluatorService)ServiceManager.Services.GetService(typeof(IExpressionEvaluatorService));
						if (evalService != null)
						{
							// A reference counts as setting the locale when the assignment above
							// it has exactly one identifier, named Locale.
							ExpressionCollection references = evalService.FindReferences(field);
							if (references != null && references.Count > 0)
							{
								bool found = false;
								for (int n = 0; n < references.Count; n++)
								{
									IExpression expr = references[n];
									
									IExpression memberExpr = expr.FindByTypeFromParent(ExpressionType.Assignment);
									if (memberExpr != null && memberExpr.Identifiers != null &&
										memberExpr.Identifiers.Count == 1 && string.Compare(memberExpr.Identifiers[0].Name, LocaleProperty, !isCaseSensitive) == 0)
									{
										found = true;
										break;
									}
								}


								// The three fields are recorded only after the element is set, so
								// the descriptions and corrections see consistent values.
								if (found == false && SetElementFromExpression(ei))
								{
									_varOrFieldName = ((IClassContent)field).Name;
									_methodName = ei.ParentMember.Name;
									_typeFullName = _types[init_index];
									return true;
								}
                            }
						}
					}
                }
            }

			return false;
        }
        
        // Inserts an assignment of the chosen culture to the Locale property, next to the
        // statement that holds the creation. It returns false when no variable name has been
        // recorded or the element is not a creation expression.
        private bool Correct_0(IElementInfo elementInfo, string cultureTypeFullName)
        {
			IExpressionInfo exprInfo = elementInfo as IExpressionInfo;
			if (exprInfo != null && !String.IsNullOrEmpty(_varOrFieldName))
			{
                IExpression expression = GetExpressionFromElement(elementInfo);
                if (expression != null && expression.ExpressionType == ExpressionType.Creation)
                {
                    // $var.Locale = System.Globalization.CultureInfo.InvariantCulture;
                    IStatement baseStmt = expression.ParentBlock as IStatement;
                    // When the creation's block is not itself an object-creation statement, the
                    // code steps up to an enclosing object-creation statement if there is one, and
                    // inserts before its first expression.
                    if (baseStmt != null && baseStmt.StatementType != StatementType.StatementObjectCreate)
                    {
                        if (baseStmt.Parent != null && ((IBlock)baseStmt.Parent).StatementType == StatementType.StatementObjectCreate)
							baseStmt = (IStatement)baseStmt.Parent;

                        // The last statement of the chosen block is used only when that block has
                        // no expressions of its own.
                        IStatementInfo stmt = CodeElementInfoFactory.GetStatementInfo(((IBlockContent)baseStmt).Statements[((IBlockContent)baseStmt).Statements.Count - 1]);
                        if (stmt != null)
                        {
							if (baseStmt.Expressions == null || baseStmt.Expressions.Count == 0)
                            {
                                stmt.InsertCode(Environment.NewLine + GetCodeToInsert(expression, cultureTypeFullName, false));
                            }
                            else
							{
                                IExpressionInfo exprFirstInfo = CodeElementInfoFactory.GetExpressionInfo(baseStmt.Expressions[0]);
                                if (exprFirstInfo != null)
                                {
                                    // Check whether Using System.Globalization is missing
                                    IRegion rgn = null;
									IUsing uzzing = null;
									// If System.Globalization is already imported the short
									// culture name is inserted; otherwise the assignment is fully
									// qualified.
									if (RuleUtilities.IsNamespaceImported(expression.ParentTypeDeclaration, GlobalizationNamespace, out rgn, out uzzing))
                                    {
                                        exprFirstInfo.InsertCodeBlockBefore(Environment.NewLine + GetCodeToInsert(expression, cultureTypeFullName, false));
                                    }
                                    else
                                    {
                                        exprFirstInfo.InsertCodeBlockBefore(Environment.NewLine + GetCodeToInsert(expression, cultureTypeFullName, true));
                                    }
                                }
                            }
                        }
                    }
			       else if (baseStmt != null && baseStmt.Expressions != null && baseStmt.Expressions.Count > 0)
			       {
                        // When the block is an object-creation statement, the assignment is
                        // inserted after its last expression instead.
                        IExpressionInfo exprLastInfo = CodeElementInfoFactory.GetExpressionInfo(baseStmt.Expressions[baseStmt.Expressions.Count - 1]);
                        if (exprLastInfo != null)
                        {
							// Check whether Using System.Globalization is missing
							IRegion rgn = null;
                            IUsing uzzing = null;
                            if (RuleUtilities.IsNamespaceImported(expression.ParentTypeDeclaration, GlobalizationNamespace, out rgn, out uzzing))
                            {
                                exprLastInfo.InsertCodeBlockAfter(Environment.NewLine + GetCodeToInsert(expression, cultureTypeFullName, false), true);
                            }
                            else
                            {
                                exprLastInfo.InsertCodeBlockAfter(Environment.NewLine + GetCodeToInsert(expression, cultureTypeFullName, true), true);
                            }
                        }
			          }

                    return true;
                }
			}
			
			return false;
        }

        // Copies the rule's constant title, severity, targets and scopes into the base rule's
        // properties.
        public SetLocaleForDataTypes()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }
        
        #region IRule Members
        
        public override string ID
        {
            get { return RULE_ID; }
        }
        
        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }
        
        // Empty until Check has recorded both the containing member and the created type.
        public override string ViolationDescription
        {
            get
            {
				if (Element != null && _methodName != null && _typeFullName != null)
                {
					return GetGlobalizationRulesViolationDescription(_methodName, _typeFullName);
                }
                
				return string.Empty;
            }
        }
        
        public override string CorrectDescription
        {
            get
			{
				if (Element != null)
				{
					return GetGlobalizationRulesFixDescription();
				}

				return string.Empty;
            }
        }
        
        // Runs the base correction first, then applies the option chosen by index; any index other
        // than 0 or 1 returns false.
        public override bool Correct(int correctionOptionIndex)
        {
            base.Correct(correctionOptionIndex);
            
			// alert: please always check the order of correction options 
			//        in the SetLocaleForDataTypes.AutoCorrectionOptions
			switch (correctionOptionIndex)
			{
				case 0:
                    return Correct_0(Element, InvariantCulture);
                case 1:
                    return Correct_0(Element, CurrentCulture);
			}
            return false;
        }
        #endregion

        // Builds the Locale assignment text, adding a semicolon only for C# projects. Example:
        // with a variable named table and includeUsings true, it produces table.Locale =
        // System.Globalization.CultureInfo.InvariantCulture; with includeUsings false it produces
        // table.Locale = CultureInfo.InvariantCulture.
        private string GetCodeToInsert(IExpression expression, string cultureTypeFullName, bool includeUsings)
		{
			string code = string.Empty;
			if (includeUsings)
			{
				// The flag controls namespace qualification of the culture reference; no using
				// directive is added.
				code = string.Format(CultureInfo.InvariantCulture, "{0}.{1} = {2}.{3}", _varOrFieldName, LocaleProperty, GlobalizationNamespace, cultureTypeFullName);
			}
			else
			{
				code = string.Format(CultureInfo.InvariantCulture, "{0}.{1} = {2}", _varOrFieldName, LocaleProperty, cultureTypeFullName);
			}

			if (expression.Unit.Project.Language == ProjectLanguage.CSharp)
				code += ";";

			return code;
        }
    }
}
