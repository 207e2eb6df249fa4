/*
 * Looks up and formats the HTML texts that interoperability rules show for a violation and for its
 * fix. Each text is an embedded manifest resource whose name comes from the concrete rule's
 * runtime class name, plus an optional index for rules with several variants. Each helper builds
 * that name, reads the resource through GetResourceString, and fills its placeholders from the
 * caller's arguments. A missing resource or failed read yields an empty string.
 */
using System;
using System.Globalization;
using System.IO;
using TalreLio.CodeItRight.Sdk.Rules;

namespace TalreLio.CodeItRight.Rules.Interoperability
{
	/// <summary>
	/// Base class for Interoperability rules
	/// </summary>
	[Serializable]
	public abstract class TalreLioInteroperabilityRuleBase : TalreLioRuleBase
	{
		/// <summary>
		/// The {0} slot takes GetType().Name, so the name follows the derived rule, e.g.
		/// AvoidLongTypeArgumentsForVB6Clients gives
		/// "...Descriptions.Violation.AvoidLongTypeArgumentsForVB6Clients.html".
		/// </summary>
		private const string InteroperabilityRulesViolationDescriptionResourcePattern = "TalreLio.CodeItRight.Rules.Interoperability.Descriptions.Violation.{0}.html";
        private const string InteroperabilityRulesFixDescriptionResourcePattern = "TalreLio.CodeItRight.Rules.Interoperability.Descriptions.Fix.{0}.html";
        /// <summary>
        /// Class name and index are joined by an underscore, e.g. index 2 gives
        /// "...Violation.AvoidLongTypeArgumentsForVB6Clients_2.html".
        /// </summary>
        private const string InteroperabilityRulesViolationDescriptionResourceIndexPattern = "TalreLio.CodeItRight.Rules.Interoperability.Descriptions.Violation.{0}_{1}.html";
        private const string InteroperabilityRulesFixDescriptionResourceIndexPattern = "TalreLio.CodeItRight.Rules.Interoperability.Descriptions.Fix.{0}_{1}.html";

		/// <summary>
		/// Resolves a well known violation description
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="args">The args.</param>
        protected internal string GetInteroperabilityRulesViolationDescription(int index, params object[] args)
        {
            // The index uses the invariant culture so the resource name does not depend on the
            // machine's locale.
            string baseDescription = GetResourceString(string.Format(CultureInfo.InvariantCulture, InteroperabilityRulesViolationDescriptionResourceIndexPattern, GetType().Name, index.ToString(CultureInfo.InvariantCulture)));
            if (!string.IsNullOrEmpty(baseDescription))
            {
                if (args != null && args.Length > 0)
                {
                    // The resource text acts as a composite format string, so literal braces in
                    // the HTML must be doubled; a malformed placeholder throws FormatException
                    // here, outside GetResourceString's catch.
                    return string.Format(CultureInfo.InvariantCulture, baseDescription, args);
                }

                return baseDescription;
            }

            return String.Empty;
        }

		/// <summary>
		/// Resolves a well known violation description
		/// </summary>
		/// <param name="args">The additional arguments.</param>
		protected internal string GetInteroperabilityRulesViolationDescription(params object[] args)
		{
			// A call whose first argument is an int binds to the indexed overload, so an int meant
			// as a placeholder value must not come first.
			string baseDescription = GetResourceString(string.Format(CultureInfo.InvariantCulture, InteroperabilityRulesViolationDescriptionResourcePattern, GetType().Name));
			if (!string.IsNullOrEmpty(baseDescription))
			{
				if (args != null && args.Length > 0)
				{
					return string.Format(CultureInfo.InvariantCulture, baseDescription, args);
				}

				return baseDescription;
			}

			return String.Empty;
		}

		/// <summary>
		/// Resolves a well known fix description
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="args">The additional arguments.</param>
		protected internal string GetInteroperabilityRulesFixDescription(int index, params object[] args)
		{
            string baseDescription = GetResourceString(string.Format(CultureInfo.InvariantCulture, InteroperabilityRulesFixDescriptionResourceIndexPattern, GetType().Name, index.ToString(CultureInfo.InvariantCulture)));
			if (!string.IsNullOrEmpty(baseDescription))
			{
				if (args != null && args.Length > 0)
				{
					return string.Format(CultureInfo.InvariantCulture, baseDescription, args);
				}

				return baseDescription;
			}

			return String.Empty;
		}

		/// <summary>
		/// Resolves a well known fix description
		/// </summary>
		/// <param name="args">The additional arguments.</param>
		protected internal string GetInteroperabilityRulesFixDescription(params object[] args)
		{
			string baseDescription = GetResourceString(string.Format(CultureInfo.InvariantCulture, InteroperabilityRulesFixDescriptionResourcePattern, GetType().Name));
			if (!string.IsNullOrEmpty(baseDescription))
			{
				if (args != null && args.Length > 0)
				{
					return string.Format(CultureInfo.InvariantCulture, baseDescription, args);
				}

				return baseDescription;
			}

			return String.Empty;
		}

		/// <summary>
		/// Gets the resource string from current assembly
		/// </summary>
		/// <param name="resourceName">Name of the resource.</param>
		private string GetResourceString(string resourceName)
		{
			try
			{
				Type type = GetType();
				// GetType() gives the concrete rule, so the resource is looked up in the derived
				// class's assembly; null means no resource has that name.
				Stream resource = type.Assembly.GetManifestResourceStream(resourceName);
				if (resource != null)
				{
					StreamReader reader = new StreamReader(resource);
					try
					{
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
			    // A failure while opening or reading is reported the same way as an absent
			    // resource.
			    return String.Empty;
			}
			return String.Empty;
		}
	}
}
