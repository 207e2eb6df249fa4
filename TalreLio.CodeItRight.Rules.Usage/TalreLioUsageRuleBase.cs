using System;
using System.Globalization;
using System.IO;
using System.Reflection;

using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Usage
{
	/// <summary>
	/// A custom code analysis rule dealing with usage patterns.
	/// </summary>
	[Serializable]
	public abstract class TalreLioUsageRuleBase : TalreLioRuleBase
	{
		#region Private Constants
		/// <summary>
		/// Pattern to load a rule violation description resource.
		/// </summary>
		private const string UsageRulesViolationDescriptionResourcePattern = "TalreLio.CodeItRight.Rules.Usage.Descriptions.Violation.{0}.html";
		/// <summary>
		/// Pattern to load a rule correction description resource.
		/// </summary>
		private const string UsageRulesFixDescriptionResourcePattern = "TalreLio.CodeItRight.Rules.Usage.Descriptions.Fix.{0}.html";
		/// <summary>
		/// Pattern to load a rule violation description resource.
		/// </summary>
		private const string UsageRulesViolationDescriptionResourceIndexPattern = "TalreLio.CodeItRight.Rules.Usage.Descriptions.Violation.{0}_{1}.html";
		/// <summary>
		/// Pattern to load a rule correction description resource.
		/// </summary>
		private const string UsageRulesFixDescriptionResourceIndexPattern = "TalreLio.CodeItRight.Rules.Usage.Descriptions.Fix.{0}_{1}.html";
		#endregion

		/// <summary>
		/// The scopes most Usage rules run in: every modifier.
		/// </summary>
		protected const RuleScopes UsageRuleScopes = RuleScopes.All;

		#region Protected Methods
		/// <summary>
		/// Returns the violation description of the rule.
		/// </summary>
		/// <param name="index">The description index.</param>
		/// <param name="args">An array of the arguments for the description.</param>
		/// <returns>A string that contains the violation description.</returns>
		protected internal string GetUsageRulesViolationDescription(int index, params object[] args)
		{
			// The resource name is built from the runtime type name, so a subclass named X with
			// index 2 loads "...Descriptions.Violation.X_2.html" from the subclass's own assembly.
			string resourceName = string.Format(CultureInfo.InvariantCulture, UsageRulesViolationDescriptionResourceIndexPattern, GetType().Name, index.ToString(CultureInfo.InvariantCulture));
			string description = GetResourceString(resourceName);
			// A missing or empty resource yields an empty string rather than null, so callers
			// never need a null check.
			if (description != null && description.Length > 0)
			{
				// Formatting is skipped when there are no arguments, so literal braces in an
				// argument-free resource are not parsed as placeholders.
				if (args != null && args.Length != 0)
				{
					return string.Format(CultureInfo.InvariantCulture, description, args);
				}
				return description;
			}

			return string.Empty;
		}
		/// <summary>
		/// Returns the violation description of the rule.
		/// </summary>
		/// <param name="args">An array of the arguments for the description.</param>
		/// <returns>A string that contains the violation description.</returns>
		protected internal string GetUsageRulesViolationDescription(params object[] args)
		{
			// Unindexed variant: for a rule type X this loads "...Descriptions.Violation.X.html".
			string resourceName = string.Format(CultureInfo.InvariantCulture, UsageRulesViolationDescriptionResourcePattern, GetType().Name);
			string description = GetResourceString(resourceName);
			if (description != null && description.Length > 0)
			{
				if (args != null && args.Length != 0)
				{
					return string.Format(CultureInfo.InvariantCulture, description, args);
				}
				return description;
			}

			return string.Empty;
		}
		/// <summary>
		/// Returns the fix description of the rule.
		/// </summary>
		/// <param name="index">The description index.</param>
		/// <param name="args">An array of the arguments for the description.</param>
		/// <returns>A string that contains the fix description.</returns>
		protected internal string GetUsageRulesFixDescription(int index, params object[] args)
		{
			// Same naming rule as the violation text, but under the Fix folder, e.g.
			// "...Descriptions.Fix.X_2.html".
			string resourceName = string.Format(CultureInfo.InvariantCulture, UsageRulesFixDescriptionResourceIndexPattern, GetType().Name, index.ToString(CultureInfo.InvariantCulture));
			string description = GetResourceString(resourceName);
			if (description != null && description.Length > 0)
			{
				if (args != null && args.Length != 0)
				{
					return string.Format(CultureInfo.InvariantCulture, description, args);
				}
				return description;
			}

			return string.Empty;
		}
		/// <summary>
		/// Returns the fix description of the rule.
		/// </summary>
		/// <param name="args">An array of the arguments for the description.</param>
		/// <returns>A string that contains the fix description.</returns>
		protected internal string GetUsageRulesFixDescription(params object[] args)
		{
			// Unindexed fix resource, e.g. "...Descriptions.Fix.X.html".
			string resourceName = string.Format(CultureInfo.InvariantCulture, UsageRulesFixDescriptionResourcePattern, GetType().Name);
			string description = GetResourceString(resourceName);
			if (description != null && description.Length > 0)
			{
				if (args != null && args.Length != 0)
				{
					return string.Format(CultureInfo.InvariantCulture, description, args);
				}
				return description;
			}

			return string.Empty;
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Loads a rule description resource.
		/// </summary>
		/// <param name="resourceName">The resource name.</param>
		/// <returns>A string that contains the resource data.</returns>
		private string GetResourceString(string resourceName)
		{
			// Any failure while loading is swallowed so that a missing or unreadable description
			// degrades to empty text instead of failing the rule.
			try
			{
				Type ruleType = this.GetType();

				Assembly assembly = ruleType.Assembly;
				// Returns null when no resource has this exact, case-sensitive manifest name.
				Stream stream = assembly.GetManifestResourceStream(resourceName);
				if (stream != null)
				{
					// Disposing the reader also disposes the resource stream.
					using (StreamReader reader = new StreamReader(stream))
					{
						return reader.ReadToEnd();
					}
				}
			}
			catch (Exception)
			{
			}

			return string.Empty;
		}
		#endregion
	}
}
