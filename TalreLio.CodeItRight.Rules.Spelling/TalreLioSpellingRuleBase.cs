using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Security.Permissions;

using TalreLio.CodeItRight.Sdk.Rules;

namespace TalreLio.CodeItRight.Rules.Spelling
{
	/// <summary>
	/// TalreLioSpellingRuleBase abstract class is the common ancester of all our TalreLio spelling rules. 
	/// Should has all common fields and methods for
	/// derived classes.
	/// </summary>
	[Serializable]
	public abstract class TalreLioSpellingRuleBase : SpellingRuleBase
	{
		#region Constructors

		#region TalreLioSpellingRuleBase

		/// <summary>
		/// Default constructor.
		/// </summary>
		protected TalreLioSpellingRuleBase() : base()
		{
		}

		#endregion

		#endregion

		#region Fields

		#region Constants

		/// <summary>
		/// Resource names are built from the concrete rule's type name, so renaming a derived rule
		/// class means renaming its embedded description files to match.
		/// </summary>
		private const string SpellingRulesViolationDescriptionResourcePattern = 
			"TalreLio.CodeItRight.Rules.Spelling.Descriptions.Violation.{0}.html";
		private const string SpellingRulesFixDescriptionResourcePattern = 
			"TalreLio.CodeItRight.Rules.Spelling.Descriptions.Fix.{0}.html";

		/// <summary>
		/// The indexed form appends an underscore and a number, so one rule can carry several
		/// descriptions, for example "Violation.CommentsShouldBeSpelledCorrectly_0.html".
		/// </summary>
		private const string SpellingRulesViolationDescriptionResourceIndexPattern = 
			"TalreLio.CodeItRight.Rules.Spelling.Descriptions.Violation.{0}_{1}.html";
		private const string SpellingRulesFixDescriptionResourceIndexPattern = 
			"TalreLio.CodeItRight.Rules.Spelling.Descriptions.Fix.{0}_{1}.html";

		private const string AUTHOR = "Example Vendor";
		private const string EMAIL = "support@vendor.example";

		#endregion

		#region Static

		/// <summary>
		/// The expression is compiled once, is shared by every rule instance, and matches only
		/// addresses that start with http or https.
		/// </summary>
		static private readonly Regex UrlPatternRegex = new Regex( 
			@"http(s)?://([\w+?\.\w+])+([a-zA-Z0-9\~\!\@\#\$\%\^\&amp;\*\(\)_\-\=\+\\\/\?\.\:\;\'\,]*)?", RegexOptions.IgnoreCase | RegexOptions.Compiled);

		#endregion

		#endregion

		#region Properties

		#region Author

		/// <summary>
		/// Gets the name of the rule's author.
		/// </summary>
		/// <value>The name of the author of the rule.</value>
		public override string Author
		{
			get 
			{
				return AUTHOR;
			}
		}


		#endregion

		#region Email

		/// <summary>
		/// Gets the author's email.
		/// </summary>
		/// <value>Returns the author's email as a string.</value>
		public override string Email
		{
			get 
			{
				return EMAIL;
			}
		}


		#endregion
		#endregion

		#region Methods

		#region Public
		#region GetSpellingRulesViolationDescription

		/// <summary>
		/// Returns a description for this rule. This comes from the resource file for this class, if it exists. Derived classes
		/// should call this before setting their own description.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		protected internal string GetSpellingRulesViolationDescription(int index, params object[] args)
		{
			// The index is formatted with the invariant culture, so the resource name never
			// depends on the current thread's culture.
			string descriptionResourceName = string.Format(CultureInfo.InvariantCulture, SpellingRulesViolationDescriptionResourceIndexPattern, this.GetType().Name, 
				index.ToString(System.Globalization.CultureInfo.InvariantCulture));
			
			// A missing or unreadable resource comes back as an empty string, which the check
			// below turns into an empty description.
			string description = GetResourceString(descriptionResourceName);

			if (description != null && description.Length > 0)
			{
				// Without arguments the resource text is returned as it is, so braces in the HTML
				// need no escaping; with arguments they must be doubled or Format throws.
				if (args != null && args.Length > 0)
				{
					return string.Format(CultureInfo.InvariantCulture, description, args);
				}
				return description;
			}

			// An empty result means no resource matched this rule's type name and index.
			return string.Empty;
		}

