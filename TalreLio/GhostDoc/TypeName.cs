/*
 * Builds, once in the constructor, every spelling of a type name that the documentation rules may
 * insert, and holds them in read-only fields. A full name is first normalised: the backtick arity
 * suffix is dropped or turned into a brace list of type parameters, and C++ "::" becomes ".". From
 * that raw name it derives the namespace, the short name, the forms with the '<...>' part cut off,
 * XML-escaped forms and ready-made reference markup, plus a Words split of the short name. A null
 * name fills every field with a fixed placeholder instead. IsMatch and IsEqual compare conditions
 * and strings against the stored names.
 */
using TalreLio.LorvoLor;
using System;
using System.Diagnostics.CodeAnalysis;


namespace TalreLio.GhostDoc
{
	/// <summary>
	/// Data about a type, like its name, its namespace and its words.
	/// </summary>
	public class TypeName
	{
		#region Fields (15)

		/// <summary>
		/// Placeholder written into every name field when a constructor receives a null name, so
		/// later reads get text instead of null.
		/// </summary>
		private const string _Unknown = "[Unknown]";
		private bool m_bIsVoid;
		private string m_strNamespace;
		/// <summary>
		/// The "Raw" fields hold the name with its type parameters as written (angle brackets or
		/// braces). The plain ShortName and FullName fields hold the same text with angle brackets
		/// escaped for non-Basic languages. The AsSee and AsSeeAlso fields hold finished reference
		/// markup.
		/// </summary>
		private string m_strRawShortName;
		private string m_strShortNameWithoutTypeParams;
		private string m_strShortName;
		private string m_strShortNameAsSee;
		private string m_strShortNameAsSeeAlso;
		private string m_strRawFullName;
		private string m_strFullNameWithoutTypeParams;
		private string m_strFullName;
		private string m_strFullNameAsSee;
		private string m_strFullNameAsSeeAlso;
		private bool _isNullable;
		private Words m_objWords;

		#endregion Fields 

		#region Methods (7)

		// Private Methods (3) 

		private static string StripTypeParams(string originalName)
		{
			// Cuts at the first '<', so nested arguments go too: "List<Dictionary<K, V>>" becomes
			// "List". A name with no '<' is returned unchanged.
			int indexOfAngleBracket = originalName.IndexOf('<');
			if (indexOfAngleBracket == -1)
			{
				return originalName;
			}
			else
			{
				return originalName.Substring(0, indexOfAngleBracket);
			}
		}

		// Public Methods (4) 

		public static bool IsMatch(TypeName typeName, MatchCondition matchCondition)
		{
			// Tries the raw name first. For EndsWith and ExactMatch conditions a second try uses
			// the name cut at the first '<', so the condition is also compared with "A.List"
			// rather than only "A.List<T>".
			if (matchCondition.Match(typeName.RawFullName))
			{
				return true;
			}
			else if (matchCondition.Kind == MatchConditionKind.EndsWith
				|| matchCondition.Kind == MatchConditionKind.ExactMatch)
			{
				return matchCondition.Match(typeName.FullNameWithoutTypeParams);
			}
			return false;
		}

		public static bool IsEqual(TypeName typeName, string comparedName)
		{
			// Ordinal comparison against RawFullName: case-sensitive, with type parameters in the
			// form the constructor produced.
			return 0 == string.Compare(typeName.RawFullName, comparedName, StringComparison.Ordinal);
		}

		#endregion Methods 

		#region Properties (16)

		/// <summary>
		/// Gets namespace name.
		/// </summary>
		[Discoverable]
		[System.ComponentModel.Description("The namespace the type was defined in")]
		public string Namespace
		{
			get { return m_strNamespace; }
		}

		/// <summary>
		/// Gets short name.
		/// </summary>
		[Discoverable]
		[System.ComponentModel.Description("The short name of the type (i.e. not including the namespace)")]
		public string ShortName
		{
			get { return m_strShortName; }
		}

		public string RawShortName
		{
			get { return m_strRawShortName; }
		}

		public string ShortNameWithoutTypeParams
		{
			get { return m_strShortNameWithoutTypeParams; }
		}

