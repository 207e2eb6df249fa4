using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Sdk.Utils
{
	/// <summary>
	/// Casing, word splitting and unique-name helpers of the naming rules and their corrections.
	/// </summary>
	public static class NamingRuleUtilities
	{
		/// <summary>
		/// True when the name is a keyword of C# or Visual Basic (the parsers' keyword tables).
		/// </summary>
		public static bool IsConflictWithKeywords(string name)
		{
			return new CodeParsing.KeywordNames2().IsKeyWord(name) || new CodeParsing.KeywordNames().IsKeyWord(name);
		}

		/// <summary>
		/// True when a namespace the parser holds (the solution's and its references') is named
		/// like the type (its last part, case ignored).
		/// </summary>
		public static bool IsTypeConflictsWithNamespace(string name)
		{
			TalreLio.CodeObjectModel.Reflection.IParserService parser = (TalreLio.CodeObjectModel.Reflection.IParserService)
				TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IParserService));
			TalreLio.CodeObjectModel.Reflection.NamespaceListDictionary namespaces = parser != null ? parser.Namespaces : null;
			for (int i = 0; name != null && namespaces != null && i < namespaces.Count; i++)
			{
				if (namespaces[i] != null && StringCaseInsensitiveCompare(namespaces[i].Name, name))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when a namespace of the framework's core assemblies (mscorlib, System) ends with
		/// the type's name (case ignored).
		/// </summary>
		public static bool IsTypeConflictsWithSystemNamespace(string name)
		{
			if (systemNamespaces == null)
			{
				var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				foreach (Type type in typeof(object).Assembly.GetExportedTypes().Concat(typeof(Uri).Assembly.GetExportedTypes()))
				{
					if (type.Namespace != null)
					{
						names.Add(type.Namespace.Substring(type.Namespace.LastIndexOf('.') + 1));
					}
				}
				systemNamespaces = names;
			}
			return name != null && systemNamespaces.Contains(name);
		}

		private static HashSet<string> systemNamespaces;

		public static bool StringCaseSensitiveCompare(string first, string second)
		{
			return string.Equals(first, second, StringComparison.Ordinal);
		}

		public static bool StringCaseInsensitiveCompare(string first, string second)
		{
			return string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
		}

		public static bool HasPrefix(string name, string prefix)
		{
			return name != null && !string.IsNullOrEmpty(prefix) && name.Length > prefix.Length
				&& name.StartsWith(prefix, StringComparison.Ordinal);
		}

		public static bool HasSuffix(string name, string suffix)
		{
			return name != null && !string.IsNullOrEmpty(suffix) && name.Length > suffix.Length
				&& name.EndsWith(suffix, StringComparison.Ordinal);
		}

		/// <summary>
		/// Upper-case first letter, no underscore, and not all in capitals (a name of up to two
		/// letters such as "IO" counts as Pascal cased).
		/// </summary>
		public static bool IsPascalCased(string name)
		{
			if (string.IsNullOrEmpty(name) || !char.IsUpper(name[0]) || name.IndexOf('_') >= 0)
			{
				return false;
			}
			return name.Length <= 2 || !IsUpperCased(name);
		}

		/// <summary>
		/// Lower-case first letter and no underscore.
		/// </summary>
		public static bool IsCamelCased(string name)
		{
			return !string.IsNullOrEmpty(name) && char.IsLower(name[0]) && name.IndexOf('_') < 0;
		}

		/// <summary>
		/// At least one letter, and no lower-case letter.
		/// </summary>
		public static bool IsUpperCased(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}
			bool hasLetter = false;
			foreach (char c in name)
			{
				if (char.IsLower(c))
				{
					return false;
				}
				hasLetter |= char.IsLetter(c);
			}
			return hasLetter;
		}

		/// <summary>
		/// Splits an identifier into its words: at underscores and other separators, before an
		/// upper-case letter that follows a lower-case letter or digit, and before the last capital
		/// of a run of capitals followed by a lower-case letter ("XMLParser" gives "XML", "Parser").
		/// </summary>
		public static string[] TokenizeWord(string name)
		{
			List<string> tokens = new List<string>();
			if (name == null)
			{
				return tokens.ToArray();
			}
			StringBuilder current = new StringBuilder();
			for (int i = 0; i < name.Length; i++)
			{
				char c = name[i];
				if (!char.IsLetterOrDigit(c))
				{
					Flush(tokens, current);
					continue;
				}
				if (current.Length > 0 && char.IsUpper(c))
				{
					char previous = current[current.Length - 1];
					bool nextIsLower = i + 1 < name.Length && char.IsLower(name[i + 1]);
					if (char.IsLower(previous) || char.IsDigit(previous) || (char.IsUpper(previous) && nextIsLower))
					{
						Flush(tokens, current);
					}
				}
				current.Append(c);
			}
			Flush(tokens, current);
			return tokens.ToArray();
		}

		public static string GetPascalCased(IElementInfo element, string name)
		{
			return JoinCased(name, false);
		}

		public static string GetCamelCased(IElementInfo element, string name)
		{
			return JoinCased(name, true);
		}

		/// <summary>
		/// A word of at most two letters must be all capitals ("IO"), a longer one must not be
		/// ("Xml", not "XML"). Words in the excluded table are always valid.
		/// </summary>
		public static bool ValidateShortAcronym(ICodeElementInfo element, string token, Hashtable excluded)
		{
			if (string.IsNullOrEmpty(token) || (excluded != null && excluded.ContainsKey(token)))
			{
				return true;
			}
			if (!IsUpperCased(token))
			{
				return true;
			}
			return token.Length <= 2;
		}

		/// <summary>
		/// True when no other member of the element's type (or parameter of its method) already has
		/// the name.
		/// </summary>
		public static bool IsUniqueName(string name, IElementInfo element)
		{
			if (name == null)
			{
				return true;
			}
			IMemberInfo member = element as IMemberInfo;
			if (member != null)
			{
				if (StringCaseSensitiveCompare(member.Name, name))
				{
					return true;
				}
				ITypeMembersInfo type = member.Parent as ITypeMembersInfo;
				if (type != null)
				{
					IMemberInfo[] found = type.SearchMember(name);
					return found == null || found.Length == 0;
				}
				return true;
			}
			IParameterInfo parameter = element as IParameterInfo;
			if (parameter != null && !StringCaseSensitiveCompare(parameter.Name, name))
			{
				IMethodInfo method = parameter.Parent as IMethodInfo;
				IParameterInfo[] parameters = method != null ? method.GetParameters() : null;
				if (parameters != null)
				{
					foreach (IParameterInfo other in parameters)
					{
						if (other != null && StringCaseSensitiveCompare(other.Name, name))
						{
							return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// The name itself when it is unique (IsUniqueName), else the name followed by the first
		/// number from 1 up that makes it unique.
		/// </summary>
		public static string FixForUniqueName(string name, IElementInfo element)
		{
			if (IsUniqueName(name, element))
			{
				return name;
			}
			int number = 1;
			while (!IsUniqueName(name + number, element))
			{
				number++;
			}
			return name + number;
		}

		private static string JoinCased(string name, bool camel)
		{
			if (name == null)
			{
				return null;
			}
			StringBuilder result = new StringBuilder();
			string[] tokens = TokenizeWord(name);
			for (int i = 0; i < tokens.Length; i++)
			{
				string token = tokens[i];
				if (camel && i == 0)
				{
					result.Append(token.ToLowerInvariant());
				}
				else
				{
					result.Append(char.ToUpperInvariant(token[0]));
					result.Append(token.Length > 2 && IsUpperCased(token)
						? token.Substring(1).ToLowerInvariant() : token.Substring(1));
				}
			}
			return result.ToString();
		}

		private static void Flush(List<string> tokens, StringBuilder current)
		{
			if (current.Length > 0)
			{
				tokens.Add(current.ToString());
				current.Length = 0;
			}
		}
	}
}
