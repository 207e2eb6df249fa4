/*
 * An abstract base for the naming rules that supplies author and contact properties and loads each
 * rule's violation and fix texts. Those texts are HTML templates embedded as manifest resources
 * and named after the concrete rule type, optionally with a numeric variant suffix. The templates
 * are formatted with invariant-culture String.Format, and a missing or unreadable resource yields
 * an empty string.
 */
using System;
using System.Reflection;
using System.IO;
using System.Globalization;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Rules.Naming
{
	/// <summary>
	/// Base Naming Rule for TalreLio implemented rules.
	/// </summary>
	[Serializable]

	public abstract class TalreLioNamingRuleBase : NamingRuleBase
	{
		private const string NamingRulesViolationDescriptionResourcePattern = 
			"TalreLio.CodeItRight.Rules.Naming.Descriptions.Violation.{0}.html";

		private const string NamingRulesFixDescriptionResourcePattern =
			"TalreLio.CodeItRight.Rules.Naming.Descriptions.Fix.{0}.html";

		private const string NamingRulesViolationDescriptionResourceIndexPattern =
			"TalreLio.CodeItRight.Rules.Naming.Descriptions.Violation.{0}_{1}.html";

		private const string NamingRulesFixDescriptionResourceIndexPattern = 
			"TalreLio.CodeItRight.Rules.Naming.Descriptions.Fix.{0}_{1}.html";

		private const string AUTHOR = "TalreLio Team";
		private const string EMAIL = "support@rules-vendor.example";

		public override string Author
		{
			get { return AUTHOR; }
		}

		public override string Email
		{
			get	{ return EMAIL;	}
		}

		protected internal string GetNamingRulesViolationDescription(int index, params object[] args)
		{
			// GetType() is the runtime type, so for AcronymsShouldBeCasedCorrectly with index 0
			// the name ends in "Violation.AcronymsShouldBeCasedCorrectly_0.html".
			string resourceName = String.Format(CultureInfo.InvariantCulture, NamingRulesViolationDescriptionResourceIndexPattern, GetType().Name,
				index.ToString(CultureInfo.InvariantCulture));
            string fullText = GetResourceString(resourceName);
			if (fullText != null && fullText.Length > 0)
			{
				// Without arguments the template is returned as is, so literal braces in it are
				// never parsed as format items.
				if (args != null && args.Length > 0)
					return String.Format(CultureInfo.InvariantCulture, fullText, args);
				else 
					return fullText;
			}
			return string.Empty;
		}

		/// <summary>
		/// When the first argument is an int, overload resolution picks the indexed overload above,
		/// so a leading int cannot be passed here as a template value.
		/// </summary>
		protected internal string GetNamingRulesViolationDescription(params object[] args)
		{
			string resourceName = String.Format(CultureInfo.InvariantCulture, NamingRulesViolationDescriptionResourcePattern, GetType().Name);
			string fullText = GetResourceString(resourceName);
			if (fullText != null && fullText.Length > 0)
			{
				if (args != null && args.Length > 0)
					return String.Format(CultureInfo.InvariantCulture, fullText, args);
				else 
					return fullText;
			}
			return string.Empty;
		}

		protected internal string GetNamingRulesFixDescription(int index, params object[] args)
		{
			string resourceName = String.Format(CultureInfo.InvariantCulture, NamingRulesFixDescriptionResourceIndexPattern, GetType().Name,
				index.ToString(CultureInfo.InvariantCulture));
			string fullText = GetResourceString(resourceName);
			if (fullText != null && fullText.Length > 0)
			{
				if (args != null && args.Length > 0)
					return String.Format(CultureInfo.InvariantCulture, fullText, args);
				else 
					return fullText;
			}
			return string.Empty;
		}


		protected internal string GetNamingRulesFixDescription(params object[] args)
		{
			string resourceName = String.Format(CultureInfo.InvariantCulture, NamingRulesFixDescriptionResourcePattern, GetType().Name);
			string fullText = GetResourceString(resourceName);
			if (fullText != null && fullText.Length > 0)
			{
				if (args != null && args.Length > 0)
					return String.Format(CultureInfo.InvariantCulture, fullText, args);
				else 
					return fullText;
			}
			return string.Empty;
		}

		private string GetResourceString(string resourceName) 
		{
            try
            {
                Type myType = GetType();
                // Resources are looked up in the assembly that defines the concrete rule type, not
                // in this base class's assembly.
                Stream myStream = myType.Assembly.GetManifestResourceStream(resourceName);
                // A resource that does not exist gives a null stream and falls through to the
                // empty result.
                if (myStream != null)
                {
                    StreamReader sr = new StreamReader(myStream);
                    try
                    {
                        return sr.ReadToEnd();
                    }
                    finally
                    {
                        // Closing the reader also closes the resource stream, and the finally
                        // block does this even if ReadToEnd throws.
                        sr.Close();
                    }
                }
            }
            catch (Exception) { } //swallow
            // Any exception while opening or reading the resource is discarded, so callers cannot
            // tell a failure from a missing template.
            return string.Empty;
		}
	}
}
