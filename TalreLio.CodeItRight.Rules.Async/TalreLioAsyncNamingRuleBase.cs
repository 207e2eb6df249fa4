/*
 * Base for async naming rules. It holds the Task and suffix constants, tests on return type and
 * method name, and lookup of description text embedded as manifest resources in the concrete
 * rule's assembly. Resource names are built from GetType().Name, optionally with an index, so each
 * derived rule needs embedded resources named after its own class. The loaded text is treated as a
 * composite format string and filled with the caller's arguments. A missing resource or a read
 * failure yields an empty string, not an exception.
 */
using System;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Async
{
	/// <summary>
	/// Defines Async Naming Rule
	/// </summary>
	[Serializable()]
	public abstract class TalreLioAsyncNamingRuleBase : NamingRuleBase
	{
		protected internal const string TaskTypeName = "System.Threading.Tasks.Task";
		/// <summary>
		/// The `1 form is the metadata name of the one-argument generic Task.
		/// </summary>
		protected internal const string GenericTypeTaskName = "System.Threading.Tasks.Task`1";
		protected internal const string TaskTypeShortName = "Task";
		protected internal const string AsyncSuffix = "Async";
		protected internal const string CompletedSuffix = "Completed";
		/// <summary>
		/// {0} is the concrete class name, giving for example
		/// "...Violation.AsyncMethodShouldHaveAsyncSuffix.html"; the index patterns add "_{1}".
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
		protected internal bool IsRequiredTypeMethod(TalreLio.CodeItRight.Sdk.Core.Reflection.IMethodInfo methodInfo)
		{
			// A method without a return type never counts as returning Task.
			if (methodInfo.ReturnType == null)
			{
				return false;
			}
			// Either the plain or the generic metadata name satisfies the test, with case
			// sensitivity taken from the method.
			return UsageRuleUtilities.IsReturnTypeEqualsSpecifiedType(methodInfo.ReturnType, TaskTypeName, methodInfo.CaseSensitive)
				   || UsageRuleUtilities.IsReturnTypeEqualsSpecifiedType(methodInfo.ReturnType, GenericTypeTaskName, methodInfo.CaseSensitive)
				;
		}

		/// <summary>
		/// Determines whether current method has async suffix.
		/// </summary>
		/// <param name="methodInfo">The method</param>
		/// <returns>True - if it is. False - otherwise.</returns>
		protected internal bool IsAsyncSuffixMethod(TalreLio.CodeItRight.Sdk.Core.Reflection.IMethodInfo methodInfo)
		{
			var methodName = methodInfo.Name;
			// The suffix test is delegated entirely to NamingRuleUtilities.HasSuffix.
			if (NamingRuleUtilities.HasSuffix(methodName, AsyncSuffix))
			{
				return true;
			}
			return false;
		}

		protected internal string GetAsyncRulesViolationResource(string resourceName)
		{
			// The name is appended to the Resources namespace as given, with no class name or
			// extension added.
			return GetResourceString("TalreLio.CodeItRight.Rules.Async.Resources." + resourceName);
		}

		protected internal string GetAsyncRulesViolationDescription(int index, params object[] args)
		{
			// With index 2 on AsyncMethodShouldHaveAsyncSuffix this loads
			// "...Violation.AsyncMethodShouldHaveAsyncSuffix_2.html". The invariant culture keeps
			// the digits fixed.
			var descr = GetResourceString(string.Format(System.Globalization.CultureInfo.InvariantCulture, AsyncRulesViolationDescriptionResourceIndexPattern, this.GetType().Name, index.ToString(System.Globalization.CultureInfo.InvariantCulture)));
			if (descr != null && descr.Length > 0)
			{
				// Without arguments the text is returned unformatted. With arguments, a malformed
				// brace or a placeholder beyond args makes string.Format throw, and nothing here
				// catches that.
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
			// Calls whose first argument is a string, such as the method name, bind to this params
			// overload; an int first argument selects the indexed overload instead.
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
			// Same as the indexed violation lookup, but in the Fix resource folder.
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
			// Unindexed fix text; a string or other non-int first argument lands here.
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
		/// Every exception during lookup or reading is swallowed, so callers see only an empty
		/// string.
		/// </summary>
		private string GetResourceString(string resourceName)
		{
			try
			{
				var assm = this.GetType();
				// GetManifestResourceStream returns null when no resource has exactly this name,
				// which also leads to an empty string.
				var stream = assm.Assembly.GetManifestResourceStream(resourceName);
				if (stream != null)
				{
					var reader = new System.IO.StreamReader(stream);
					try
					{
						return reader.ReadToEnd();
					}
					finally
					{
						// Closing the reader also closes the resource stream, in both the success
						// and the exception path.
						reader.Close();
					}
				}
			}
			catch (Exception) { }
			return string.Empty;
		}
	}
}