		/// <summary>
		/// Gets short name.
		/// </summary>
		[Discoverable]
		[System.ComponentModel.Description("The short name of the type (i.e. not including the namespace) formatted as a \"see\" tag.")]
		public string ShortNameAsSee
		{
			get { return m_strShortNameAsSee; }
		}

		/// <summary>
		/// Gets short name.
		/// </summary>
		[Discoverable]
		[System.ComponentModel.Description("The short name of the type (i.e. not including the namespace) formatted as a \"seealso\" tag.")]
		public string ShortNameAsSeeAlso
		{
			get { return m_strShortNameAsSeeAlso; }
		}

		/// <summary>
		/// Gets splitted short name.
		/// </summary>
		[Discoverable]
		[System.ComponentModel.Description("The individual words of which the (short) name consists.")]
		public Words Words
		{
			get { return m_objWords; }
		}

		/// <summary>
		/// Gets full name.
		/// </summary>
		[Discoverable]
		[System.ComponentModel.Description("The full name (i.e. including namespace and name).")]
		public string FullName
		{
			get { return m_strFullName; }
		}

		public string RawFullName
		{
			get { return m_strRawFullName; }
		}

		public string FullNameWithoutTypeParams
		{
			get { return m_strFullNameWithoutTypeParams; }
		}

		/// <summary>
		/// Gets full name.
		/// </summary>
		[Discoverable]
		[System.ComponentModel.Description("The full name (i.e. including namespace and name), formatted as a \"see\" tag.")]
		public string FullNameAsSee
		{
			get { return m_strFullNameAsSee; }
		}

		/// <summary>
		/// Gets full name.
		/// </summary>
		[Discoverable]
		[System.ComponentModel.Description("The full name (i.e. including namespace and name), formatted as a \"seealso\" tag.")]
		public string FullNameAsSeeAlso
		{
			get { return m_strFullNameAsSeeAlso; }
		}

		public bool IsVoid
		{
			get { return m_bIsVoid; }
		}

		public bool IsNullable
		{
			get
			{
				return _isNullable;
			}
		}

		#endregion Properties 

		#region Constructors (3)

		private string EncodeGenericsParameters(string typeName, CodeLanguage codeLanguage)
		{
			string codeTypeName = typeName;
			// Basic names keep their brackets as they are. For every other language "List<T>"
			// becomes "List&lt;T&gt;", so the name can sit inside XML doc text.
			if (codeLanguage != CodeLanguage.Basic)
			{
				codeTypeName = codeTypeName.Replace("<", "&lt;");
				codeTypeName = codeTypeName.Replace(">", "&gt;");
			}
			return codeTypeName;
		}

		private string EncodeGenericsParameters2(string typeName)
		{
			// Cref form: angle brackets become braces, so "List<T>" gives "List{T}". Braces
			// already present stay unchanged.
			return typeName.Replace("<", "{").Replace(">", "}");
		}
		
