/*
 * Supplies shared helpers for XAML rules. They match tags against an object name or an
 * Owner.Member name and a comma-separated list of accepted namespaces, and they find an attribute
 * by name. They also load violation or fix text from HTML resources embedded in the concrete
 * rule's assembly. Resource names come from the derived rule's type name, optionally with an index
 * suffix, and the loaded text acts as a format string when arguments are passed. A missing or
 * unreadable resource yields an empty string.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Rules.Xaml
{
	[Serializable]
	public abstract class TalreLioXamlRuleBase : TalreLioRuleBase
	{
		#region Constants and Variables

		/// <summary>
		/// {0} is the concrete rule's type name, giving e.g.
		/// ...Violation.PropertyShouldBeSetOnce.html; the index patterns add "_{1}", giving
		/// PropertyShouldBeSetOnce_2.html for index 2.
		/// </summary>
		private const string XamlRulesViolationDescriptionResourcePattern = "TalreLio.CodeItRight.Rules.Xaml.Descriptions.Violation.{0}.html";
		private const string XamlRulesFixDescriptionResourcePattern = "TalreLio.CodeItRight.Rules.Xaml.Descriptions.Fix.{0}.html";
		private const string XamlRulesViolationDescriptionResourceIndexPattern = "TalreLio.CodeItRight.Rules.Xaml.Descriptions.Violation.{0}_{1}.html";
		private const string XamlRulesFixDescriptionResourceIndexPattern = "TalreLio.CodeItRight.Rules.Xaml.Descriptions.Fix.{0}_{1}.html";

		#endregion

		#region Implementation

		protected internal bool IsEqualToObjectTag(IXamlTag tag, string xamlObjectName, string xamlObjectNamespaces)
		{
			// Closing tags are excluded, so only an opening or self-contained occurrence of the
			// object counts; the name comparison is exact and case-sensitive.
			if (tag.Name == xamlObjectName &&
				tag.Type != TagType.Close &&
				IsNamespaceEqual(tag.Namespace, xamlObjectNamespaces))
			{
				return true;
			}

			return false;
		}

		protected internal bool IsNamespaceEqual(string ns, string xamlObjectNamespaces)
		{
			if (xamlObjectNamespaces != null)
			{
				// Entries are compared exactly, without trimming, so "a, b" accepts "a" and " b"
				// but not "b"; a null list matches nothing.
				string[] enumeratedNodes = xamlObjectNamespaces.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

				if (enumeratedNodes != null)
				{
					foreach (string node in enumeratedNodes)
					{
						if (ns == node)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		protected internal bool IsEqualToMemberTag(IXamlTag tag, string xamlObjectName, string xamlMemberName, string xamlObjectNamespaces)
		{
			// Matches property-element names such as Window.Height for object Window and member
			// Height; unlike IsEqualToObjectTag, it does not exclude closing tags.
			if (tag.Name == (xamlObjectName + "." + xamlMemberName) &&
				IsNamespaceEqual(tag.Namespace, xamlObjectNamespaces))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns the first attribute whose name matches exactly, ignoring its namespace;
		/// tagAttribute stays null when nothing matches or the collection is null.
		/// </summary>
		protected internal bool HasAttribute(TagAttributeCollection tagAttributes, string memberName, out IXamlTagAttribute tagAttribute)
		{
			tagAttribute = null;

			if (tagAttributes != null)
			{
				int count = tagAttributes.Count;

				for (int i = 0; i < count; i++)
				{
					IXamlTagAttribute xamlTagAttribute = tagAttributes[i] as IXamlTagAttribute;

					if (xamlTagAttribute != null && xamlTagAttribute.Name == memberName)
					{
						tagAttribute = xamlTagAttribute;

						return true;
					}
				}
			}

			return false;
		}

		protected internal string GetXamlRulesViolationResource(string resourceName)
		{
			// The name is appended to the Resources prefix as given, with no extension added.
			return GetResourceString("TalreLio.CodeItRight.Rules.Xaml.Resources." + resourceName);
		}

		/// <summary>
		/// Because of the int parameter, a call whose first argument is an int picks this indexed
		/// overload; other argument lists go to the params-only one.
		/// </summary>
		protected internal string GetXamlRulesViolationDescription(int index, params object[] args)
		{
			string resource = GetResourceString(string.Format(CultureInfo.InvariantCulture, XamlRulesViolationDescriptionResourceIndexPattern, GetType().Name, index.ToString(CultureInfo.InvariantCulture)));

			if (resource != null && resource.Length > 0)
			{
				// Without arguments the text is returned as stored, so braces in it need no
				// escaping; with arguments it is a composite format string.
				if (args != null && args.Length > 0)
				{
					return string.Format(CultureInfo.InvariantCulture, resource, args);
				}

				return resource;
			}

			return string.Empty;
		}

		protected internal string GetXamlRulesViolationDescription(params object[] args)
		{
			string resource = GetResourceString(string.Format(CultureInfo.InvariantCulture, XamlRulesViolationDescriptionResourcePattern, GetType().Name));

			if (resource != null && resource.Length > 0)
			{
				if (args != null && args.Length > 0)
				{
					return string.Format(CultureInfo.InvariantCulture, resource, args);
				}

				return resource;
			}

			return string.Empty;
		}

		protected internal string GetXamlRulesFixDescription(int index, params object[] args)
		{
			string resource = GetResourceString(string.Format(CultureInfo.InvariantCulture, XamlRulesFixDescriptionResourceIndexPattern, GetType().Name, index.ToString(CultureInfo.InvariantCulture)));

			if (resource != null && resource.Length > 0)
			{
				if (args != null && args.Length > 0)
				{
					return string.Format(CultureInfo.InvariantCulture, resource, args);
				}

				return resource;
			}

			return string.Empty;
		}

		protected internal string GetXamlRulesFixDescription(params object[] args)
		{
			string resource = GetResourceString(string.Format(CultureInfo.InvariantCulture, XamlRulesFixDescriptionResourcePattern, GetType().Name));

			if (resource != null && resource.Length > 0)
			{
				if (args != null && args.Length > 0)
				{
					return string.Format(CultureInfo.InvariantCulture, resource, args);
				}

				return resource;
			}

			return string.Empty;
		}

		private string GetResourceString(string resourceName)
		{
			// Any failure while finding or reading the resource is caught and gives an empty
			// string, the same as a missing resource.
			try
			{
				Type type = GetType();
				// Resolves against the assembly of the derived rule, so each rule's descriptions
				// must be embedded in that rule's own assembly.
				Stream resourceStream = type.Assembly.GetManifestResourceStream(resourceName);

				if (resourceStream != null)
				{
					// Disposing the reader also closes the resource stream.
					using (StreamReader sr = new StreamReader(resourceStream))
					{
						return sr.ReadToEnd();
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
