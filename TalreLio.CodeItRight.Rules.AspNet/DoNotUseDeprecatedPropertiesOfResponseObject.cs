using System;
using System.Globalization;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Rules.AspNet
{
	/// <summary>
	/// Title:		Do not use deprecated properties of Response object
	/// ID:			AN00001		
	/// Category:	TalreLio.AspNet
	/// Severity:	Suggestion
	/// Scope:		All
	/// Target:		Expression
	/// 
	/// <remarks>
	/// Use of the deprecated Response.Buffer, Response.Expires, 
	/// Response.ExpiresAbsolute, Response.CacheControl properties is 
	/// repurposed in ASP.NET 2.0 to call an HttpCachePolicy method to 
	/// set the cache page in the HTTP-compliant way.
	/// 
	/// http://msdn.microsoft.com/library/en-us/cpguide/html/cpconwritingcleanasp.asp
	/// 
	/// Examples
	/// 
	/// Bad:
	/// 
	///	Response.Expires
	///	
	///	Good:
	///	
	/// Response.Cache.SetExpires(DateTime.UtcNow + TimeSpan.FromMinutes(15));
	/// Response.Cache.SetValidUntilExpires(true);
	/// </remarks>
	/// </summary>
	[Serializable]
	[ModificationDate("12/28/2009")]
	[Category("TalreLio.AspNet")]
	public class DoNotUseDeprecatedPropertiesOfResponseObject
		: TalreLioAspNetRuleBase
	{
		#region Ctor and propeties

		/// <summary>
		/// Order matters: the index of a match is stored in _deprecatedMember and used to pick the
		/// name for the descriptions, so inserting or reordering entries changes which name a
		/// stored index refers to.
		/// </summary>
		readonly static string[] _deprecatedMembers 
			= {
				  "CacheControl"
				, "Expires"
				, "ExpiresAbsolute"
				, "Buffer"
			  };
		/// <summary>
		/// Index into _deprecatedMembers of the last violation found; -1 means none yet, and the
		/// description properties return empty text while it stays negative.
		/// </summary>
		int _deprecatedMember = -1;

		private const string TITLE		= 
			"Do not use deprecated properties of Response object";
		private const SeverityLevel SEVERITY	= SeverityLevel.Information;
		private const RuleScopes SCOPES		= RuleScopes.AllProjects | 
			RuleScopes.EntireSolution | RuleScopes.Class | RuleScopes.ClassContent | 
			RuleScopes.Expression | RuleScopes.Field | RuleScopes.File | RuleScopes.Member | 
			RuleScopes.Method | RuleScopes.Project | RuleScopes.Statement | 
			RuleScopes.SelectedClassContent | RuleScopes.Solution | RuleScopes.Variable;

		private const RuleTargets AVAILABLE_TARGETS		= RuleTargets.Expression;
		private IExpressionInfo	_expressionInfo;

		/// <summary>
		/// Initializes a new instance of the 
		/// <see cref="DoNotUseDeprecatedPropertiesOfResponseObject"/> class.
		/// </summary>
		public DoNotUseDeprecatedPropertiesOfResponseObject()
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
				return "AN00001";
			}
		}

		/// <summary>
		/// Gets the available targets for this rule.
		/// </summary>
		/// <remarks>
		/// Directly hardcoded version. May copy this to other rules instead 
		/// of using the above  constants.
		/// </remarks>
		public override RuleTargets AvailableTargets
		{
			get {
				return RuleTargets.Expression;
			}
		}

		/// <summary>
		/// Gets the auto correction options.
		/// </summary>
		public override string[] AutoCorrectionOptions
		{
			get {
				// Reading the options also resets _canCorrect, so this getter has a side effect on
				// the correction state.
				_canCorrect = false;
				if (Element != null && _deprecatedMember >= 0)
				{
					string memberName = _deprecatedMembers[_deprecatedMember];

					string typeName = "System.Web.HttpCachePolicy";
					string memberType = "class";

					// Buffer maps to a property of HttpResponse; every other entry maps to the
					// HttpCachePolicy class, so the wording switches from "class" to "property".
					if (string.Equals(memberName, "Buffer", StringComparison.Ordinal))
					{
						typeName = "HttpResponse.BufferOutput";
						memberType = "property";
					}

					return new string[] 
					{
						string.Format(CultureInfo.InvariantCulture, 
							"Use \"{0}\" {1} instead of deprecated \"{2}\" property", 
							typeName, memberType, memberName)
					};
				}
				// With no recorded violation, an empty array is returned rather than null.
				return new string[0];
			}
		}

		public override bool SkipOnCheckAll
		{
			get {
				return true;
			}
		}

		#endregion Ctor and propeties
		#region Checking/Correcting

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

			// Only field references are examined; a deprecated name in a method call or another
			// expression kind is never reported.
			if (expr != null 
				&& expr.ExpressionType == ExpressionType.MemberAccess)
			{
				bool caseSensitive = expr.Unit.Project.CaseSensitive;
				IType parentType = expr.ParentType;
				IdentifierCollection identifiers = expr.Identifiers;
				if (identifiers != null && identifiers.Count > 0)
				{
					IIdentifier id = identifiers.LastItem;
					if (id != null)
					{
						// A name match alone is not enough; the identifier must also resolve to a
						// member declared on System.Web.HttpResponse, so a user type with an
						// Expires property is not flagged.
						int i = IsDeprecatedMember(id.Name, caseSensitive);
						if (i >= 0)
						{
							object obj = RuleUtilities.ResolveIdentifierDefinition(
								id, expr, parentType as IClassBase, true);
							if(obj != null) {
								IMember prop = obj as IMember;
								if (prop != null)
								{
									IClassInterface ci = prop.Parent as IClassInterface;
									if (ci != null)
									{
										string fqName = ci.FullyQualifiedName;
										if (fqName != null 
											&& string.Equals(
											"System.Web.HttpResponse", 
											fqName, 
											StringComparison.OrdinalIgnoreCase))
										{
											// Element and _expressionInfo are set before the
											// round-trip check below, so they stay set even when
											// Check then returns false.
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

											// The element info must map back to the same
											// expression; if the conversion throws or yields a
											// different instance, the match is not reported.
											if (correctedExpression == null 
												|| correctedExpression != expr) {
												return false;
											}

											// State set here is read later by the description
											// properties, so one instance describes only the most
											// recent violation.
											_deprecatedMember	= i;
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

		/// <summary>
		/// 	<c>true</c> if the rule can correct the element; otherwise, <c>false</c>.
		/// </summary>
		public override bool CanCorrect
		{
			get {
				return false;
			}
			set {
				_canCorrect = value;
			}
		}

		#endregion Checking/Correcting
		#region Public descriptions

		/// <summary>
		/// Gets the violation description.
		/// </summary>
		public override string ViolationDescription
		{
			get {
				if (_expressionInfo != null && _deprecatedMember >= 0)
				{
					return GetAspNetRulesViolationDescription(
						_deprecatedMembers[_deprecatedMember]);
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
				if (_expressionInfo != null && _deprecatedMember >= 0)
				{
					string memberName = _deprecatedMembers[_deprecatedMember];
					
					string typeName = "System.Web.HttpCachePolicy";
					string memberType = "class";

					if (string.Equals(memberName, "Buffer", StringComparison.Ordinal))
					{
						typeName = "HttpResponse.BufferOutput";
						memberType = "property";
					}

					return GetAspNetRulesFixDescription(typeName, memberType, memberName);				
				}
				return string.Empty;
			}
		}

		#endregion Public descriptions

		#region Private helpers
		
		/// <summary>
		/// Returns the index of the matching entry, or -1. Matching always ignores case even though
		/// caseSensitive is passed in; the length test is only a quick reject before the
		/// comparison.
		/// </summary>
		int IsDeprecatedMember(string memberName, bool caseSensitive)
		{
			int len = memberName.Length;
			for (int i = 0, n = _deprecatedMembers.Length; i < n; i++)
			{
				string Member = _deprecatedMembers[i];
				if (Member != null 
					&& Member.Length == len 
					&& string.Compare(Member, memberName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return i;
				}
			}
			return -1;
		}
		#endregion Private helpers		
	}
}
