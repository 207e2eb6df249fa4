using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary> Defines a base class for all rules defined in the TalreLioAspNetRules project.
    /// Contains additional methods that allow retrieving resources. 
    /// </summary>
    [Serializable]
    public abstract class TalreLioAspNetRuleBase : TalreLioRuleBase
    {
        /// <summary>
        /// Resource names are built from the rule's runtime class name, so renaming a rule class
        /// silently breaks its description lookup unless the embedded HTML files are renamed too.
        /// </summary>
        private const string AspNetRulesViolationDescriptionResourcePattern = "TalreLio.CodeItRight.Rules.AspNet.Descriptions.Violation.{0}.html";
        private const string AspNetRulesFixDescriptionResourcePattern = "TalreLio.CodeItRight.Rules.AspNet.Descriptions.Fix.{0}.html";
        /// <summary>
        /// Indexed variant: a rule named Foo with index 2 reads
        /// "...Descriptions.Violation.Foo_2.html".
        /// </summary>
        private const string AspNetRulesViolationDescriptionResourceIndexPattern = "TalreLio.CodeItRight.Rules.AspNet.Descriptions.Violation.{0}_{1}.html";
        private const string AspNetRulesFixDescriptionResourceIndexPattern = "TalreLio.CodeItRight.Rules.AspNet.Descriptions.Fix.{0}_{1}.html";

        /// <summary> Gets multilingual resource string for the TalreLioAspNetRules project. </summary>
        /// <param name="resourceName"> The name of the resource string. </param>
        /// <returns> Multilingual resource string associated with <paramref name="resourceName"/>, an empty string otherwise. </returns>
        protected internal string GetAspNetRulesViolationResource(string resourceName)
        {
            // Unlike the description methods, the name is used as given, with no formatting of
            // arguments.
            return GetResourceString("TalreLio.CodeItRight.Rules.AspNet.Resources." + resourceName);
        }

        /// <summary> Gets indexed description of the current rule that explains the reason of rule violation. Could be used in case there are more 
        /// than one descriptions in the resource. </summary>
        /// <returns> Indexed description of the current rule. </returns>
        protected internal string GetAspNetRulesViolationDescription(int index, params object[] args)
        {
            // The index is formatted with the invariant culture so that the resource name does not
            // depend on the machine's locale.
            string localizedDescription = GetResourceString(string.Format(CultureInfo.InvariantCulture, AspNetRulesViolationDescriptionResourceIndexPattern, GetType().Name, index.ToString(CultureInfo.InvariantCulture)));
            if (localizedDescription != null && localizedDescription.Length > 0)
            {
                // With no arguments the text is returned untouched, so literal braces in the HTML
                // only need escaping when arguments are passed.
                if (args != null && args.Length > 0)
                {
                    // Text that is found but has placeholders beyond the supplied arguments makes
                    // string.Format throw here; this call is outside the try block in
                    // GetResourceString.
                    return string.Format(CultureInfo.InvariantCulture, localizedDescription, args);
                }
                return localizedDescription;
            }
            // A missing resource yields an empty string, never null, so callers can show the
            // result directly.
            return string.Empty;
        }

        /// <summary> Gets description of the current rule that explains the reason of rule violation. </summary>
        /// <returns> Description of the current rule. </returns>
        protected internal string GetAspNetRulesViolationDescription(params object[] args)
        {
            // For a rule class named Foo this reads "...Descriptions.Violation.Foo.html".
            string localizedDescription = GetResourceString(string.Format(CultureInfo.InvariantCulture, AspNetRulesViolationDescriptionResourcePattern, GetType().Name));
            if (localizedDescription != null && localizedDescription.Length > 0)
            {
                if (args != null && args.Length > 0)
                {
                    return string.Format(CultureInfo.InvariantCulture, localizedDescription, args);
                }
                return localizedDescription;
            }
            return string.Empty;
        }

        /// <summary> Gets indexed description of the current rule that describes the rule fix. Could be used in case there are more 
        /// than one descriptions in the resource. </summary>
        /// <returns> Indexed description of the current rule. </returns>
        protected internal string GetAspNetRulesFixDescription(int index, params object[] args)
        {
            string localizedDescription = GetResourceString(string.Format(CultureInfo.InvariantCulture, AspNetRulesFixDescriptionResourceIndexPattern, GetType().Name, index.ToString(CultureInfo.InvariantCulture)));
            if (localizedDescription != null && localizedDescription.Length > 0)
            {
                if (args != null && args.Length > 0)
                {
                    return string.Format(CultureInfo.InvariantCulture, localizedDescription, args);
                }
                return localizedDescription;
            }
            return string.Empty;
        }

        /// <summary> Gets description of the current rule that describes the rule fix </summary>
        /// <returns> Description of the current rule. </returns>
        protected internal string GetAspNetRulesFixDescription(params object[] args)
        {
            // For a rule class named Foo this reads "...Descriptions.Fix.Foo.html".
            string localizedDescription = GetResourceString(string.Format(CultureInfo.InvariantCulture, AspNetRulesFixDescriptionResourcePattern, GetType().Name));
            if (localizedDescription != null && localizedDescription.Length > 0)
            {
                if (args != null && args.Length > 0)
                {
                    return string.Format(CultureInfo.InvariantCulture, localizedDescription, args);
                }
                return localizedDescription;
            }
            return string.Empty;
        }

        /// <summary>Returns the text of the specified embedded resource</summary>
        /// <param name="resourceName">The name of the resource to return</param>
        /// <returns> Returns the text of the specified embedded resource, an empty string otherwise</returns>
        private string GetResourceString(string resourceName)
        {
            // Any read failure is swallowed so that a rule with a broken description still runs;
            // callers only ever see an empty string.
            try
            {
                Type type = GetType();
                // The lookup uses the assembly of the concrete rule type, so a rule subclass
                // defined in another assembly must embed its own description files.
                Stream resourceStream = type.Assembly.GetManifestResourceStream(resourceName);
                if (resourceStream != null)
                {
                    using (StreamReader resourceReader = new StreamReader(resourceStream))
                    {
                        return resourceReader.ReadToEnd();
                    }
                }
            }
            catch (Exception)
            {
                // Resource could not be read; ignore. 
            }
            // Reached both when the resource is absent and when reading it threw.
            return string.Empty;
        }

    }
}
