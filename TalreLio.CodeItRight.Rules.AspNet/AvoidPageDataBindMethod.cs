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
	[Serializable()]
	[CategoryAttribute("TalreLio.AspNet")]
	[ModificationDate("10/29/2010")]
	public class AvoidPageDataBindMethod : TalreLio.CodeItRight.Rules.AspNet.TalreLioAspNetRuleBase
	{
		/// <summary>
		/// System.Web.UI.Page string.
		/// </summary>
		private const string SystemWebUIPageString		= "System.Web.UI.Page";
		
		private const string TITLE						= "Avoid the Page.DataBind method";
		
		/// <summary>
		/// Rule Severity
		/// </summary>
		private const SeverityLevel SEVERITY			= SeverityLevel.Error;
		
		/// <summary>
		/// Change rule's runtime scopes
		/// </summary>
		private const RuleScopes SCOPES					= ((RuleScopes.Files | RuleScopes.Solution) | RuleScopes.Project);
		
		private const RuleTargets AVAILABLE_TARGETS		= RuleTargets.Expression;


		/// <summary>
		/// Expression info where the DataBind method is called.
		/// </summary>
		private IExpressionInfo _expressionInfo;
		
		public override string[] AutoCorrectionOptions
		{
			get
			{
				return new string[]
						{
							"Invoke the \"DataBind\" method for each control that you want to bind to its data source"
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
			get
			{
				return false;
			}
			set
			{
				this._canCorrect = value;
			}
		}

		/// <summary>
		/// Reports a DataBind call on a statement expression when it is made on an identifier named
		/// Page or, for an unqualified call, inside a class that is System.Web.UI.Page or inherits
		/// from it.
		/// </summary>
		public override bool Check(IElementInfo element)
		{
			// Get the current expression
			IExpression expression = null;
			IExpressionElementInfo expressionElementInfo = element as IExpressionElementInfo;
			if (expressionElementInfo != null)
				expression = expressionElementInfo.Expression;
			else
			{
				IExpressionInfo expressionInfo = element as IExpressionInfo;
				if (expressionInfo != null)
					expression = CodeElementFactory.GetExpression(expressionInfo);
			}

			// If the targeted element is a call, we're going to check its inner expression (the parser holds a call as Invocation(Primary(target), arguments))
			if (expression != null && expression.ExpressionType == CodeObjectModel.ExpressionType.Invocation)
			{
				// Get the inner expression
				expression = GetInnerExpression(expression);

				if (expression == null)
				{
					return false;
				}

				// Is case sensitive?
				bool caseSensitive = expression.Unit.Project.CaseSensitive;

				// Get the last identifier of the expression
				IdentifierCollection identifierCollection = expression.Identifiers;
				if (identifierCollection != null && identifierCollection.Count > 0)
				{
					// Get the last identifier
					IIdentifier lastIdentifier = identifierCollection.LastItem;
					// IsDataBindMethod does not guard against null, so the name check must follow
					// the null check on the identifier.
					if (lastIdentifier != null && IsDataBindMethod(lastIdentifier.Name))
					{
						// check if the datatype is System.Web.UI.Page
						IClassInterface dataTypeClass = null;

						// whether the MemberAccess's base Expression is a Page base expression
						bool isPageMemberAccess = false;

						// Check if the expression is "Page.DataBind()" expression
						if (expression.ExpressionType == CodeObjectModel.ExpressionType.MemberAccess)
						{
							isPageMemberAccess = IsPageMemberAccess(expression, caseSensitive);
						}
						// Otherwise, get the class info of the containing type
						else
						{
							// An unqualified "DataBind()" is judged by the class that contains the
							// call.
							dataTypeClass = expression.ParentType as IClassInterface;
						}

						if (dataTypeClass != null)
						{
							string className = dataTypeClass.FullyQualifiedName;

							// Check if the datatype of instanceClass is System.Web.UI.Page
							if (className != null)
							{
								// The exact name is compared ignoring case before the more costly
								// inheritance lookup against the system class.
								isPageMemberAccess = className.Equals(SystemWebUIPageString, StringComparison.OrdinalIgnoreCase);
								if (!isPageMemberAccess)
								{
									// If the parser service has no System.Web.UI.Page class,
									// derived pages cannot be recognised and only the exact type
									// matches.
									IClassInterface sysTextType = this.GetSysClass(SystemWebUIPageString);
									if (sysTextType != null)
									{
										isPageMemberAccess = ClassHelperProxy.IsInheritedFrom(dataTypeClass, sysTextType);
									}
								}
							}
						}

						if (isPageMemberAccess)
						{
							this.Element = CodeElementInfoFactory.GetExpressionInfo(expression);

							// Do not try to correct the violation automatically
							this._expressionInfo = (IExpressionInfo)this.Element;
							// Same round trip as in the other rule: the violation is dropped when
							// the stored element info does not map back to this exact expression
							// instance, though _expressionInfo stays set.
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

			return false;
		}

		private bool Correct_0(IElementInfo elementInfo)
		{
			return false;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public AvoidPageDataBindMethod()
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
				return "AN00003";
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

		private bool IsDataBindMethod(string methodName)
		{
			if (methodName.Equals("DataBind", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Assumes the parser service is registered, since the result of GetService is used without
		/// a null check.
		/// </summary>
		private IClassInterface GetSysClass(string name)
		{
			IParserService service1 = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			return service1.GetSystemClass(name, true);
		}

		private IClassInterface GetClass(string projectName, string name, bool caseSensitive)
		{
			IParserService service1 = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			return service1.GetClass(projectName, name, caseSensitive);
		}

		/// <summary>
		/// Returns the first inner expression of the expression's first inner expression.
		/// </summary>
		private IExpression GetInnerExpression(IExpression invocationExpression)
		{
			IExpression expression = null;

			ExpressionCollection levelOneInnerExpressions = invocationExpression.InnerExpressions;
			if (levelOneInnerExpressions != null && levelOneInnerExpressions.Count > 0)
			{
				levelOneInnerExpressions = levelOneInnerExpressions[0].InnerExpressions;
				if (levelOneInnerExpressions != null && levelOneInnerExpressions.Count > 0)
				{
					expression = levelOneInnerExpressions[0];
				}
			}

			return expression;
		}


		/// <summary>
		/// Resolves the type of the first identifier in a member access, looking among system
		/// classes first and then in the expression's project. The result is null when the
		/// identifier's definition or return type cannot be found. Not called anywhere in this
		/// class.
		/// </summary>
		private IClassInterface GetClassFromMemberAccessExpression(IExpression memberAccessExpression, bool isCaseSensitive)
		{
			IClassInterface resultClass = null;
			// Check for last/outmost identifier expression
			IExpression identExpr = memberAccessExpression.FindByType(CodeObjectModel.ExpressionType.IdentifierExpression);
			
			if (identExpr != null)
			{
				// Get the identifier
				IdentifierCollection identCollection = identExpr.Identifiers;
				if (identCollection != null && (identCollection.Count > 0))
				{
					IIdentifier ident = identCollection[0];
					if (ident != null)
					{
						// Get the identifier definition
						object resolvedIdentDef = RuleUtilities.ResolveIdentifierDefinition(ident, identExpr, (identExpr.ParentType as IClassBase), true);
						if (resolvedIdentDef != null)
						{
							IMember resolvedIdentDefMember = resolvedIdentDef as IMember;
							string retTypeStr = null;
							if (resolvedIdentDefMember != null)
							{
								if (resolvedIdentDefMember.ReturnType != null && resolvedIdentDefMember.ReturnType.FullyQualifiedName != null)
								{
									retTypeStr = resolvedIdentDefMember.ReturnType.FullyQualifiedName;
								}
							}
							else
							{
								IVariable resolvedIdentDefVar = resolvedIdentDef as IVariable;
								if (resolvedIdentDefVar != null)
								{
									if (resolvedIdentDefVar.ReturnType != null && resolvedIdentDefVar.ReturnType.FullyQualifiedName != null)
									{
										retTypeStr = resolvedIdentDefVar.ReturnType.FullyQualifiedName;
									}
								}
							}

							if (retTypeStr != null)
							{
								// now check if it is System class or not
								resultClass = GetSysClass(retTypeStr);
								if (resultClass == null)
								{
									// A null project name is passed on when the expression has no
									// project file or project.
									resultClass = GetClass((memberAccessExpression.ProjectFile != null) && (memberAccessExpression.ProjectFile.Project != null) ? memberAccessExpression.ProjectFile.Project.Name : null, retTypeStr, isCaseSensitive);
								}
							}
						}
					}
				}
			}

			return resultClass;
		}

		/// <summary>
		/// Checks if a MemberAccess expression's base expression is a page object
		/// </summary>
		private bool IsPageMemberAccess(IExpression memberAccessExpression, bool isCaseSensitive)
		{
			bool isPageMemberAccess = false;

			IExpression expression = GetInnerExpression(memberAccessExpression);

			if (expression != null && expression.ExpressionType == CodeObjectModel.ExpressionType.SimpleName)
			{
				// Get the last identifier of the expression
				IdentifierCollection identifierCollection = expression.Identifiers;
				if (identifierCollection != null && identifierCollection.Count > 0)
				{
					// Get the last identifier
					IIdentifier lastIdentifier = identifierCollection.LastItem;
					if (lastIdentifier != null)
					{
						string name = lastIdentifier.Name;
						if (name != null && name.Length > 0)
						{
							// Matches only the literal name, so "this.Page.DataBind()" is not
							// reported because its inner expression is not a simple name.
							if (name.Equals("Page", (isCaseSensitive == true ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase)))
							{
								isPageMemberAccess = true;
							}
						}
					}
				}
			}

			return isPageMemberAccess;
		}

	}
}
