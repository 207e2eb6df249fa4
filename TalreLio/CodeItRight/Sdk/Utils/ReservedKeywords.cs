using System;
using System.Collections.Generic;

namespace TalreLio.CodeItRight.Sdk.Utils
{
	/// <summary>
	/// Fixed names the rules and their helpers test against: file extensions of ASP.NET and XAML
	/// files, known mutable types, imperative security calls and language-specific type names.
	/// All look-ups ignore case.
	/// </summary>
	/// <remarks>
	/// CheckCultureInfoMethod and CheckIFormatProviderMethod give the argument counts of the calls of a
	/// framework method that have an overload taking one more parameter, a CultureInfo or an
	/// IFormatProvider; -1 fills an unused slot. The String.Compare counts are stored plus 100 and
	/// String.Format is marked by 1000, as SpecifyCultureInfo reads them.
	/// </remarks>
	public static class ReservedKeywords
	{
		private static readonly HashSet<string> AspExtensions = new HashSet<string>(
			new[] { ".asax", ".ashx", ".aspx", ".asmx", ".ascx", ".master" },
			StringComparer.OrdinalIgnoreCase);

		private static readonly HashSet<string> XamlExtensions = new HashSet<string>(
			new[] { ".xaml" }, StringComparer.OrdinalIgnoreCase);

		private static readonly HashSet<string> MutableTypes = new HashSet<string>(
			new[]
			{
				"System.Text.StringBuilder", "System.Collections.ArrayList", "System.Collections.Hashtable",
				"System.Collections.Queue", "System.Collections.Stack", "System.Collections.SortedList",
				"System.Collections.BitArray", "System.Collections.Specialized.StringCollection",
				"System.Collections.Specialized.NameValueCollection", "System.Collections.Specialized.StringDictionary",
				"System.Xml.XmlDocument"
			}, StringComparer.OrdinalIgnoreCase);

		private static readonly HashSet<string> ImperativeSecurityMethods = new HashSet<string>(
			new[] { "Assert", "Demand", "Deny", "PermitOnly" }, StringComparer.OrdinalIgnoreCase);

		private static readonly HashSet<string> LanguageSpecificTypeNames = new HashSet<string>(
			new[]
			{
				"bool", "char", "wchar", "sbyte", "byte", "short", "ushort", "int", "uint", "long", "ulong",
				"float", "double", "decimal", "string", "object", "integer", "uinteger", "sint",
				"unsigned", "signed", "int8", "uint8", "int16", "uint16", "int32", "uint32", "int64", "uint64"
			}, StringComparer.OrdinalIgnoreCase);

		private static readonly HashSet<string> UniversalTypeNames = new HashSet<string>(
			new[]
			{
				"Boolean", "Char", "SByte", "Byte", "Int16", "UInt16", "Int32", "UInt32", "Int64", "UInt64",
				"Single", "Double", "Decimal", "String", "Object", "IntPtr", "UIntPtr"
			}, StringComparer.OrdinalIgnoreCase);

		private static readonly int[] NoCounts = { -1, -1 };

		private static readonly Dictionary<string, int[]> CultureInfoMethods = new Dictionary<string, int[]>(
			StringComparer.OrdinalIgnoreCase)
			{
				{ "Compare", new[] { 102, 103 } },
				{ "ToUpper", new[] { 0, 1 } },
				{ "ToLower", new[] { 0, 1 } }
			};

		private static readonly Dictionary<string, int[]> FormatProviderMethods = new Dictionary<string, int[]>(
			StringComparer.OrdinalIgnoreCase)
			{
				{ "Format", new[] { 1000, -1 } },
				{ "ToString", new[] { 0, 1 } },
				{ "Parse", new[] { 1, 2 } },
				{ "ChangeType", new[] { 2, -1 } },
				{ "ToBoolean", new[] { 1, -1 } }, { "ToByte", new[] { 1, -1 } }, { "ToChar", new[] { 1, -1 } },
				{ "ToDateTime", new[] { 1, -1 } }, { "ToDecimal", new[] { 1, -1 } }, { "ToDouble", new[] { 1, -1 } },
				{ "ToInt16", new[] { 1, -1 } }, { "ToInt32", new[] { 1, -1 } }, { "ToInt64", new[] { 1, -1 } },
				{ "ToSByte", new[] { 1, -1 } }, { "ToSingle", new[] { 1, -1 } }, { "ToUInt16", new[] { 1, -1 } },
				{ "ToUInt32", new[] { 1, -1 } }, { "ToUInt64", new[] { 1, -1 } }
			};

		public static int[] CheckCultureInfoMethod(string methodName)
		{
			int[] counts;
			return methodName != null && CultureInfoMethods.TryGetValue(methodName, out counts) ? counts : NoCounts;
		}

		public static int[] CheckIFormatProviderMethod(string methodName)
		{
			int[] counts;
			return methodName != null && FormatProviderMethods.TryGetValue(methodName, out counts) ? counts : NoCounts;
		}

		public static bool IsAspExtension(string extension)
		{
			return extension != null && AspExtensions.Contains(extension);
		}

		public static bool IsXamlExtension(string extension)
		{
			return extension != null && XamlExtensions.Contains(extension);
		}

		public static bool IsMutableType(string typeFullName)
		{
			return typeFullName != null && MutableTypes.Contains(typeFullName);
		}

		public static bool IsImperativeSecurity(string methodName)
		{
			return methodName != null && ImperativeSecurityMethods.Contains(methodName);
		}

		public static bool IsLanguageSpecificTypeName(string name)
		{
			return name != null && LanguageSpecificTypeNames.Contains(name);
		}

		public static bool IsUniversalTypeName(string name)
		{
			return name != null && UniversalTypeNames.Contains(name);
		}
	}
}
