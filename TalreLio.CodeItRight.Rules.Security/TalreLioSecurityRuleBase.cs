using System;
using System.IO;

namespace TalreLio.CodeItRight.Rules.Security
{
    /// -------------------------------------------------------------------------------
    /// <summary>
    ///   A base class for <b>code analysis</b> rules that belong to <b>security</b> group.
    /// </summary>
    /// -------------------------------------------------------------------------------
    [Serializable]
    public abstract class TalreLioSecurityRuleBase : TalreLio.CodeItRight.Sdk.Rules.TalreLioRuleBase
    {
        /// <summary>
        /// Resource names are built from the concrete rule's type name, so renaming a derived rule
        /// class breaks the lookup of its description files.
        /// </summary>
        private const string SecurityRulesViolationDescriptionResourcePattern =
            "TalreLio.CodeItRight.Rules.Security.Descriptions.Violation.{0}.html";

        private const string SecurityRulesFixDescriptionResourcePattern =
            "TalreLio.CodeItRight.Rules.Security.Descriptions.Fix.{0}.html";

        /// <summary>
        /// Indexed variant, for rules with several descriptions: for a rule type "Foo" and index 1
        /// this yields "...Violation.Foo_1.html".
        /// </summary>
        private const string SecurityRulesViolationDescriptionResourceIndexPattern =
            "TalreLio.CodeItRight.Rules.Security.Descriptions.Violation.{0}_{1}.html";

        private const string SecurityRulesFixDescriptionResourceIndexPattern =
            "TalreLio.CodeItRight.Rules.Security.Descriptions.Fix.{0}_{1}.html";

        /// ---------------------------------------------------------------------------
        /// <summary>
        ///   Gets the violation description of the specified <strong>code
        ///   analysis</strong> rule from current <strong>assembly</strong>.
        /// </summary>
        /// <param name="index">
        ///   Index of the violation description to load. 
        /// </param>
        /// <param name="args">
        ///   String format arguments. 
        /// </param>
        /// <returns>
        ///   An <b>HTML-based</b> string containing the description of code
        ///   analysis rule or an empty string if description loading was failed. 
        /// </returns>
        /// ---------------------------------------------------------------------------
        protected internal string GetSecurityRulesViolationDescription
            (int index, params object[] args)
        {
            // The index is formatted with the invariant culture so the resource name never depends
            // on the machine's locale.
            string resourceName = String.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                SecurityRulesViolationDescriptionResourceIndexPattern,
                this.GetType().Name,
                index.ToString(
                    System.Globalization.CultureInfo.InvariantCulture));

            // Resources are read from the assembly of the concrete rule type, not of this base
            // class.
            string content = this.GetResourceString(resourceName);

            // A missing or unreadable resource comes back as an empty string, so the result is
            // always non-null.
            if (content != null && content.Length > 0)
            {
                // The HTML is used as a composite format string only when arguments are given; any
                // literal braces in the HTML must then be doubled, or String.Format throws.
                if (args != null && args.Length > 0)
                {
                    return String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        content, args);
                }

                return content;
            }

