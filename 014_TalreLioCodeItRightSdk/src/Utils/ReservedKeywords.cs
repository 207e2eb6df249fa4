using System;
using System.Collections.Generic;

namespace TalreLio.CodeItRight.Sdk.Utils
{
	/// <summary>
	/// Fixed names the rules and their helpers test against: file extensions of ASP.NET and XAML
	/// files, known mutable types, imperative security calls and language-specific type names.
	/// All look-ups ignore case.
	/// </summary>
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