		public TypeName(RuleConfiguration configuration, string fullName, bool isNullable, CodeLanguage language)
		{
			_isNullable = isNullable;
			if (fullName == null)
			{
				m_strNamespace = _Unknown;
				m_strRawFullName = _Unknown;
				m_strFullNameWithoutTypeParams = _Unknown;
				m_strFullName = _Unknown;
				m_strFullNameAsSee = _Unknown;
				m_strFullNameAsSeeAlso = _Unknown;
				m_strRawShortName = _Unknown;
				m_strShortNameWithoutTypeParams = _Unknown;
				m_objWords = new Words(configuration, _Unknown);
				m_strShortName = _Unknown;
				m_strShortNameAsSee = _Unknown;
				m_strShortNameAsSeeAlso = _Unknown;
				m_objWords = new Words(configuration, m_strShortNameWithoutTypeParams);
				return;
			}
			// Drops the backtick and arity, so "A.B.List`1" becomes "A.B.List". This constructor
			// does not put type parameter names back. A backtick at position 0 is left in place.
			if(fullName.IndexOf('`') > 0)
            {
                fullName = fullName.Substring(0,fullName.IndexOf('`'));
            }
			m_strRawFullName = fullName;
			m_strFullNameWithoutTypeParams = StripTypeParams(m_strRawFullName);
			m_strFullName = EncodeGenericsParameters(m_strRawFullName, language);
			// TypeScript gets "{@link ...}" for both the see and seealso forms. Other languages
			// get see/seealso elements whose cref uses braces.
			if (language != CodeLanguage.TypeScript)
			{
				m_strFullNameAsSee = "<see cref=\"" + EncodeGenericsParameters2(m_strRawFullName) + "\"/>";
				m_strFullNameAsSeeAlso = "<seealso cref=\"" + EncodeGenericsParameters2(m_strRawFullName) + "\"/>";
			}
			else
			{
				m_strFullNameAsSee = "{@link " + EncodeGenericsParameters2(m_strRawFullName) + "}";
				m_strFullNameAsSeeAlso = "{@link " + EncodeGenericsParameters2(m_strRawFullName) + "}";
			}
			// The last dot is searched in the stripped name, so dots inside type arguments such as
			// "List<System.String>" are not read as namespace separators. The index still fits the
			// raw name because stripping only removes a tail. Example: "A.B.List<T>" gives
			// namespace "A.B" and raw short name "List<T>". No dot, or a dot at position 0, gives
			// an empty namespace and a short name equal to the full name.
			int indexOfDot = m_strFullNameWithoutTypeParams.LastIndexOf('.');
			m_strNamespace = indexOfDot > 0 ? m_strFullNameWithoutTypeParams.Substring(0, indexOfDot) : string.Empty;
			m_strRawShortName = indexOfDot > 0 ? m_strRawFullName.Substring(indexOfDot + 1) : m_strRawFullName; ;
			m_strShortNameWithoutTypeParams = StripTypeParams(m_strRawShortName);
			// Words gets the short name without its '<...>' part, so type arguments are not split
			// into words.
			m_objWords = new Words(configuration, m_strShortNameWithoutTypeParams);
			m_strShortName = EncodeGenericsParameters(m_strRawShortName, language);
			if (language != CodeLanguage.TypeScript)
			{
				m_strShortNameAsSee = "<see cref=\"" + EncodeGenericsParameters2(m_strRawShortName) + "\"/>";
				m_strShortNameAsSeeAlso = "<seealso cref=\"" + EncodeGenericsParameters2(m_strRawShortName) + "\"/>";
			}
			else
			{
				m_strShortNameAsSee = "{@link " + EncodeGenericsParameters2(m_strRawShortName) + "}";
				m_strShortNameAsSeeAlso = "{@link " + EncodeGenericsParameters2(m_strRawShortName) + "}";
			}
			// The type counts as void when the name is empty or the short name equals "void",
			// ignoring case.
			m_bIsVoid = fullName.Length == 0 || string.Compare(m_strShortName, "void", true) == 0;
		}