            return String.Empty;
        }

        /// ---------------------------------------------------------------------------
        /// <summary>
        ///   Gets the violation description of the specified <strong>code
        ///   analysis</strong> rule from current <strong>assembly</strong>.
        /// </summary>
        /// <param name="args">
        ///   String format arguments. 
        /// </param>
        /// <returns>
        ///   An <b>HTML-based</b> string containing the description of code
        ///   analysis rule or an empty string if description loading was failed. 
        /// </returns>
        /// ---------------------------------------------------------------------------
        protected internal string GetSecurityRulesViolationDescription
            (params object[] args)
        {
            // Non-indexed variant: for a rule type "Foo" this yields "...Violation.Foo.html".
            string resourceName = String.Format(
                System.Globalization.CultureInfo.InvariantCulture,      // cultureInfo
                SecurityRulesViolationDescriptionResourcePattern,       // format
                this.GetType().Name                                     // args
            );

            string content = this.GetResourceString(resourceName);

            if (content != null && content.Length > 0)
            {
                if (args != null && args.Length > 0)
                {
                    return String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        content,
                        args);
                }

                return content;
            }

            return String.Empty;
        }

        /// ---------------------------------------------------------------------------
        /// <summary>
        ///   Gets the fix description of the specified <strong>code
        ///   analysis</strong> rule from current <strong>assembly</strong>.
        /// </summary>
        /// <param name="index">
        ///   Index of the fix description to load. 
        /// </param>
        /// <param name="args">
        ///   String format arguments. 
        /// </param>
        /// <returns>
        ///   An <b>HTML-based</b> string containing the description of code
        ///   analysis rule or an empty string if description loading was failed. 
        /// </returns>
        /// ---------------------------------------------------------------------------
        protected internal string GetSecurityRulesFixDescription
            (int index, params object[] args)
        {
            // Same lookup as the indexed violation description, but against the Fix resource
            // folder.
            string resourceName = String.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                SecurityRulesFixDescriptionResourceIndexPattern,
                this.GetType().Name,
                index.ToString(
                    System.Globalization.CultureInfo.InvariantCulture ));

            string content = this.GetResourceString(resourceName);

            if (content != null && content.Length > 0)
            {
                if (args != null && args.Length > 0)
                {
                    return String.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        content, args);
                }

                return content;
            }

            return String.Empty;
        }

        /// ---------------------------------------------------------------------------
        /// <summary>
        ///   Gets the fix description of the specified <strong>code
        ///   analysis</strong> rule from current <strong>assembly</strong>.
        /// </summary>
        /// <param name="args">
        ///   String format arguments. 
        /// </param>
        /// <returns>
        ///   An <b>HTML-based</b> string containing the description of code
        ///   analysis rule or an empty string if description loading was failed. 
        /// </returns>
        /// ---------------------------------------------------------------------------
        protected internal string GetSecurityRulesFixDescription
            (params object[] args)
        {
            string resourceName = String.Format(
                System.Globalization.CultureInfo.InvariantCulture,      // cultureInfo
                SecurityRulesFixDescriptionResourcePattern,             // format
                this.GetType().Name                                     // args
            );

            string content = this.GetResourceString(resourceName);

            // Empty content is returned as an empty string, and formatting is skipped, so callers
            // can pass arguments without knowing whether the resource exists.
            if (content != null && content.Length > 0)
            {
                if (args != null && args.Length > 0)
                {
                    return String.Format(
                        System.Globalization.CultureInfo.InvariantCulture, content, args);
                }

                return content;
            }

            return String.Empty;
        }

        /// ---------------------------------------------------------------------------
        /// <summary>
        ///   Determines if the specified <strong>assembly resource</strong> exists
        ///   and reads it it.
        /// </summary>
        /// <param name="resourceName">
        ///   Name of the <strong>resource</strong> to find and read. 
        /// </param>
        /// <returns>
        ///   A <strong>string</strong> object containing the resource
        ///   retrieved. 
        /// </returns>
        /// ---------------------------------------------------------------------------
        private string GetResourceString(string resourceName)
        {
            // Any failure while locating or reading the resource is swallowed and reported as an
            // empty string, so description lookup never throws.
            try
            {
                System.Type type = this.GetType();
                // Returns null when no manifest resource has this exact, case-sensitive name.
                Stream resourceStream =
                    type.Assembly.GetManifestResourceStream(resourceName);

                if (resourceStream != null)
                {
                    StreamReader resourceReader = new StreamReader(resourceStream);
                    try
                    {
                        return resourceReader.ReadToEnd();
                    }
                    finally
                    {
                        // Closing the reader also closes the underlying resource stream.
                        resourceReader.Close();
                    }
                }
            }
            catch (Exception)
            {
            }

            return String.Empty;
        }
    }
}