		#endregion

		#region GetSpellingRulesViolationDescription

		/// <summary>
		/// Returns a description for this rule. This comes from the resource file for this class, if it exists.
		/// Derived classes should call this after setting their own attributes.
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		protected internal string GetSpellingRulesViolationDescription(params object[] args)
		{
			// This overload has no index, so it reads "Violation.{TypeName}.html".
			string descriptionResourceName = string.Format(CultureInfo.InvariantCulture, 
				SpellingRulesViolationDescriptionResourcePattern, this.GetType().Name);
			
			string description = GetResourceString(descriptionResourceName);

			if (description != null && description.Length > 0)
			{
				if (args != null && args.Length > 0)
				{
					return string.Format(CultureInfo.InvariantCulture, description, args);
				}
				return description;
			}

			return string.Empty;
		}

		#endregion

		#region GetSpellingRulesFixDescription

		/// <summary>
		/// Returns a description for this rule. This comes from the resource file for this class, if it exists. Derived classes
		/// should call this before setting their own description.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		protected internal string GetSpellingRulesFixDescription(int index, params object[] args)
		{
			// Index 0 and index 1 are the fix texts used with and without a suggestion, so a rule
			// that calls both needs both resource files.
			string descriptionResourceName = string.Format(CultureInfo.InvariantCulture, SpellingRulesFixDescriptionResourceIndexPattern, this.GetType().Name, 
				index.ToString(System.Globalization.CultureInfo.InvariantCulture));
			
			string description = GetResourceString(descriptionResourceName);

			if (description != null && description.Length > 0)
			{
				if (args != null && args.Length > 0)
				{
					return string.Format(CultureInfo.InvariantCulture, description, args);
				}
				return description;
			}

			return string.Empty;
		}

		#endregion

		#region GetSpellingRulesFixDescription

		/// <summary>
		/// Returns a description for this rule. This comes from the resource file for this class, if it exists.
		/// Derived classes should call this after setting their own attributes.
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		protected internal string GetSpellingRulesFixDescription(params object[] args)
		{
			// This overload has no index, so it reads "Fix.{TypeName}.html".
			string descriptionResourceName = string.Format(CultureInfo.InvariantCulture, SpellingRulesFixDescriptionResourcePattern, 
				this.GetType().Name);
			
			string description = GetResourceString(descriptionResourceName);

			if (description != null && description.Length > 0)
			{
				if (args != null && args.Length > 0)
				{
					return string.Format(CultureInfo.InvariantCulture, description, args);
				}
				return description;
			}

			return string.Empty;
		}

		#endregion

		/// <summary>
		/// Each matched address is overwritten with the same number of spaces rather than removed,
		/// so the text keeps its length and the address splits into empty words, which the callers
		/// skip.
		/// </summary>
		protected internal string RemoveUrl(string txt)
		{
			try
			{
				// A null input throws inside the try and is returned unchanged as null.
				MatchCollection mc = UrlPatternRegex.Matches(txt);
				foreach (Match m in mc)
				{
					// Replace affects every occurrence of the matched text, so a repeated address
					// is blanked at the first match and later matches find nothing left to
					// replace.
					txt = txt.Replace(m.Value, new string(' ',  m.Value.Length));
				}
			}
			catch (Exception)
			{
			}
			return txt;
		}
		#endregion

		#region Private
		#region private string GetResourceSring

		private string GetResourceString(string resourceName)
		{
			try
			{
				Type type = this.GetType();

				// The resource is looked up in the assembly of the concrete rule type, which may
				// differ from the assembly of this base class.
				Stream descriptionStream = type.Assembly.GetManifestResourceStream(resourceName);
						
				if (descriptionStream != null)
				{
					// The reader uses the default encoding detection of StreamReader, which
					// honours a byte order mark if one is present.
					StreamReader sr = new StreamReader(descriptionStream);
					try
					{
						return sr.ReadToEnd();
					}
					finally
					{
						// Closing the reader also closes the manifest stream.
						sr.Close();
					}
				}
			}
			catch (Exception){}

			// Any failure here gives an empty string rather than an exception, so a broken
			// resource only shows up as a blank description.
			return string.Empty;
		}

		#endregion
		#endregion
		#endregion
	}
}
