using System;
using System.Globalization;
using System.IO;
using System.Reflection;

using TalreLio.CodeItRight.Sdk.Rules;
using CultureInfo = System.Globalization.CultureInfo;

namespace TalreLio.CodeItRight.Rules.CodingStyle
{
	/// <summary>
	/// This class is the base class of all other coding style rules.
	/// </summary>
	[global::System.Serializable]
	public abstract class TalreLioCodingStyleRuleBase : TalreLioRuleBase
	{
		#region Constants

		/// <summary>
		/// The {0} slot takes the rule's runtime class name, so a subclass that is renamed loses
		/// its description unless the embedded HTML resource is renamed to match.
		/// </summary>
		private const string CodingStyleRulesViolationDescriptionResourcePattern = "TalreLio.CodeItRight.Rules.CodingStyle.Descriptions.Violation.{0}.html";
		private const string CodingStyleRulesFixDescriptionResourcePattern = "TalreLio.CodeItRight.Rules.CodingStyle.Descriptions.Fix.{0}.html";
		/// <summary>
		/// {0} is the class name and {1} the index in invariant digits, so index 2 of a rule looks
		/// up "...Violation.RuleName_2.html".
		/// </summary>
		private const string CodingStyleRulesViolationDescriptionResourceIndexPattern = "TalreLio.CodeItRight.Rules.CodingStyle.Descriptions.Violation.{0}_{1}.html";
		private const string CodingStyleRulesFixDescriptionResourceIndexPattern = "TalreLio.CodeItRight.Rules.CodingStyle.Descriptions.Fix.{0}_{1}.html";

		#endregion  
		
        #region Methods
        
        /// <summary>
        /// The name is appended to a fixed namespace prefix, and an empty string comes back when no
        /// such resource exists.
        /// </summary>
        protected internal string GetCodingStyleRulesViolationResource(string resourceName)
        {
            return GetResourceString("TalreLio.CodeItRight.Rules.CodingStyle.Resources." + resourceName);
        }

		/// <summary>
		/// This method gets the violation description string for current rule.
		/// </summary>
		/// <param name="index">The index of the description.</param>
		/// <param name="args">The argument list that would be passed into the description.</param>
		/// <returns>The violation description string.</returns>
		protected internal string GetCodingStyleRulesViolationDescription(int index, params object[] args)
		{
            // The resource is looked up in the assembly of the runtime type, so a derived rule in
            // another assembly must embed its own HTML files.
            string resourceName = string.Format (CultureInfo.InvariantCulture, CodingStyleRulesViolationDescriptionResourceIndexPattern, this.GetType ().Name, index.ToString (CultureInfo.InvariantCulture));
            string content = GetResourceString (resourceName);
            if (content != null && content.Length > 0)
            {
                // Formatting is skipped without arguments, so a template with literal braces is
                // only safe when nothing is passed in.
                if (args != null && args.Length > 0)
                {
                    // string.Format throws FormatException if the template refers to more
                    // arguments than were given; nothing here catches it.
                    return string.Format (CultureInfo.InvariantCulture, content, args);
                }
                else
                {
                    return content;
                }
            }
            else
            {
                return string.Empty;
            }
		}

		/// <summary>
		/// This method gets the violation description string for current rule.
		/// </summary>
		/// <param name="args">The argument list that would be passed into the description.</param>
		/// <returns>The violation description string.</returns>
		protected internal string GetCodingStyleRulesViolationDescription(params object[] args)
		{
            // The unindexed variant uses the plain pattern, one description per rule class.
            string resourceName = string.Format (CultureInfo.InvariantCulture, CodingStyleRulesViolationDescriptionResourcePattern, this.GetType ().Name);
            string content = GetResourceString (resourceName);
            if (content != null && content.Length > 0)
            {
                if (args != null && args.Length > 0)
                {
                    return string.Format (CultureInfo.InvariantCulture, content, args);
                }
                else
                {
                    return content;
                }
            }
            else
            {
                return string.Empty;
            }
		}

        /// <summary>
		/// This method gets the correct description string for current rule.
		/// </summary>
		/// <param name="index">The index of the description.</param>
		/// <param name="args">The argument list that would be passed into the description.</param>
		/// <returns>The correct description string.</returns>
		protected internal string GetCodingStyleRulesFixDescription(int index, params object[] args)
        {
            // The fix text uses the same naming rule as the violation text, under the Fix folder
            // instead of Violation.
            string resourceName = string.Format (CultureInfo.InvariantCulture, CodingStyleRulesFixDescriptionResourceIndexPattern, this.GetType ().Name, index.ToString (CultureInfo.InvariantCulture));
            string content = GetResourceString (resourceName);
            if (content != null && content.Length > 0)
            {
                if (args != null && args.Length > 0)
                {
                    return string.Format (CultureInfo.InvariantCulture, content, args);
                }
                else
                {
                    return content;
                }
            }
            else
            {
                return string.Empty;                
            }
		}

        /// <summary>
		/// This method gets the correct description string for current rule.
		/// </summary>
		/// <param name="args">The argument list that would be passed into the description.</param>
		/// <returns>The correct description string.</returns>
		protected internal string GetCodingStyleRulesFixDescription(params object[] args)
        {
            string resourceName = string.Format (CultureInfo.InvariantCulture, CodingStyleRulesFixDescriptionResourcePattern, this.GetType ().Name);
            string content = GetResourceString (resourceName);
            if (content != null && content.Length > 0)
            {
                if (args != null && args.Length > 0)
                {
                    return string.Format (CultureInfo.InvariantCulture, content, args);
                }
                else
                {
                    return content;
                }
            }
            else
            {
                return string.Empty;
            }
		}

        /// <summary>
		/// Gets the corresponding resource string from the rule assembly with the specified (string) key.
		/// </summary>
		/// <param name="resourceName">The specified (string) key of the resource above.</param>
        /// <returns>The corresponding resource string.</returns>
        private string GetResourceString (string resourceName)
        {
            // Any failure while loading, including a missing or unreadable resource, becomes an
            // empty string, so callers cannot tell a missing file from an empty one.
            try
            {
                Type type = this.GetType ();
                Assembly assembly = type.Assembly;
                Stream resourceStream = assembly.GetManifestResourceStream (resourceName);
                if (resourceStream != null)
                {
                    // Closing the reader in the finally also closes the underlying manifest
                    // stream.
                    StreamReader streamReader = new StreamReader (resourceStream);
                    try
                    {
                        return streamReader.ReadToEnd ();
                    }
                    finally
                    {
                        streamReader.Close ();
                    }
                }
            }
            catch (Exception)
            {
                //do nothing
            }

            return string.Empty;
        }
		#endregion Methods
	}
}