		/// <summary>
		/// Constructs new instance of <see cref="TypeName" />.
		/// </summary>
		public TypeName(RuleConfiguration configuration, string fullName, bool isNullable, string[] typeParameterNames, CodeLanguage language)
		{
			_isNullable = isNullable;
			if (fullName == null)
			{
				m_strNamespace = _Unknown;
				m_strRawFullName = _Unknown;
				m_strFullNameWithoutTypeParams = _Unknown;
				m_strFullName = _Unknown;
				m_strFullNameAsSee = _Unknown;
				m_strFullNameAsSeeAlso = _Unknown;
				m_strRawShortName = _Unknown;
				m_strShortNameWithoutTypeParams = _Unknown;
				m_objWords = new Words(configuration, _Unknown);
				m_strShortName = _Unknown;
				m_strShortNameAsSee = _Unknown;
				m_strShortNameAsSeeAlso = _Unknown;
				m_objWords = new Words(configuration, m_strShortNameWithoutTypeParams);
				return;
			}
			// Turns C++ scope separators into dots so the namespace split below works on them too:
			// "N::C" becomes "N.C".
			if (language == CodeLanguage.CPlusPlus)
			{
				fullName = fullName.Replace("::", ".");
			}
			if(fullName != null && fullName.IndexOf('`') > 0)
            {
                // Example: "A.Dictionary`2" with names ["TKey", "TValue"] gives "TKey, TValue".
                // For C#, Basic and TypeScript the name then becomes "A.Dictionary{TKey, TValue}";
                // other languages get "A.Dictionary". When null comes back, the name keeps its
                // backtick suffix unchanged.
                string typeparams = GetTypeParameters(fullName, typeParameterNames);
                if (typeparams != null)
                {
                    switch (language)
                    {
                        case CodeLanguage.CSharp:
                        case CodeLanguage.Basic:
                        case CodeLanguage.TypeScript:
                            fullName = fullName.Substring(0, fullName.IndexOf('`')) + "{" + typeparams + "}";
                            break;
                        default:
                            fullName = fullName.Substring(0, fullName.IndexOf('`'));
                            break;
                    }
                }
            }
			m_strRawFullName = fullName;
			// StripTypeParams only cuts at '<'. A name given braces above therefore keeps its
			// "{...}" part in every derived field, including the text passed to Words.
			m_strFullNameWithoutTypeParams = StripTypeParams(m_strRawFullName);
			m_strFullName = EncodeGenericsParameters(m_strRawFullName, language);
			if (language != CodeLanguage.TypeScript)
			{
				m_strFullNameAsSee = "<see cref=\"" + EncodeGenericsParameters2(m_strRawFullName) +"\"/>";
				m_strFullNameAsSeeAlso = "<seealso cref=\"" + EncodeGenericsParameters2(m_strRawFullName) + "\"/>";
			}
			else
			{
				m_strFullNameAsSee = "{@link " + EncodeGenericsParameters2(m_strRawFullName) + "}";
				m_strFullNameAsSeeAlso = "{@link " + EncodeGenericsParameters2(m_strRawFullName) + "}";
			}
			int indexOfDot = m_strFullNameWithoutTypeParams.LastIndexOf('.');
			m_strNamespace = indexOfDot > 0 ? m_strFullNameWithoutTypeParams.Substring(0, indexOfDot) : string.Empty ;
			m_strRawShortName = indexOfDot > 0 ? m_strRawFullName.Substring(indexOfDot + 1) : m_strRawFullName;;
			m_strShortNameWithoutTypeParams = StripTypeParams(m_strRawShortName);
			m_objWords = new Words(configuration, m_strShortNameWithoutTypeParams);
			m_strShortName = EncodeGenericsParameters(m_strRawShortName, language);
			if (language != CodeLanguage.TypeScript)
			{
				m_strShortNameAsSee = "<see cref=\"" + EncodeGenericsParameters2(m_strRawShortName) + "\"/>";
				m_strShortNameAsSeeAlso = "<seealso cref=\"" + EncodeGenericsParameters2(m_strRawShortName) + "\"/>";
			}
			else
			{
				m_strShortNameAsSee = "{@link " + EncodeGenericsParameters2(m_strRawShortName) + "}";
				m_strShortNameAsSeeAlso = "{@link " + EncodeGenericsParameters2(m_strRawShortName) + "}";
			}
			m_bIsVoid = fullName.Length == 0 || string.Compare(m_strShortName, "void", true) == 0;
		}

		#endregion Constructors 

		private string GetTypeParameters(string fullName, string[] typeParameterNames)
        {
            int numberOfTypeParams;
            // Parses everything after the first backtick as the parameter count. "Foo`2" gives 2,
            // while a suffix such as "Foo`2[[...]]" fails to parse and yields null.
            if(int.TryParse(fullName.Substring(fullName.IndexOf('`') + 1), out numberOfTypeParams))
            {
                // When the names match the count exactly, they are joined with ", ": ["K", "V"]
                // for `2 gives "K, V".
                if (typeParameterNames != null && typeParameterNames.Length == numberOfTypeParams)
                {
                    System.Text.StringBuilder objBuilder = new System.Text.StringBuilder();
                    foreach (string strParameter in typeParameterNames)
                    {
                        if (objBuilder.Length > 0)
                        {
                            objBuilder.Append(", ");
                        }
                        objBuilder.Append(strParameter);
                    }
                    return objBuilder.ToString();
                }
                else if (typeParameterNames != null && typeParameterNames.Length > numberOfTypeParams - 1)
                {
                    // With more names than the count, only the name at position count-1 is
                    // returned: "Foo`1" with ["T", "U"] gives "T". Fewer names, or a null array,
                    // end in null.
                    return typeParameterNames[numberOfTypeParams - 1];
                }
            }
            return null;
        }
	}
}
