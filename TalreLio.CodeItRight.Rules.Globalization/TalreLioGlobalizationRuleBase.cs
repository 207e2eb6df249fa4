/*
 * Builds embedded-resource names from the concrete rule's class name and an optional index, then
 * reads that HTML text from the concrete rule's assembly. When arguments are supplied, it formats
 * the text with them under the invariant culture. A resource that is missing or empty, or one that
 * fails to read, yields an empty string, so callers never receive null.
 */
using System.Globalization;
using System.IO;
using System.Reflection;

using TalreLio.CodeItRight.Sdk.Rules;

namespace TalreLio.CodeItRight.Rules.Globalization
{
    /// <summary>
    /// The base class for globalization rules.
    /// </summary>
    [System.Serializable]
    public abstract class TalreLioGlobalizationRuleBase : TalreLioRuleBase
    {
        /// <summary>
        /// {0} is the runtime class name, so NormalizeStringsToUppercase resolves to
        /// "TalreLio.CodeItRight.Rules.Globalization.Descriptions.Violation.NormalizeStringsToUppercase.html".
        /// </summary>
        private const string GlobalizationRulesViolationDescriptionResourcePattern = "TalreLio.CodeItRight.Rules.Globalization.Descriptions.Violation.{0}.html";
        private const string GlobalizationRulesFixDescriptionResourcePattern = "TalreLio.CodeItRight.Rules.Globalization.Descriptions.Fix.{0}.html";
        /// <summary>
        /// The indexed patterns append "_{1}", so index 2 gives a name ending in
        /// "NormalizeStringsToUppercase_2.html".
        /// </summary>
        private const string GlobalizationRulesViolationDescriptionResourceIndexPattern = "TalreLio.CodeItRight.Rules.Globalization.Descriptions.Violation.{0}_{1}.html";
        private const string GlobalizationRulesFixDescriptionResourceIndexPattern = "TalreLio.CodeItRight.Rules.Globalization.Descriptions.Fix.{0}_{1}.html";

        /// <summary>
        /// Returns the violation description with the given index.
        /// </summary>
        /// <param name="index">The desription index.</param>
        /// <param name="args">Additional argument for description creation.</param>
        /// <returns>The violation description with the given index.</returns>
        protected internal string GetGlobalizationRulesViolationDescription(int index, params object[] args)
        {
            // The index is formatted with the invariant culture, so the resource name does not
            // change with the machine's culture.
            string resourceName = string.Format(
                CultureInfo.InvariantCulture,
                GlobalizationRulesViolationDescriptionResourceIndexPattern,
                GetType().Name,
                index.ToString(CultureInfo.InvariantCulture));

            string description = GetResourceString(resourceName);
            if (description != null && description.Length > 0)
            {
                if (args != null && args.Length > 0)
                {
                    // The resource text acts as a composite format string here. A placeholder
                    // whose number is not below args.Length makes string.Format throw, and that
                    // happens outside GetResourceString's catch.
                    return string.Format(CultureInfo.InvariantCulture, description, args);
                }
                else
                {
                    // Without arguments the text is returned unformatted, so any braces stay as
                    // written.
                    return description;
                }
            }

            // Reached both when the resource is absent and when it is empty.
            return string.Empty;
        }

        /// <summary>
        /// Returns the violation description for the current element (method name etc).
        /// </summary>
        /// <param name="args">Additional argument for description creation.</param>
        /// <returns>The violation description.</returns>
        protected internal string GetGlobalizationRulesViolationDescription(params object[] args)
        {
            // A call such as GetGlobalizationRulesViolationDescription(_methodName), which passes
            // a string, binds to this overload because a string cannot convert to int. Passing an
            // int first would select the indexed overload instead.
            string resourceName = string.Format(
                CultureInfo.InvariantCulture,
                GlobalizationRulesViolationDescriptionResourcePattern,
                GetType().Name);

            string description = GetResourceString(resourceName);
            if (description != null && description.Length > 0)
            {
                if (args != null && args.Length > 0)
                {
                    return string.Format(CultureInfo.InvariantCulture, description, args);
                }
                else
                {
                    return description;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the fix description with the given index.
        /// </summary>
        /// <param name="index">The desription index.</param>
        /// <param name="args">Additional argument for description creation.</param>
        /// <returns>The fix description with the given index.</returns>
        protected internal string GetGlobalizationRulesFixDescription(int index, params object[] args)
        {
            string resourceName = string.Format(
                CultureInfo.InvariantCulture,
                GlobalizationRulesFixDescriptionResourceIndexPattern,
                GetType().Name,
                index.ToString(CultureInfo.InvariantCulture));

            string description = GetResourceString(resourceName);
            if (description != null && description.Length > 0)
            {
                if (args != null && args.Length > 0)
                {
                    return string.Format(CultureInfo.InvariantCulture, description, args);
                }
                else
                {
                    return description;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the fix description for the current element (method name etc).
        /// </summary>
        /// <param name="args">Additional argument for description creation.</param>
        /// <returns>The fix description.</returns>
        protected internal string GetGlobalizationRulesFixDescription(params object[] args)
        {
            string resourceName = string.Format(
                CultureInfo.InvariantCulture,
                GlobalizationRulesFixDescriptionResourcePattern,
                GetType().Name);

            string description = GetResourceString(resourceName);
            if (description != null && description.Length > 0)
            {
                if (args != null && args.Length > 0)
                {
                    return string.Format(CultureInfo.InvariantCulture, description, args);
                }
                else
                {
                    return description;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// GetType() returns the derived rule's type, so resources are searched in that rule's
        /// assembly.
        /// </summary>
        private string GetResourceString(string resourceName)
        {
            try
            {
                System.Type type = GetType();
                Assembly assembly = type.Assembly;
                // GetManifestResourceStream returns null for an unknown name, which leads to the
                // empty result below.
                using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                {
                    if (stream != null)
                    {
                        using (StreamReader sr = new StreamReader(stream))
                        {
                            // StreamReader decodes as UTF-8 by default and detects a byte-order
                            // mark.
                            return sr.ReadToEnd();
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // Ignored / empty string
            }

            // The fallback when the stream is null or an exception was swallowed.
            return string.Empty;
        }
    }
}
