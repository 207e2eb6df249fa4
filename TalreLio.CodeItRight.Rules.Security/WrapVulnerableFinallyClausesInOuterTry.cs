using System;
using System.Collections;
using System.Globalization;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Rules.Security
{
	/// <summary>
	/// Wrap vulnerable finally clauses in outer try
	/// </summary>
	[Serializable]
	[FxCopMapping("Microsoft.Security", new string[] { "CA2124:WrapVulnerableFinallyClausesInOuterTry" })]
	[Category("TalreLio.Security")]
	[ModificationDate("01/21/2010")]
	public class WrapVulnerableFinallyClausesInOuterTry : TalreLioSecurityRuleBase
	{
		#region Constants

		private const string TITLE = "Wrap vulnerable finally clauses in outer try";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES = RuleScopes.Methods | RuleScopes.Constructors;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;

		#endregion

		#region Fields

		[NonSerialized]
		private int _tryCounter;
		[NonSerialized]
		private bool _searchForResetSecurityMethodCall;
		[NonSerialized]
		private IStatement _outerTryStatement;

		#endregion

		#region Public constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public WrapVulnerableFinallyClausesInOuterTry()
		{
			Title		= TITLE;
			Severity	= SEVERITY;
			Targets		= AvailableTargets;
			Scopes		= SCOPES;
		}

		#endregion
		#region Public properties

		/// <summary>
		/// Gets the rule ID.
		/// </summary>
		public override string ID
		{
			get { return "SE00021"; }
		}

		/// <summary>
		/// Gets the available targets for this rule.
		/// </summary>
		public override RuleTargets AvailableTargets
		{
			get { return AVAILABLE_TARGETS; }
		}

		/// <summary>
		/// Gets the collection of avaialble auto-corrections options for this rule.
		/// </summary>
		public override string[] AutoCorrectionOptions
		{
			get
			{
				if( Element != null )
				{						
					IMethodInfo methodInfo = Element as IMethodInfo;

					if( methodInfo != null )
						return new string[] { "Place the unwrapped try-finally in an outer try block" };
				}

				return new string[0];
			}
		}
		
		/// <summary>
		/// Gets the violation description.
		/// </summary>
		public override string ViolationDescription
		{
			get
			{
				if( Element != null ) 
				{
					IMethodInfo methodInfo = Element as IMethodInfo;
					
					if( methodInfo != null )
						return GetSecurityRulesViolationDescription( methodInfo.DisplayName );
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
				if( Element != null ) 
				{
					IMethodInfo methodInfo = Element as IMethodInfo;
					
					if( methodInfo != null )
						return GetSecurityRulesFixDescription( methodInfo.DisplayName, "Undo");
				}

				return string.Empty;
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Check the element with this rule
		/// </summary>
		/// <param name="element">The element to check</param>
		public override bool Check( IElementInfo element )
		{
			IMethodInfo methodInfo = element as IMethodInfo;

			if( methodInfo != null )
			{
				StatementCollection statements = RuleUtilities.GetMethodStatements(methodInfo);

				if( statements != null )
				{
					InitFields();
					
					if( SearchForResetSecurityMethodCallInStatements(statements, methodInfo.CaseSensitive))
					{
						// Fields are cleared even on a hit, so the field holding the try found
						// here is not kept for Correct, which searches again on its own.
						InitFields();
						return true;
					}
				}
			}

			InitFields();

			return false;
		}

		/// <summary>
		/// Corrects the specified element info.
		/// </summary>
		/// <param name="elementInfo">The element info.</param>
		/// <returns>Returns <strong>true</strong> if the element has been corrected, otherwise returns <strong>false</strong></returns>
		private bool Correct_0(IElementInfo elementInfo)
		{
			IMethodInfo methodInfo = elementInfo as IMethodInfo;

			if( methodInfo != null )
			{
				StatementCollection statements = RuleUtilities.GetMethodStatements(methodInfo);

				if( statements != null )
				{
					InitFields();

					// The search is repeated here because Check does not keep its result; without
					// a remembered try there is nothing to wrap, so the correction reports
					// failure.
					if( SearchForResetSecurityMethodCallInStatements(statements, methodInfo.CaseSensitive) && _outerTryStatement != null)
					{
						// The whole try-finally is wrapped in an outer try that catches Exception,
						// so the finally no longer runs as the outermost handler.
						RuleUtilities.WrapInTryCatch(_outerTryStatement, "Exception", true);
						InitFields();
						SetDisplayedElement(methodInfo);
						return true;
					}
				}
			}

			InitFields();

			return false;
		}

		/// <summary>
		/// This method is called when the user chooses a specific auto-correction option.
		/// The rule itself knows what to fix, the index of the option concers the user specific option.
		/// </summary>
		/// <param name="correctionOptionIndex">Index of the correction option.</param>
		public override bool Correct( int correctionOptionIndex )
		{
			base.Correct( correctionOptionIndex );

			// Index 0 is the only option listed in AutoCorrectionOptions; any other index does
			// nothing.
			switch(correctionOptionIndex)
			{
				case 0:
					// Place the unwrapped try-finally in an outer try block
					return Correct_0(Element);

				default : return false;
			}
		}

		/// <summary>
		/// Initializes the fields.
		/// </summary>
		private void InitFields()
		{
			_tryCounter = 0;
			_searchForResetSecurityMethodCall = false;
			_outerTryStatement = null;
		}

		/// <summary>
		/// Search for reset security method call in statements.
		/// </summary>
		/// <param name="statements">The statements.</param>
		/// <param name="isCaseSensitive">Whether to perform a case sensitive resolution.</param>
		/// <returns>Whether the reset security method was called in statements.</returns>
		private bool SearchForResetSecurityMethodCallInStatements(StatementCollection statements, bool isCaseSensitive)
		{
			// The walk keeps its state in fields rather than locals, so every entry point resets
			// them with InitFields before and after the search; a leftover counter from an earlier
			// method would change which finally blocks are tested.
			int statementsCount = statements.Count;

			for(int i = 0; i < statementsCount; i++)
			{
				IStatement statement = statements[i];
				
				if( statement.StatementType == StatementType.Try )
				{
					// The outermost try seen is remembered so the correction can wrap it; on a
					// hit this is the try whose finally holds the call.
					if( _tryCounter == 0 )
						_outerTryStatement = statement;
					_tryCounter++;
				}
				else if( statement.StatementType == StatementType.Finally )
				{
					// Only a finally whose try is the sole enclosing one (counter exactly 1) is
					// searched; with two or more nested tries the inner finally already has an
					// outer try around it and is not reported.
					if( _tryCounter == 1 )
						_searchForResetSecurityMethodCall = true;
				}
				else if( _searchForResetSecurityMethodCall == true && statement.StatementType == StatementType.Expression
					&& SearchForResetSecurityMethodCallInExpressions( statement.Expressions, isCaseSensitive) == true  )
				{
					// The statement holding the call becomes the displayed element, so the report
					// points at the call rather than the method.
					SetDisplayedElement(CodeElementInfoFactory.GetStatementInfo(statement));
					return true;
				}

				// Recursion happens after the current statement has updated the counter, so
				// children of a try see it counted; the decrement below runs only once the
				// children are done, keeping the counter equal to the try nesting depth.
				if( statement.Statements.Count > 0 )
				{
					if( SearchForResetSecurityMethodCallInStatements(statement.Statements, isCaseSensitive) == true )
						return true;
				}

				if( statement.StatementType == StatementType.Try )
					_tryCounter--;

				if( statement.StatementType == StatementType.Finally && _tryCounter == 1 )
					_searchForResetSecurityMethodCall = false;
			}

			return false;
		}

		/// <summary>
		/// Search for reset security method call in expressions.
		/// </summary>
		/// <param name="expressions">The expressions.</param>
		/// <param name="isCaseSensitive">Whether to perform a case sensitive resolution.</param>
		/// <returns>Whether the reset security method was called in expressions.</returns>
		private bool SearchForResetSecurityMethodCallInExpressions(ExpressionCollection expressions, bool isCaseSensitive)
		{
			if( expressions != null )
			{
				int expressionsCount = expressions.Count;

				for( int i = 0; i < expressionsCount; i++ )
				{
					IExpression expression = expressions[i];
				
					if( SearchForResetSecurityMethodCallInExpression(expression, isCaseSensitive) == true )
						return true;

					if( expression.InnerExpressions != null && expression.InnerExpressions.Count > 0 )
					{
						if( SearchForResetSecurityMethodCallInExpressions(expression.InnerExpressions, isCaseSensitive) == true )
							return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Search for reset security method call in expression.
		/// </summary>
		/// <param name="expression">The expression.</param>
		/// <param name="isCaseSensitive">Whether to perform a case sensitive resolution.</param>
		/// <returns>Whether the reset security method was called in expression.</returns>
		private bool SearchForResetSecurityMethodCallInExpression(IExpression expression, bool isCaseSensitive)
		{
			if( expression.ExpressionType == ExpressionType.SimpleName && expression.Identifiers != null && expression.Identifiers.Count > 0 )
			{
				IIdentifier identifier = expression.Identifiers[0];

				// Only identifiers named Undo are resolved further; the name test is cheap and
				// keeps the resolution below off every other identifier.
				if( String.Compare(identifier.Name, "Undo", !isCaseSensitive, CultureInfo.InvariantCulture) == 0 
					&& IsResetSecurityMethodCall(identifier, expression, isCaseSensitive) )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Determines whether the specified identifier is reset security method call.
		/// </summary>
		/// <param name="identifier">The identifier.</param>
		/// <param name="expression">The expression.</param>
		/// <param name="isCaseSensitive">Whether to perform a case sensitive resolution.</param>
		/// <returns>
		/// <c>true</c> if the specified identifier is reset security method call; otherwise, <c>false</c>.
		/// </returns>
		private bool IsResetSecurityMethodCall(IIdentifier identifier, IExpression expression, bool isCaseSensitive)
		{
			IType expressionType = ExpressionCommonProxy.GetExpressionType(expression);

			if( expressionType != null )
			{
				// Resolution can yield one method, a method collection (overloads) or an ArrayList
				// mixing both, so each shape is tested in turn below.
				object identifierTypeElement = RuleUtilities.ResolveIdentifierDefinition(identifier, expression, expressionType as IClassBase, true);
				
				if( identifierTypeElement != null ) 
				{
					IMethod method = identifierTypeElement as IMethod;
			
					if( method != null && IsResetSecurityMethodCall(method, isCaseSensitive) )
						return true;

					// check if it's a method collection
					MethodCollection methodCollection = identifierTypeElement as MethodCollection;
			
					if( methodCollection != null )
					{
						int count = methodCollection.Count;
				
						for( int i = 0; i < count; i++ )
						{
							method = methodCollection[i];

							if( IsResetSecurityMethodCall(method, isCaseSensitive) )
								return true;
						}
					}

					ArrayList list = identifierTypeElement as ArrayList;

					if( list != null )
					{
						int listCount = list.Count;

						for( int i = 0; i < listCount; i++ )
						{
							method = list[i] as IMethod;

							if( method != null && IsResetSecurityMethodCall(method, isCaseSensitive) )
								return true;

							methodCollection = list[i] as MethodCollection;

							if( methodCollection != null )
							{
								int count = methodCollection.Count;
				
								for( int j = 0; j < count; j++ )
								{
									method = methodCollection[j];

									if( IsResetSecurityMethodCall(method, isCaseSensitive) )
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
		/// Determines whether the specified method is reset security method call.
		/// </summary>
		/// <param name="method">The method.</param>
		/// <param name="isCaseSensitive">Whether to perform a case sensitive resolution.</param>
		/// <returns>
		/// 	<c>true</c> if the specified method is reset security method call; otherwise, <c>false</c>.
		/// </returns>
		private bool IsResetSecurityMethodCall(IMethod method, bool isCaseSensitive)
		{
			// A method with no parent type cannot be matched to a declaring type, so it never
			// counts.
			if( method != null && method.Parent != null )
			{
				ITypeInfo typeInfo = CodeElementInfoFactory.GetTypeInfo(method.Parent);

				// Matches WindowsImpersonationContext by exact name, honoring case sensitivity, or
				// any type the assignability test accepts.
				if( String.Compare(typeInfo.FullyQualifiedName, "System.Security.Principal.WindowsImpersonationContext", !isCaseSensitive, CultureInfo.InvariantCulture) == 0
					|| typeInfo.IsAssignableFrom("System.Security.Principal.WindowsImpersonationContext") )
					return true;
			}

			return false;
		}

		#endregion
	}
}
