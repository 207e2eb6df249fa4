namespace TalreLio.CodeItRight.Rules.Performance
{
    using System;
    using System.Globalization;
    using TalreLio.CodeItRight.Sdk.Core.Rules;
    using TalreLio.CodeItRight.Sdk.Rules;
    using System.IO;

    /// <summary>
    /// Base class of the performance rules.
    /// </summary>
    [Serializable]
    public abstract class TalreLioPerformanceRuleBase : TalreLioRuleBase
    {
        /// <summary>
        /// Resource names are built from the concrete rule's class name, so renaming a rule class
        /// also requires renaming its embedded html files or the lookup silently yields an empty
        /// description.
        /// </summary>
        private const string PerformanceRulesViolationDescriptionResourcePattern = "TalreLio.CodeItRight.Rules.Performance.Descriptions.Violation.{0}.html";

        private const string PerformanceRulesFixDescriptionResourcePattern = "TalreLio.CodeItRight.Rules.Performance.Descriptions.Fix.{0}.html";

        /// <summary>
        /// Indexed variant used when one rule has several description texts; for example rule PE
        /// type AvoidUnsealedAttributes with index 2 maps to
        /// Violation.AvoidUnsealedAttributes_2.html.
        /// </summary>
        private const string PerformanceRulesViolationDescriptionResourceIndexPattern = "TalreLio.CodeItRight.Rules.Performance.Descriptions.Violation.{0}_{1}.html";

        private const string PerformanceRulesFixDescriptionResourceIndexPattern = "TalreLio.CodeItRight.Rules.Performance.Descriptions.Fix.{0}_{1}.html";

        #region C#(.NET) Rules Descriptions

        /// <summary>
        /// Generates the description string of the performance rule. 
        /// The description is generated from the embedded resource html file in the project:
        /// Descriptions/Violation/rulename_index.html.
        /// </summary>
        /// <param name="index">Index of the violation description.</param>
        /// <param name="args">Captured items in the description.</param>
        /// <returns>Description string.</returns>
        protected internal string GetPerformanceRulesViolationDescription(int index, params object[] args)
        {
            // The index is formatted with the invariant culture so the resource name never depends
            // on the current culture's digit formatting.
            string str = this.GetResourceString(
                string.Format(
                CultureInfo.InvariantCulture,
                PerformanceRulesViolationDescriptionResourceIndexPattern,
                this.GetType().Name,
                index.ToString(CultureInfo.InvariantCulture)));

            // A missing or empty resource yields an empty string rather than null, so callers can
            // concatenate or display the result without a null check.
            if (str != null && str.Length > 0)
            {
                // Formatting runs only when captures are given, so a template holding literal
                // braces is returned untouched when no arguments are passed; with arguments, stray
                // braces in the html would make string.Format throw.
                if (args != null && args.Length > 0) { return string.Format(CultureInfo.InvariantCulture, str, args); }
                return str;
            }

            return string.Empty;
        }

        /// <summary>
        /// Generates the description string of the performance rule. 
        /// The description is generated from the embedded resource html file in the project:
        /// Descriptions/Violation/rulename.html.
        /// </summary>
        /// <param name="args">Captured items in the description.</param>
        /// <returns>Description string.</returns>
        protected internal string GetPerformanceRulesViolationDescription(params object[] args)
        {
            // Same lookup as the indexed overload but without the index suffix, so the resource is
            // named after the rule class alone.
            string str = this.GetResourceString(
                string.Format(
                CultureInfo.InvariantCulture,
                PerformanceRulesViolationDescriptionResourcePattern,
                this.GetType().Name));

            if (str != null && str.Length > 0)
            {
                if (args != null && args.Length > 0) { return string.Format(CultureInfo.InvariantCulture, str, args); }
                return str;
            }

            return string.Empty;
        }
        /// <summary>
        /// Generates the description string of the performance rule. 
        /// The description is generated from the embedded resource html file in the project:
        /// Descriptions/Fix/rulename_index.html.
        /// </summary>
        /// <param name="index">Index of the fix description.</param>
        /// <param name="args">Captured items in the description.</param>
        /// <returns>Description string.</returns>
        protected internal string GetPerformanceRulesFixDescription(int index, params object[] args)
        {
            // Fix texts live under a separate Fix folder, so the same rule name can have distinct
            // violation and fix html files.
            string str = this.GetResourceString(
                string.Format(
                CultureInfo.InvariantCulture,
                PerformanceRulesFixDescriptionResourceIndexPattern,
                this.GetType().Name,
                index.ToString(CultureInfo.InvariantCulture)));

            if (str != null && str.Length > 0)
            {
                if (args != null && args.Length > 0) { return string.Format(CultureInfo.InvariantCulture, str, args); }
                return str;
            }

            return string.Empty;
        }
        /// <summary>
        /// Generates the description string of the performance rule.
        /// The description is generated from the embedded resource html file in the project:
        /// Descriptions/Fix/rulename.html.
        /// </summary>
        /// <param name="args">Captured items in the description.</param>
        /// <returns>Description string.</returns>
        protected internal string GetPerformanceRulesFixDescription(params object[] args)
        {
            // Non-indexed fix text, named after the rule class alone.
            string str = this.GetResourceString(
                string.Format(
                CultureInfo.InvariantCulture, 
                PerformanceRulesFixDescriptionResourcePattern,
                this.GetType().Name));

            if (str != null && str.Length > 0)
            {
                if (args != null && args.Length > 0) { return string.Format(CultureInfo.InvariantCulture, str, args); }
                return str;
            }

            return string.Empty;
        }

        /// <summary>
        /// Get the description of the corresponding rule from the embedded resource html file in the project.
        /// </summary>
        /// <param name="resourceName">The name of the embedded resource html file in the project.</param>
        /// <returns>Description string.</returns>
        private string GetResourceString(string resourceName)
        {
            // Any failure while locating or reading the resource is swallowed and turned into an
            // empty string, so a broken description never stops a rule from running.
            try
            {
                Type type = this.GetType();
                // The lookup uses the assembly of the concrete rule type, so a subclass in another
                // assembly must embed its own html files there.
                Stream stream = type.Assembly.GetManifestResourceStream(resourceName);
                if (stream != null)
                {
                    // Disposing the reader also closes the underlying resource stream.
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
