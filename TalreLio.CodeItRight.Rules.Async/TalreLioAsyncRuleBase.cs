/*
 * Base for the async rules that are not naming rules. It repeats the naming base's constants,
 * return-type and suffix tests and resource-based description lookup, and adds a parameter scan
 * and an await search over method bodies. MethodBodyContainsAwait converts the reflection-level
 * method into a code-model method through CodeElementFactory and searches its expressions with a
 * callback. Description texts are found by the concrete class name, so each derived rule needs
 * embedded HTML resources named after its class. Lookup failures turn into empty strings.
 */
using System;
using System.IO;
using System.Reflection;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk;

namespace TalreLio.CodeItRight.Rules.Async
{
	/// <summary>
	/// Defines The System.Threading.Tasks lib Rule
	/// </summary>
	[Serializable()]
	public abstract class TalreLioAsyncRuleBase : TalreLioRuleBase
	{
		/// <summary>
		/// Passed to ChangeReturnType together with the new short type name when a return type is
		/// rewritten.
		/// </summary>
		protected internal const string TaskNamespaceFullName = "System.Threading.Tasks";
		protected internal const string TaskTypeName = "System.Threading.Tasks.Task";
		/// <summary>
		/// Metadata name of the generic Task with one type argument.
		/// </summary>
		protected internal const string GenericTypeTaskName = "System.Threading.Tasks.Task`1";
		protected internal const string TaskTypeShortName = "Task";
		protected internal const string AsyncSuffix = "Async";
		protected internal const string CompletedSuffix = "Completed";

		/// <summary>
		/// {0} is filled with GetType().Name; the index patterns add "_{1}" before the extension.
		/// </summary>
		private const string AsyncRulesViolationDescriptionResourcePattern = "TalreLio.CodeItRight.Rules.Async.Descriptions.Violation.{0}.html";
		private const string AsyncRulesFixDescriptionResourcePattern = "TalreLio.CodeItRight.Rules.Async.Descriptions.Fix.{0}.html";
		private const string AsyncRulesViolationDescriptionResourceIndexPattern = "TalreLio.CodeItRight.Rules.Async.Descriptions.Violation.{0}_{1}.html";
		private const string AsyncRulesFixDescriptionResourceIndexPattern = "TalreLio.CodeItRight.Rules.Async.Descriptions.Fix.{0}_{1}.html";

		/// <summary>
		/// Determines whether current method returns Task or Task<> type.
		/// </summary>
		/// <param name="methodInfo">The method</param>
		/// <returns>True - if it is. False - otherwise.</returns>
		protected internal bool IsRequiredTypeMethod(IMethodInfo methodInfo)
		{
			// A null return type counts as not Task, so callers report such methods only if their
			// other tests allow it.
			if (methodInfo.ReturnType == null)
			{
				return false;
			}
			// Matches either the plain Task or the one-argument generic form by full name, using
			// the method's case sensitivity.
			return UsageRuleUtilities.IsReturnTypeEqualsSpecifiedType(methodInfo.ReturnType, TaskTypeName, methodInfo.CaseSensitive)
				|| UsageRuleUtilities.IsReturnTypeEqualsSpecifiedType(methodInfo.ReturnType, GenericTypeTaskName, methodInfo.CaseSensitive)
				;
		}

