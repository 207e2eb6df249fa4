namespace TalreLio.CodeItRight.Rules.Maintainability
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    
    using TalreLio.CodeItRight.Sdk.Rules;

    /// <summary>
    /// The base class for the rules in the TalreLio.Maintainability ruleset.
    /// </summary>
    [Serializable]
    public abstract class TalreLioMaintainabilityRuleBase : TalreLioRuleBase
    {
        /// <summary>
        /// The pattern of the name of the resource that stores the violation 
        /// part of the description of the specified violation/fix descriptor.
        /// </summary>
        private const string MaintainabilityRulesViolationDescriptionResourcePattern =
            "TalreLio.CodeItRight.Rules.Maintainability.Descriptions.Violation.{0}.html";

        /// <summary>
        /// The pattern of the name of the resource that stores the fix 
        /// part of the description of the specified violation/fix descriptor.
        /// </summary>
        private const string MaintainabilityRulesFixDescriptionResourcePattern =
            "TalreLio.CodeItRight.Rules.Maintainability.Descriptions.Fix.{0}.html";

        /// <summary>
        /// The pattern of the name of the resource that stores the violation 
        /// part of the description of the specified violation/fix descriptor - 
        /// version for multiple violation/fix descriptors.
        /// </summary>
        private const string MaintainabilityRulesViolationDescriptionResourceIndexPattern =
            "TalreLio.CodeItRight.Rules.Maintainability.Descriptions.Violation.{0}_{1}.html";

        /// <summary>
        /// The pattern of the name of the resource that stores the fix 
        /// part of the description of the specified violation/fix descriptor -
        /// version for multiple violation/fix descriptors.
        /// </summary>
        private const string MaintainabilityRulesFixDescriptionResourceIndexPattern =
            "TalreLio.CodeItRight.Rules.Maintainability.Descriptions.Fix.{0}_{1}.html";

        /// <summary>
        /// Gets the content of the specified resource of the maintainability rules.
        /// </summary>
        /// <param name="resourceName">Name of the requested resource.</param>
        /// <returns>The content of the resource.</returns>
        protected internal string GetMaintainabilityRulesViolationResource(string resourceName)
        {
            // The name is prefixed with the namespace under which the maintainability resources
            // are embedded, so callers pass only the short name such as "Foo.html". A missing
            // resource yields an empty string rather than an exception.
            return GetResourceString(
                "TalreLio.CodeItRight.Rules.Maintainability.Resources." + resourceName); 
        }

        /// <summary>
        /// Gets formatted description of the violation of an existing multiple
        /// <see cref="TalreLioRuleBase" /> for the specified resource index.
        /// </summary>
        /// <param name="index">Resource index.</param>
        /// <param name="args">Additional args for formatting the description.
        /// </param>
        /// <returns>Formatted description.</returns>
        protected internal string GetMaintainabilityRulesViolationDescription(int index, params object[] args)
        {
            // The resource name is built from the runtime type name, so a subclass must embed its
            // own files. For a rule named Rule and index 2 this is "...Violation.Rule_2.html".
            // Renaming the class therefore breaks the lookup silently.
            string actualResourceName = String.Format(CultureInfo.InvariantCulture,
                MaintainabilityRulesViolationDescriptionResourceIndexPattern, GetType().Name,
                index.ToString(CultureInfo.InvariantCulture));
            string strDescription = GetResourceString(actualResourceName);

            // A missing, unreadable or empty resource all collapse to String.Empty, so the caller
            // cannot tell them apart.
            if (strDescription != null && strDescription.Length > 0)
            {
                // Formatting runs only when arguments are given, so a resource whose text contains
                // literal braces is still safe when no args are passed. With args, every brace in
                // the HTML that is not a placeholder must be doubled or String.Format throws
                // FormatException.
                if (args != null && args.Length > 0)
                {
                    return String.Format(CultureInfo.InvariantCulture, strDescription, args);
                }

                return strDescription;
            }

            return String.Empty;
        }

        /// <summary>
        /// Gets formatted description of the violation of an existing 
        /// <see cref="TalreLioRuleBase" /> - version for a single violation.
        /// </summary>
        /// <param name="args">Additional args for formatting the description.
        /// </param>
        /// <returns>Formatted description.</returns>
        protected internal string GetMaintainabilityRulesViolationDescription(params object[] args)
        {
            // Single-descriptor lookup without the index suffix, for example
            // "...Violation.Rule.html" for a rule named Rule.
            string actualResourceName = String.Format(CultureInfo.InvariantCulture,
                MaintainabilityRulesViolationDescriptionResourcePattern, GetType().Name);
            string strDescription = GetResourceString(actualResourceName);

            if (strDescription != null && strDescription.Length > 0)
            {
                if (args != null && args.Length > 0)
                {
                    return String.Format(CultureInfo.InvariantCulture, strDescription, args);
                }

                return strDescription;
            }

            return String.Empty;
        }

        /// <summary>
        /// Gets formatted description of the fix of an existing 
        /// <see cref="TalreLioRuleBase" /> for the specified resource index.
        /// </summary>
        /// <param name="index">Resource index.</param>
        /// <param name="args">Additional args for formatting the description.
        /// </param>
        /// <returns>Formatted description.</returns>
        protected internal string GetMaintainabilityRulesFixDescription(int index, params object[] args)
        {
            // Same naming scheme as the violation text, but under the Fix folder, so the fix and
            // violation files for one index must both exist to get both texts.
            string actualResourceName = String.Format(CultureInfo.InvariantCulture,
                MaintainabilityRulesFixDescriptionResourceIndexPattern, GetType().Name,
                index.ToString(CultureInfo.InvariantCulture));
            string strDescription = GetResourceString(actualResourceName);

            if (strDescription != null && strDescription.Length > 0)
            {
                if (args != null && args.Length > 0)
                {
                    return String.Format(CultureInfo.InvariantCulture, strDescription, args);
                }

                return strDescription;
            }

            return String.Empty;
        }

        /// <summary>
        /// Gets formatted description of the fix of an existing 
        /// <see cref="TalreLioRuleBase" /> - version for a single fix.
        /// </summary>
        /// <param name="args">Additional args for formatting the description.
        /// </param>
        /// <returns>Formatted description.</returns>
        protected internal string GetMaintainabilityRulesFixDescription(params object[] args)
        {
            // Single-descriptor fix lookup, "...Fix.Rule.html" for a rule named Rule.
            string actualResourceName = String.Format(CultureInfo.InvariantCulture,
                MaintainabilityRulesFixDescriptionResourcePattern, GetType().Name);
            string strDescription = GetResourceString(actualResourceName);

            if (strDescription != null && strDescription.Length > 0)
            {
                if (args != null && args.Length > 0)
                {
                    return String.Format(CultureInfo.InvariantCulture, strDescription, args);
                }

                return strDescription;
            }

            return String.Empty;
        }

        /// <summary>
        /// Gets the content of the specified embedded resource.
        /// </summary>
        /// <param name="resourceName">Name of the requested resource.</param>
        /// <returns>The content of the resource, or an empty string if it cannot be loaded.</returns>
        private string GetResourceString(string resourceName)
        {
            // Every failure, including a missing stream or a read error, is swallowed and reported
            // as an empty string. Callers rely on this never throwing.
            try
            {
                Type typeCurrent = GetType();
                // Resources are looked up in the assembly of the concrete rule type, not in the
                // assembly of this base class.
                Stream sm = typeCurrent.Assembly.GetManifestResourceStream(resourceName);

                // GetManifestResourceStream returns null when no resource has that exact,
                // case-sensitive name.
                if (sm != null)
                {
                    StreamReader sr = new StreamReader(sm);

                    try
                    {
                        return sr.ReadToEnd();
                    }
                    finally
                    {
                        // Closing the reader also closes the underlying stream.
                        sr.Close();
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
