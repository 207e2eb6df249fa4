using System;
using System.Globalization;
using TalreLio.CodeItRight.Sdk.Rules;

namespace TalreLio.CodeItRight.Rules.Design
{
	/// <summary>
	/// Represents the base class that must be implemented by all rules in the Design category.
	/// </summary>
	[Serializable]
	public abstract class TalreLioDesignRuleBase : TalreLioRuleBase
	{
		/// <summary>
		/// Represents the resource name prefix for the rules violation description file.
		/// </summary>
		private const string DesignRulesViolationDescriptionResourcePattern =
			"TalreLio.CodeItRight.Rules.Design.Descriptions.Violation.{0}.html";

		/// <summary>
		/// Represents the resource name prefix for the rules automatic fix description file.
		/// </summary>
		private const string DesignRulesFixDescriptionResourcePattern =
			"TalreLio.CodeItRight.Rules.Design.Descriptions.Fix.{0}.html";

		/// <summary>
		/// Represents the resource name prefix for the rules violation description file.
		/// </summary>
		private const string DesignRulesViolationDescriptionResourceIndexPattern =
			"TalreLio.CodeItRight.Rules.Design.Descriptions.Violation.{0}_{1}.html";

		/// <summary>
		/// Represents the resource name prefix for the rules automatic fix description file.
		/// </summary>
		private const string DesignRulesFixDescriptionResourceIndexPattern =
			"TalreLio.CodeItRight.Rules.Design.Descriptions.Fix.{0}_{1}.html";

		/// <summary>
		/// Returns the rule description hat is represented when the given rule has been violated.
		/// </summary>
		/// <param name="index">Index of the description provider.</param>
		/// <param name="args">The description arguments.</param>
		/// <returns>The rule description when the rule has been violated.</returns>
		protected internal string GetDesignRulesViolationDescription(int index, params object[] args)
		{
			// The resource name joins the rule's runtime type name and the index, so a subclass
			// named Foo with index 2 reads "...Descriptions.Violation.Foo_2.html"; renaming a rule
			// class breaks its lookup.
			string resourceName = string.Format(CultureInfo.InvariantCulture,
				DesignRulesViolationDescriptionResourceIndexPattern, GetType().Name,
				index.ToString(CultureInfo.InvariantCulture));
			string resourceString = GetResourceString(resourceName);
			// A missing or empty resource yields an empty string rather than null, so callers can
			// use the result without checking.
			if (resourceString != null && resourceString.Length > 0)
			{
				// Without arguments the text is returned unformatted, so literal braces in the
				// HTML are only a problem when arguments are passed.
				if (args != null && args.Length > 0)
				{
					// Invariant culture keeps numbers and dates in the description the same
					// regardless of the user's locale; a stray brace in the HTML makes this throw
					// FormatException.
					return string.Format(CultureInfo.InvariantCulture, resourceString, args);
				}
				return resourceString;
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns the rule description hat is represented when the given rule has been violated.
		/// </summary>
		/// <param name="args">The description arguments.</param>
		/// <returns>The rule description when the rule has been violated.</returns>
		protected internal string GetDesignRulesViolationDescription(params object[] args)
		{
			// Unindexed form: a rule named Foo reads "...Descriptions.Violation.Foo.html" from the
			// assembly that defines the rule type.
			string resourceName = string.Format(CultureInfo.InvariantCulture,
				DesignRulesViolationDescriptionResourcePattern, GetType().Name);
			string resourceString = GetResourceString(resourceName);
			if (resourceString != null && resourceString.Length > 0)
			{
				if (args != null && args.Length > 0)
				{
					return string.Format(CultureInfo.InvariantCulture, resourceString, args);
				}
				return resourceString;
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns the rule description hat is represented when the given rule fix option is choosed.
		/// </summary>
		/// <param name="index">Index of the description provider.</param>
		/// <param name="args">The description arguments.</param>
		/// <returns>The rule description hat is represented when the given rule has been corrected.</returns>
		protected internal string GetDesignRulesFixDescription(int index, params object[] args)
		{
			// Same lookup as the indexed violation text, but under the Fix folder, for example
			// "...Descriptions.Fix.Foo_3.html".
			string resourceName = string.Format(CultureInfo.InvariantCulture,
				DesignRulesFixDescriptionResourceIndexPattern, GetType().Name, index.ToString(CultureInfo.InvariantCulture));
			string resourceString = GetResourceString(resourceName);
			if (resourceString != null && resourceString.Length > 0)
			{
				if (args != null && args.Length > 0)
				{
					return string.Format(CultureInfo.InvariantCulture, resourceString, args);
				}
				return resourceString;
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns the rule description hat is represented when the given rule has been corrected.
		/// </summary>
		/// <param name="args">The description arguments.</param>
		/// <returns>The rule description hat is represented when the given rule has been corrected.</returns>
		protected internal string GetDesignRulesFixDescription(params object[] args)
		{
			string resourceName = string.Format(CultureInfo.InvariantCulture,
				DesignRulesFixDescriptionResourcePattern, GetType().Name);
			string resourceString = GetResourceString(resourceName);
			if (resourceString != null && resourceString.Length > 0)
			{
				if (args != null && args.Length > 0)
				{
					return string.Format(CultureInfo.InvariantCulture, resourceString, args);
				}
				return resourceString;
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns the rule description resource.
		/// </summary>
		/// <param name="resourceName">The name of the embedded resource to read.</param>
		/// <returns>The text of the resource, or an empty string if it cannot be read.</returns>
		private string GetResourceString(string resourceName)
		{
			try
			{
				Type thisType = GetType();
				// Uses the assembly of the concrete rule type, so each derived rule must embed its
				// own description files.
				var stream = thisType.Assembly.GetManifestResourceStream(resourceName);
				if (stream != null)
				{
					var reader = new System.IO.StreamReader(stream);
					try
					{
						// The reader is closed in finally so the resource stream is released even
						// if reading fails.
						return reader.ReadToEnd();
					}
					finally
					{
						reader.Close();
					}
				}
			}
			catch (Exception)
			{
			}
			// Every failure, including a missing resource or an exception while reading, collapses
			// to an empty string.
			return String.Empty;
		}
	}
}