		/// <summary>
		/// Determines whether current method has async suffix.
		/// </summary>
		/// <param name="methodInfo">The method</param>
		/// <returns>True - if it is. False - otherwise.</returns>
		protected internal bool IsAsyncSuffixMethod(IMethodInfo methodInfo)
		{
			var methodName = methodInfo.Name;
			// The suffix test is left entirely to NamingRuleUtilities.HasSuffix.
			if (NamingRuleUtilities.HasSuffix(methodName, AsyncSuffix))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Determines whether current method has out/ref parameter.
		/// </summary>
		/// <param name="methodInfo">The method</param>
		/// <returns>True - if it is. False - otherwise.</returns>
		protected internal bool HasOutRefParameter(IMethodInfo methodInfo)
		{
			// Null or empty parameter lists give false at once; otherwise the first out or ref
			// parameter found ends the scan with true.
			var parameters = methodInfo.GetParameters();
			if (parameters == null || parameters.Length == 0)
			{
				return false;
			}
			var parametersCount = parameters.Length;
			for (int i = 0; i < parametersCount; i++)
			{
				var parameter = parameters[i];
				if (parameter.IsOut || parameter.IsRef)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Determines whether current method's body contains await expr;
		/// </summary>
		/// <param name="methodInfo">The method</param>
		/// <returns>True - if it is. False - otherwise.</returns>
		protected internal bool MethodBodyContainsAwait(IMethodInfo methodInfo)
		{
			// When no code-model method or body block is available the result is false, which
			// AsyncMethodShouldHaveAwaitStatement treats as a body with no await.
			var method = CodeElementFactory.GetMethod(methodInfo);
			if (method != null && method.Block != null)
			{
				// The callback runs per statement and expression. It returns the expression itself
				// when it is an await, then tries FindByType, then FindByTypeInAllExpressions, and
				// gives null when all three miss. Any non-null search result means an await
				// exists.
				if (method.SearchForExpression(delegate(IStatement currentStatement, IExpression expression)
						{
							if (expression.ExpressionType == ExpressionType.Await)
							{
								return expression;
							}
							IExpression exprVisitPrimaryExpr = expression.FindByType(ExpressionType.Await);
							if (exprVisitPrimaryExpr != null)
							{
								return exprVisitPrimaryExpr;
							}
							var exprUnaryExpr = expression.FindByTypeInAllExpressions(ExpressionType.Await);
							if (exprUnaryExpr != null)
							{
								return exprUnaryExpr;
							}
							return null;
						}
				) != null)
				{
					return true;
				}
			}
			return false;
		}

		protected internal string GetAsyncRulesViolationResource(string resourceName)
		{
			// The name is appended to the Resources namespace as given, with no class name or
			// extension.
			return GetResourceString("TalreLio.CodeItRight.Rules.Async.Resources." + resourceName);
		}

		protected internal string GetAsyncRulesViolationDescription(int index, params object[] args)
		{
			// With index 1 on AsyncMethodShouldHaveAwaitStatement this resolves
			// "...Violation.AsyncMethodShouldHaveAwaitStatement_1.html".
			var descr = GetResourceString(string.Format(System.Globalization.CultureInfo.InvariantCulture, AsyncRulesViolationDescriptionResourceIndexPattern, this.GetType().Name, index.ToString(System.Globalization.CultureInfo.InvariantCulture)));
			if (descr != null && descr.Length > 0)
			{
				// Text is formatted only when arguments exist; a placeholder beyond args makes
				// string.Format throw, and this method does not catch it.
				if (args != null && args.Length > 0)
				{
					return string.Format(System.Globalization.CultureInfo.InvariantCulture, descr, args);
				}
				return descr;
			}
			return string.Empty;
		}

		protected internal string GetAsyncRulesViolationDescription(params object[] args)
		{
			// AsyncMethodShouldHaveAwaitStatement passes the display name, which fills {0} in
			// "...Violation.AsyncMethodShouldHaveAwaitStatement.html".
			var descr = GetResourceString(string.Format(System.Globalization.CultureInfo.InvariantCulture, AsyncRulesViolationDescriptionResourcePattern, this.GetType().Name));
			if (descr != null && descr.Length > 0)
			{
				if (args != null && args.Length > 0)
				{
					return string.Format(System.Globalization.CultureInfo.InvariantCulture, descr, args);
				}
				return descr;
			}
			return string.Empty;
		}

		protected internal string GetAsyncRulesFixDescription(int index, params object[] args)
		{
			// Indexed lookup in the Fix resource folder, formatted the same way as the violation
			// text.
			var descr = GetResourceString(string.Format(System.Globalization.CultureInfo.InvariantCulture, AsyncRulesFixDescriptionResourceIndexPattern, this.GetType().Name, index.ToString(System.Globalization.CultureInfo.InvariantCulture)));
			if (descr != null && descr.Length > 0)
			{
				if (args != null && args.Length > 0)
				{
					return string.Format(System.Globalization.CultureInfo.InvariantCulture, descr, args);
				}
				return descr;
			}
			return string.Empty;
		}

		protected internal string GetAsyncRulesFixDescription(params object[] args)
		{
			// An int first argument would bind to the indexed overload instead, so unindexed calls
			// pass strings or other objects.
			var descr = GetResourceString(string.Format(System.Globalization.CultureInfo.InvariantCulture, AsyncRulesFixDescriptionResourcePattern, this.GetType().Name));
			if (descr != null && descr.Length > 0)
			{
				if (args != null && args.Length > 0)
				{
					return string.Format(System.Globalization.CultureInfo.InvariantCulture, descr, args);
				}
				return descr;
			}
			return string.Empty;
		}

		/// <summary>
		/// Any exception during lookup or reading is swallowed and turned into an empty string.
		/// </summary>
		private string GetResourceString(string resourceName)
		{
			try
			{
				var assm = this.GetType();
				// The resource is searched only in the assembly of the concrete rule type; a null
				// stream means no exact name match.
				var stream = assm.Assembly.GetManifestResourceStream(resourceName);
				if (stream != null)
				{
					var reader = new StreamReader(stream);
					try
					{
						return reader.ReadToEnd();
					}
					finally
					{
						// Closing the reader also closes the resource stream, whether reading
						// succeeded or threw.
						reader.Close();
					}
				}
			}
			catch (Exception) { }
			return string.Empty;
		}
	}
}
