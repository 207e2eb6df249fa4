using System;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace TalreLio.CodeItRight.Rules.General
{
	/// <summary>
	/// A base class for the general rules that takes the violation and fix descriptions
	/// from embedded HTML resources.
	/// </summary>
	/// <remarks>
	/// Further embedded resources of this assembly can be read with
	/// GetGeneralRulesViolationResource.
	/// </remarks>
	[Serializable]
	public abstract class TalreLioGeneralRuleBase : TalreLio.CodeItRight.Sdk.Rules.TalreLioRuleBase
	{
		/// <summary>
		/// Resource names are built from the concrete rule's type name, so renaming a rule class
		/// also requires renaming its embedded description resources.
		/// </summary>
		private const string GeneralRulesViolationDescriptionResourcePattern =
			"TalreLio.CodeItRight.Rules.General.Descriptions.Violation.{0}.html";
		private const string GeneralRulesFixDescriptionResourcePattern =
			"TalreLio.CodeItRight.Rules.General.Descriptions.Fix.{0}.html";
		/// <summary>
		/// The indexed variants append "_" and the index, e.g. index 2 on
		/// SourceFileShouldHaveHeader gives "...Violation.SourceFileShouldHaveHeader_2.html".
		/// </summary>
		private const string GeneralRulesViolationDescriptionResourceIndexPattern =
			"TalreLio.CodeItRight.Rules.General.Descriptions.Violation.{0}_{1}.html";
		private const string GeneralRulesFixDescriptionResourceIndexPattern =
			"TalreLio.CodeItRight.Rules.General.Descriptions.Fix.{0}_{1}.html";

		/// <summary>
		/// Gets the contents of one of the rules' embedded resources
		/// </summary>
		/// <param name="resourceName">The name of the resource to retrive</param>
		/// <returns>Resource's contents</returns>
		protected internal string GetGeneralRulesViolationResource(string resourceName)
		{
			// Unlike the description helpers, the caller supplies the full file name including its
			// extension, such as "SourceFileShouldHaveHeader.tt".
			return GetResourceString(
				"TalreLio.CodeItRight.Rules.General.Resources." + resourceName
				);
		}

		/// <summary>
		/// Gets rule's violation description (format args).
		/// </summary>
		/// <param name="index">Violation index</param>
		/// <param name="args">Format arguments</param>
		/// <returns>Description</returns>
		protected internal string GetGeneralRulesViolationDescription(int index, params object[] args)
		{
			string content = GetResourceString(
				String.Format(CultureInfo.InvariantCulture,
					GeneralRulesViolationDescriptionResourceIndexPattern,
					GetType().Name, index.ToString(CultureInfo.InvariantCulture)));
			// A missing or unreadable resource comes back empty and yields an empty description
			// rather than an exception.
			if (content != null && content.Length > 0)
			{
				// Formatting only happens when arguments are given, so a resource with literal
				// braces is returned unchanged if no arguments are passed; with arguments, any
				// stray brace makes String.Format throw.
				if (args != null && args.Length > 0)
				{
					return String.Format(CultureInfo.InvariantCulture, content, args);
				}
				else
				{
					return content;
				}
			}
			return String.Empty;
		}

		/// <summary>
		/// Gets rule's violation description (no index).
		/// </summary>
		/// <param name="args">Format arguments</param>
		/// <returns>Description</returns>
		protected internal string GetGeneralRulesViolationDescription(params object[] args)
		{
			string content = GetResourceString(
				String.Format(CultureInfo.InvariantCulture,
					GeneralRulesViolationDescriptionResourcePattern, GetType().Name));
			if (content != null && content.Length > 0)
			{
				if (args != null && args.Length > 0)
				{
					return String.Format(CultureInfo.InvariantCulture, content, args);
				}
				else
				{
					return content;
				}
			}
			return String.Empty;
		}

		/// <summary>
		/// Gets rule's fix description (format args).
		/// </summary>
		/// <param name="index">Violation index</param>
		/// <param name="args">Format arguments</param>
		/// <returns>Description</returns>
		protected internal string GetGeneralRulesFixDescription(int index, params object[] args)
		{
			string content = GetResourceString(
				String.Format(CultureInfo.InvariantCulture,
					GeneralRulesFixDescriptionResourceIndexPattern,
					GetType().Name, index.ToString(CultureInfo.InvariantCulture)));
			if (content != null && content.Length > 0)
			{
				if (args != null && args.Length > 0)
				{
					return String.Format(CultureInfo.InvariantCulture, content, args);
				}
				else
				{
					return content;
				}
			}
			return String.Empty;
		}

		/// <summary>
		/// Gets rule's fix description (no index).
		/// </summary>
		/// <param name="args">Format arguments</param>
		/// <returns>Description</returns>
		protected internal string GetGeneralRulesFixDescription(params object[] args)
		{
			string content = GetResourceString(
				String.Format(CultureInfo.InvariantCulture,
					GeneralRulesFixDescriptionResourcePattern, GetType().Name));
			if (content != null && content.Length > 0)
			{
				if (args != null && args.Length > 0)
				{
					return String.Format(CultureInfo.InvariantCulture, content, args);
				}
				else
				{
					return content;
				}
			}
			return String.Empty;
		}

		/// <summary>
		/// Looks resources up in the assembly of the runtime type, so a rule subclass in another
		/// assembly must embed its own resources under this namespace prefix.
		/// </summary>
		private string GetResourceString(string resourceName)
		{
			// Every failure, including a bad stream or a decoding error, is swallowed and reported
			// as an empty string, the same as a missing resource.
			try
			{
				System.Type t = this.GetType();
				Stream s = t.Assembly.GetManifestResourceStream(resourceName);
				if (s != null)
				{
					using (StreamReader sr = new StreamReader(s))
					{
						return sr.ReadToEnd();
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
