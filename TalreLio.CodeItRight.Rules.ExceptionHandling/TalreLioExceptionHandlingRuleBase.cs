/*
 * Loads a rule's violation and fix descriptions as HTML text embedded in the rule's own assembly,
 * choosing the resource name from the concrete rule class name and an optional index. When
 * formatting arguments are given, the text is run through string.Format with the invariant
 * culture; with none it is returned unchanged. A resource that is missing, empty or unreadable
 * yields an empty string instead of an error.
 */
using System;
using System.Resources;
using System.Reflection;
using System.Security.Permissions;
using System.IO;
using System.Globalization;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Rules.ExceptionHandling
{
	/// <summary>
	/// Base class for the exception handling rules.
	/// </summary>
	[Serializable]
	public abstract class TalreLioExceptionHandlingRuleBase : TalreLioRuleBase
	{
		/// <summary>
		/// The scopes of the rules that came from the usage rules.
		/// </summary>
		protected const RuleScopes UsageScopes = RuleScopes.All;

		// Violation description
		private const string ExceptionHandlingRulesViolationDescriptionResourcePattern = "TalreLio.CodeItRight.Rules.ExceptionHandling.Descriptions.Violation.{0}.html";
		private const string ExceptionHandlingRulesFixDescriptionResourcePattern = "TalreLio.CodeItRight.Rules.ExceptionHandling.Descriptions.Fix.{0}.html";


		// Violation description with indexer
		private const string ExceptionHandlingRulesViolationDescriptionResourceIndexPattern = "TalreLio.CodeItRight.Rules.ExceptionHandling.Descriptions.Violation.{0}_{1}.html";
		private const string ExceptionHandlingRulesFixDescriptionResourceIndexPattern = "TalreLio.CodeItRight.Rules.ExceptionHandling.Descriptions.Fix.{0}_{1}.html";


		/// <summary>
		/// Builds a name such as
		/// "...Descriptions.Violation.DoNotCatchSpecifiedExceptionTypes_2.html" for index 2, so one
		/// rule can carry several violation texts.
		/// </summary>
		protected internal string GetExceptionHandlingRulesViolationDescription(int index, params object[] args)
		{
			string resource = ExceptionHandlingRulesViolationDescriptionResourceIndexPattern;
			string resourceContent = GetResourceString(string.Format(CultureInfo.InvariantCulture, resource, this.GetType().Name, index.ToString(CultureInfo.InvariantCulture)));

			if (resourceContent != null && resourceContent.Length > 0)
			{
				if (args != null && args.Length > 0)
				{
					// Arguments fill {0}, {1} and so on in the resource, so any literal braces in
					// the HTML would be read as format items.
					return string.Format(CultureInfo.InvariantCulture, resourceContent, args);
				}
				else
				{
					return resourceContent;
				}
			}

			return String.Empty;
		}

		/// <summary>
		/// Calls whose first argument is not an int, such as two strings, resolve to this unindexed
		/// overload.
		/// </summary>
		protected internal string GetExceptionHandlingRulesViolationDescription(params object[] args)
		{
			// For DoNotCatchSpecifiedExceptionTypes this becomes
			// "...Descriptions.Violation.DoNotCatchSpecifiedExceptionTypes.html".
			string resourceContent = GetResourceString(string.Format(CultureInfo.InvariantCulture, ExceptionHandlingRulesViolationDescriptionResourcePattern, this.GetType().Name));

			if (resourceContent != null && resourceContent.Length > 0)
			{
				if (args != null && args.Length > 0)
				{
					return string.Format(CultureInfo.InvariantCulture, resourceContent, args);
				}
				else
				{
					return resourceContent;
				}
			}

			return String.Empty;
		}


		/// <summary>
		/// Indexed fix text, named like the indexed violation text but under Descriptions.Fix.
		/// </summary>
		protected internal string GetExceptionHandlingRulesFixDescription(int index, params object[] args)
		{
			string resource = ExceptionHandlingRulesFixDescriptionResourceIndexPattern;
			string resourceContent = GetResourceString(string.Format(CultureInfo.InvariantCulture, resource, this.GetType().Name, index.ToString(CultureInfo.InvariantCulture)));

			if (resourceContent != null && resourceContent.Length > 0)
			{
				if (args != null && args.Length > 0)
				{
					return string.Format(CultureInfo.InvariantCulture, resourceContent, args);
				}
				else
				{
					return resourceContent;
				}
			}

			return String.Empty;
		}

		/// <summary>
		/// Called with no arguments, args is an empty array and the raw resource text is returned.
		/// </summary>
		protected internal string GetExceptionHandlingRulesFixDescription(params object[] args)
		{
			string resourceContent = GetResourceString(string.Format(CultureInfo.InvariantCulture, ExceptionHandlingRulesFixDescriptionResourcePattern, this.GetType().Name));

			if (resourceContent != null && resourceContent.Length > 0)
			{
				if (args != null && args.Length > 0)
				{
					return string.Format(CultureInfo.InvariantCulture, resourceContent, args);
				}
				else
				{
					return resourceContent;
				}
			}

			return String.Empty;
		}	

		private string GetResourceString(string resourceName)
		{
			try
			{
				Type myType = this.GetType();
				// Manifest resource names are looked up in the assembly defining the concrete
				// rule, not this base class.
				Stream stream = myType.Assembly.GetManifestResourceStream(resourceName);
				if (stream != null)
				{
					StreamReader streamReader = new StreamReader(stream);
					try
					{
						return streamReader.ReadToEnd();
					}
					finally
					{
						// Closing the reader also closes the resource stream.
						streamReader.Close();
					}
				}
			}
			catch (Exception)
			{
			}

			return string.Empty;
		}

	}
}
