/*
 * Flags calls to SaveAs on System.Web.HttpPostedFile in analyzed code. Check turns the incoming
 * element into an expression and requires an invocation. It then finds the invocation's
 * member-access part, matches its last identifier by name, and resolves that identifier to a
 * method declared by HttpPostedFile. On a match it stores the expression's info in Element and
 * _expressionInfo. ViolationDescription and CorrectDescription read _expressionInfo, so they
 * return empty text until a match is recorded. The rule gives only manual advice, because
 * CanCorrect and Correct always report false.
 */
using System;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Rules.AspNet
{
	/// <summary>
	/// Title:		Do not use SaveAs method to store uploaded files
	/// ID:			AN00004		
	/// Category:	TalreLio.AspNet
	/// Severity:	Suggestion
	/// Scope:		All
	/// Target:		Expression
	/// 
	/// <remarks>
	/// Reports calls to HttpPostedFile.SaveAs. Instead, read the data 
	/// from the incoming stream and save it directly to the appropriate 
	/// data store.
	/// </remarks>
	/// </summary>
	[Serializable]
	[Category("TalreLio.AspNet")]
	[ModificationDate("12/28/2009")]
	public class DoNotUseSaveAsMethodToStoreUploadedFiles
		: TalreLioAspNetRuleBase
	{
		#region Ctor and propeties

		private const string TITLE		= 
			"Do not use SaveAs method to store uploaded files";
		private const SeverityLevel SEVERITY	= SeverityLevel.Information;
		private const RuleScopes SCOPES		= RuleScopes.AllProjects | 
			RuleScopes.EntireSolution | RuleScopes.Class | RuleScopes.ClassContent | 
			RuleScopes.Expression | RuleScopes.Field | RuleScopes.File | RuleScopes.Member | 
			RuleScopes.Method | RuleScopes.Project | RuleScopes.Statement | 
			RuleScopes.SelectedClassContent | RuleScopes.Solution | RuleScopes.Variable;

		private const RuleTargets AVAILABLE_TARGETS		= RuleTargets.Expression;
		private IExpressionInfo	_expressionInfo;

		public override string[] AutoCorrectionOptions
		{
			get {
				// One fixed advice string is returned whatever the last Check found, since no
				// correction is ever applied.
				return new string[] 
				{
					"Manually read data from the incoming stream and save it directly "+
					"to the appropriate data store"
				};
			}
		}

		public override bool SkipOnCheckAll
		{
			get {
				return true;
			}
		}

		public override bool CanCorrect
		{
			// The getter ignores the setter: the value stored in the inherited _canCorrect is
			// never read here, and the answer stays false.
			get {
				return false;
			}
			set {
				_canCorrect = value;
			}
		}

		/// <summary>
		/// Checks if the current element violates the rule.
		/// </summary>
		/// <param name="element">
		/// The element to check.
		/// </param>
		/// <returns>
		/// 	<c>true</c> if the element violates the rule; 
		/// otherwise, <c>false</c>.
		/// </returns>
		public override bool Check(IElementInfo element)
		{
			IExpression expr = null;
			// Elements come either wrapping an expression or as expression info, which the factory
			// converts; any other element leaves expr null, and Check returns false.
			IExpressionElementInfo e = element as IExpressionElementInfo;
			if (e != null)
			{
				expr = e.Expression;
			}
			else
			{
				IExpressionInfo exprInfo = element as IExpressionInfo;
				if (exprInfo != null)
				{
					expr = CodeElementFactory.GetExpression(exprInfo);
				}
			}

			if (expr != null 
				&& expr.ExpressionType == ExpressionType.Invocation)
			{
				bool caseSensitive = expr.Unit.Project.CaseSensitive;
				IType parentType = expr.ParentType;
				// For a call such as file.SaveAs(path), this member-access part holds file.SaveAs,
				// and its last identifier is SaveAs.
				IExpression fExpr = expr.FindByType(ExpressionType.MemberAccess);

				if (fExpr != null)
				{
					IdentifierCollection identifiers = fExpr.Identifiers;
					if (identifiers != null && identifiers.Count > 0)
					{
						IIdentifier id = identifiers.LastItem;
						if (id != null && IsSaveAsMethod(id.Name))
						{
							// Resolution makes sure the name binds to an actual method, looked up
							// from the member-access expression's own parent type.
							object obj = RuleUtilities.ResolveIdentifierDefinition(
								id, fExpr, fExpr.ParentType as IClassBase, true);

							if (obj != null)
							{
								IMethod prop = obj as IMethod;
								if (prop != null)
								{
									IClassInterface ci = 
										prop.Parent as IClassInterface;
									
									if (ci != null)
									{
										string fqName = ci.FullyQualifiedName;
										// The declaring class name is compared ignoring case, so
										// any casing of System.Web.HttpPostedFile matches.
										if (fqName != null 
											&& string.Equals(
											"System.Web.HttpPostedFile", 
											fqName, 
											StringComparison.OrdinalIgnoreCase))
										{
											// These fields are set before the round-trip test, so
											// _expressionInfo stays set even if Check then returns
											// false. Nothing in this class resets it, so later
											// descriptions may reflect an earlier match.
											Element = CodeElementInfoFactory.GetExpressionInfo(expr);
											_expressionInfo = (IExpressionInfo)Element;

											IExpression correctedExpression = null;
											try 
											{
												correctedExpression = 
													CodeElementFactory.GetExpression(
													(IExpressionInfo)Element);
											} 
											catch(Exception)
											{
											}

											// The info must map back to the very same expression
											// object. A thrown exception leaves null, which counts
											// as a mismatch and reports no violation.
											if (correctedExpression == null 
												|| correctedExpression != expr) {
												return false;
											}

											_canCorrect			= false;					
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

		bool Correct_0(IElementInfo elementInfo)
		{
			return false;
		}

		public DoNotUseSaveAsMethodToStoreUploadedFiles()
		{
			this.Title			= TITLE;
			this.Severity		= SEVERITY;
			this.Targets		= AvailableTargets;
			this.Scopes			= SCOPES;
		}

		/// <summary>
		/// Gets the rule ID.
		/// </summary>
		public override string ID
		{
			get {
				return "AN00004";
			}
		}

		public override RuleTargets AvailableTargets
		{
			get {
				return RuleTargets.Expression;
			}
		}

		/// <summary>
		/// Gets the violation description.
		/// </summary>
		public override string ViolationDescription
		{
			get {
				if (_expressionInfo != null)
				{
					return GetAspNetRulesViolationDescription();
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the correct description.
		/// </summary>
		public override string CorrectDescription
		{
			get {
				if (_expressionInfo != null)
				{									
					return GetAspNetRulesFixDescription();
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Every correction index is refused, which matches CanCorrect always being false.
		/// </summary>
		public override bool Correct(int correctionOptionIndex)
		{
			return false;
		}

		#endregion Ctor and propeties
		#region Checking/Correcting

		#endregion Checking/Correcting
		#region Public descriptions


		#endregion Public descriptions

		#region Private helpers
		
		/// <summary>
		/// The comparison is ordinal and ignores case, so "saveAs" matches and null does not. It
		/// ignores the project's case-sensitivity setting.
		/// </summary>
		bool IsSaveAsMethod(string methodName)
		{
			if (string.Equals("SaveAs", methodName, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			return false;
		}
		#endregion Private helpers		
	}
}
