/*
 * Reports assignments of a true value to a member named AutoPostBack, such as "ctl.AutoPostBack =
 * true", as violations that are never corrected automatically. Check accepts only member-access
 * expressions and matches their last identifier against AutoPostBack. It then climbs the parent
 * chain with GetAssignmentExpressionFromLeft to confirm the expression is the left operand of an
 * assignment, takes the right operand with GetRightExpression and tests it with IsTrueExpression.
 * On a match it stores the element info in Element and _expressionInfo, which ViolationDescription
 * and CorrectDescription read afterward, so both return empty text until Check has matched.
 */
using System;

using TalreLio.Core.Services;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Reflection;
using TalreLio.CodeItRight.Sdk.Utils;

using TalreLio.CodeObjectModel.Reflection;

using TalreLio.CodeItRight.Sdk.Rules;

namespace TalreLio.CodeItRight.Rules.AspNet
{
	using CodeObjectModel = TalreLio.CodeObjectModel.Reflection;
	/// <summary>
	/// Set the AutoPostBack property to False and call __doPostBack from your method's script
	/// </summary>
	[Serializable()]
	[CategoryAttribute("TalreLio.AspNet;TalreLio.Security")]
	[ModificationDate("08/23/2011")]
	public class AvoidSettingAutoPostBackPropertyToTrue : TalreLio.CodeItRight.Rules.AspNet.TalreLioAspNetRuleBase
	{
		/// <summary>
		/// Compared against the last identifier of the member access, with case sensitivity taken
		/// from the project setting.
		/// </summary>
		private const string AutoPostBackString = "AutoPostBack";
		private const string TITLE = "Avoid setting the AutoPostBack property to True";
		/// <summary>
		/// Rule Severity
		/// </summary>
		private const SeverityLevel SEVERITY = SeverityLevel.Error;
		/// <summary>
		/// Change rule's runtime scopes
		/// </summary>
		private const RuleScopes SCOPES = ((RuleScopes.Files | RuleScopes.Solution) | RuleScopes.Project);
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Expression;

		/// <summary>
		/// Expression info where the AutoPostBack property is set.
		/// </summary>
		private IExpressionInfo _expressionInfo;

		/// <summary>
		/// Offered only as guidance text, since Correct returns false whichever option index is
		/// passed.
		/// </summary>
		public override string[] AutoCorrectionOptions
		{
			get
			{
				return new string[]
						{
							"Make sure that user can submit form if client-side JavaScript support is disabled."
						};
			}
		}

		public override bool SkipOnCheckAll
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Can this rule's violation be automatically corrected?
		/// </summary>
		public override bool CanCorrect
		{
			// The getter reports false no matter what value the setter has stored in _canCorrect.
			get
			{
				return false;
			}
			set
			{
				this._canCorrect = value;
			}
		}

		public override bool Check(IElementInfo element)
		{
			// Get the current expression
			IExpression expression = null;
			// Elements either wrap the expression directly or are expression info that
			// CodeElementFactory must resolve; any other element type leaves expression null, and
			// Check returns false.
			IExpressionElementInfo expressionElementInfo = element as IExpressionElementInfo;
			if (expressionElementInfo != null)
				expression = expressionElementInfo.Expression;
			else
			{
				IExpressionInfo expressionInfo = element as IExpressionInfo;
				if (expressionInfo != null)
					expression = CodeElementFactory.GetExpression(expressionInfo);
			}
			// Only member accesses qualify, so a bare identifier assignment "AutoPostBack = true"
			// is an identifier expression and is not reported.
			if (expression != null && expression.ExpressionType == CodeObjectModel.ExpressionType.MemberAccess)
			{
				// Is case sensitive?
				bool caseSensitive = expression.Unit.Project.CaseSensitive;

				// Get the last identifier of the expression
				IdentifierCollection identifierCollection = expression.Identifiers;
				if (identifierCollection != null && identifierCollection.Count > 0)
				{
					// Get the last identifier
					IIdentifier lastParentIdentifier = identifierCollection.LastItem;
					if (lastParentIdentifier != null)
					{
						if (IsAutoPostBack(lastParentIdentifier.Name, caseSensitive))
						{
							// Returns null unless the member access is the left inner expression
							// of an assignment, so reads such as "if (b.AutoPostBack)" are not
							// reported.
							IExpression assignExpression = GetAssignmentExpressionFromLeft(expression, true);
							if (assignExpression != null)
							{
								IExpression rightSideOfAssignExpr = GetRightExpression(assignExpression.InnerExpressions);
								if (rightSideOfAssignExpr != null)
								{
									// Only a literal true or an identifier spelled true counts; a
									// variable or method result on the right is not reported, even
									// if it is true at runtime.
									if (IsTrueExpression(rightSideOfAssignExpr, caseSensitive))
									{
										this.Element = CodeElementInfoFactory.GetExpressionInfo(expression);

										// Do not try to correct the violation automatically
										this._expressionInfo = (IExpressionInfo)this.Element;
										// Re-resolving the stored info must give back the very
										// same expression object, compared by reference below; if
										// the lookup throws or returns another instance, the match
										// is not reported.
										IExpression cachedExpression = null;
										try
										{
											cachedExpression = CodeElementFactory.GetExpression(((IExpressionInfo)this.Element));
										}
										catch (Exception)
										{
										}
										if (cachedExpression == null || (cachedExpression != expression))
										{
											return false;
										}
										this._canCorrect = false;

										return true;
									}
								}
							}
						}
					}
				}
			}
			
			return false;
		}

		private bool Correct_0(IElementInfo elementInfo)
		{
			return false;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public AvoidSettingAutoPostBackPropertyToTrue()
		{
			// Initialize rule's basic settings
			this.Title = TITLE;
			this.Severity = SEVERITY;
			this.Targets = this.AvailableTargets;
			this.Scopes = SCOPES;
		}

		/// <summary>
		/// ID -unique-
		/// </summary>
		public override string ID
		{
			get
			{
				return "AN00005";
			}
		}

		/// <summary>
		/// Available targets list of this rule
		/// </summary>
		public override RuleTargets AvailableTargets
		{
			get
			{
				return AVAILABLE_TARGETS;
			}
		}

		public override string ViolationDescription
		{
			get
			{
				// Empty text until a Check call has reached a match and set _expressionInfo; no
				// formatting arguments are passed.
				if (this._expressionInfo != null)
				{
					return this.GetAspNetRulesViolationDescription(new object[] {  });
				}
				return string.Empty;
			}
		}

		public override string CorrectDescription
		{
			get
			{
				if (this._expressionInfo != null)
				{
					return this.GetAspNetRulesFixDescription(new object[] {  });
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Corrects the violation automatically
		/// </summary>
		public override bool Correct(int correctionOptionIndex)
		{
			return false;
		}

		private bool IsAutoPostBack(string name, bool caseSensitive)
		{
			bool isTrueExpression = false;
			// Null or empty names are rejected before the comparison, so a missing identifier name
			// yields false instead of throwing.
			if (name != null && name.Length > 0)
			{
				if (name.Equals(AutoPostBackString, (caseSensitive == true) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
				{
					isTrueExpression = true;
				}
			}
			return isTrueExpression;
		}

		private IExpression GetRightExpression(ExpressionCollection expressions)
		{
			IExpression rightExpression = null;
			bool isPreComplexExpression = false;
			// Index 1 is the assignment's right operand and index 0 its left; with fewer than two
			// inner expressions the result is null.
			if (expressions != null && (expressions.Count > 1))
			{
				IExpression expr = expressions[1];
				if (expr != null)
				{
					// A unary right side needs one extra step down, so the descent takes the first
					// inner expression twice for a plain value and three times for a unary one.
					if (expr.ExpressionType == CodeObjectModel.ExpressionType.UnaryExpression)
					{
						isPreComplexExpression = true;
					}
					expr = expr.InnerExpressions[0];
					if (expr != null)
					{
						rightExpression = expr.InnerExpressions[0];
						if (isPreComplexExpression && rightExpression != null)
						{
							rightExpression = rightExpression.InnerExpressions[0];
						}
					}
				}
			}
			return rightExpression;
		}
		
		private bool IsTrueExpression(IExpression expression, bool isCaseSensitive)
		{
			bool isTrueExpr = false;
			// Identifiers named true match in any case, while constants follow the project's case
			// setting: in a case-sensitive project the constant text "True" does not match, and
			// unary expressions never match.
			switch (expression.ExpressionType)
			{
				case CodeObjectModel.ExpressionType.IdentifierExpression:
					IdentifierCollection identifiersColl = expression.Identifiers;
					if (identifiersColl != null && identifiersColl.Count > 0)
					{
						IIdentifier rightIdentifier = identifiersColl.LastItem;
						if (rightIdentifier != null)
						{
							string expressionName = rightIdentifier.Name;
							if (expressionName != null && expressionName.Length > 0 && expressionName.Equals("true", StringComparison.OrdinalIgnoreCase))
							{
								isTrueExpr = true;
							}
						}
					}
					break;
				case CodeObjectModel.ExpressionType.ConstantExpression:
					string expressionString = expression.ToString();
					if (expressionString != null && expressionString.Length > 0)
					{
						if (expressionString.Equals("true", (isCaseSensitive == true) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
						{
							isTrueExpr = true;
						}
					}
					break;
				case CodeObjectModel.ExpressionType.UnaryExpression:
					break;
			}
			return isTrueExpr;
		}

		/// <summary>
		/// Walks upward from a left-hand candidate through the wrapper nodes around it and returns
		/// the enclosing assignment, or null when the chain of expression types differs.
		/// </summary>
		private static IExpression GetAssignmentExpressionFromLeft(IExpression parentExpression, bool checkForThisOrBaseAccess)
		{
			if (parentExpression != null)
			{
				// Only member accesses, identifiers and, when the flag is set, this or base
				// accesses can start the climb.
				if ((parentExpression.ExpressionType.Equals(CodeObjectModel.ExpressionType.MemberAccess)) || (parentExpression.ExpressionType.Equals(CodeObjectModel.ExpressionType.IdentifierExpression)) || (checkForThisOrBaseAccess && (parentExpression.ExpressionType.Equals(CodeObjectModel.ExpressionType.ThisAccess) || parentExpression.ExpressionType.Equals(CodeObjectModel.ExpressionType.BaseAccess))))
				{
					parentExpression = (parentExpression.Parent as IExpression);
					// The direct parent must be an InvocationExpression wrapper, otherwise the
					// result is null.
					if (parentExpression != null && parentExpression.ExpressionType.Equals(CodeObjectModel.ExpressionType.InvocationExpression))
					{
						IExpression tmpExpression = null;
						// Only in C# projects is a second directly nested InvocationExpression
						// layer skipped.
						if (parentExpression.Unit.Project.Language == ProjectLanguage.CSharp)
						{
							tmpExpression = (parentExpression.Parent as IExpression);
							if (tmpExpression != null && tmpExpression.ExpressionType.Equals(CodeObjectModel.ExpressionType.InvocationExpression))
							{
								parentExpression = tmpExpression;
								tmpExpression = (parentExpression.Parent as IExpression);
							}
						}
						tmpExpression = (parentExpression.Parent as IExpression);
						// Next an optional brace or bracket invocation layer is skipped, then an
						// optional unary layer through IsExpressionHasExpressionType.
						if (tmpExpression != null && tmpExpression.ExpressionType.Equals(CodeObjectModel.ExpressionType.InvocationLbraceOrLbracket))
						{
							parentExpression = tmpExpression;
							tmpExpression = (parentExpression.Parent as IExpression);
						}
						if ((tmpExpression != null)	&& IsExpressionHasExpressionType(tmpExpression))
						{
							parentExpression = tmpExpression;
							tmpExpression = (parentExpression.Parent as IExpression);
						}
						// Equality with inner expression 0 confirms that the climbed node is the
						// assignment's left side; for "x = b.AutoPostBack" the wrapper is the
						// right side, so null is returned.
						if ((tmpExpression != null) && tmpExpression.ExpressionType.Equals(CodeObjectModel.ExpressionType.AssignExpression) && (tmpExpression.InnerExpressions[0]).Equals(parentExpression))
						{
							return tmpExpression;
						}
					}
				}
			}
			return null;
		}

		private static bool IsExpressionHasExpressionType(IExpression expression)
		{
			// Only unary expressions count as an extra wrapping layer during the climb.
			if (expression.ExpressionType.Equals(CodeObjectModel.ExpressionType.UnaryExpression))
			{
				return true;
			}
			return false;
		}
	}
}
