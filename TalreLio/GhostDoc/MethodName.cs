using TalreLio.LorvoLor;
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace TalreLio.GhostDoc
{
	/// <summary>
	/// Contains information about the name of a method.
	/// </summary>
	public class MethodName : MemberName
	{
        #region fields (6) 

        private string m_strFullNameWithoutTypeParams;

        private string m_strRawFullName;
        private string m_strRawActualName;

        private string m_strActualNameWithoutTypeParams;
        private MethodNameWords m_objWords;

        #endregion fields 
        #region methods (3) 

        // private methods (3) 

        /// <summary>
        /// Encodes special XML characters in the method's name.
        /// </summary>
        /// <param name="methodName">The original method name.</param>
        /// <returns>The encoded method name.</returns>
        private static string EncodeSpecialCharacters(string methodName)
        {
            // The ampersand must be replaced first; otherwise the "&" inside "&lt;" and "&gt;"
            // would be encoded a second time.
            return methodName.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        /// <summary>
        /// Cuts the name at the first '&lt;' and then at the first '`', e.g. "Convert&lt;T&gt;" and
        /// "Convert`1" both give "Convert".
        /// </summary>
        private static string StripTypeParams(string originalName)
        {
            int lI = originalName.IndexOf('<');
            if (lI >= 0) { originalName = originalName.Substring(0, lI); }

            lI = originalName.IndexOf('`');
            if (lI >= 0) { originalName = originalName.Substring(0, lI); }

            return originalName;
        }

        /// <summary>
        /// Tries the raw name first; only EndsWith and ExactMatch conditions fall back to the name
        /// without type parameters, since stripping the suffix changes what the name ends with.
        /// </summary>
        public static bool IsMatch(MethodName methodName, MatchCondition matchCondition)
        {
            if (matchCondition.Match(methodName.RawActualName)) { return true; }
            if (matchCondition.Kind != MatchConditionKind.EndsWith && matchCondition.Kind != MatchConditionKind.ExactMatch) { return false; }

            return matchCondition.Match(methodName.ActualNameWithoutTypeParams);
        }

        #endregion methods 

        #region properties (5) 

        public string RawFullName
        {
            get { return m_strRawFullName; }
        }

        public string FullNameWithoutTypeParams
        {
            get { return m_strFullNameWithoutTypeParams; }
        }

        public string RawActualName
        {
            get { return m_strRawActualName; }
        }

        public string ActualNameWithoutTypeParams
        {
            get { return m_strActualNameWithoutTypeParams; }
        }

        /// <summary>
        /// Returns the words that make up the method's name.
        /// </summary>
        [Discoverable]
        [Description("The individual words of which the name consists.")]
        public MethodNameWords Words
        {
            get
            {
                return m_objWords;
            }
        }

        #endregion properties 

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the <see cref="MethodName"/> class.
        /// </summary>
        /// <param name="fullMethodName">Full name of the generated method.</param>
        public MethodName(RuleConfiguration configuration, string fullMethodName) :
            base(configuration, EncodeSpecialCharacters(fullMethodName))
        {
            // The base class gets the XML-encoded name, while the raw and stripped forms here keep
            // the original characters.
            m_strRawFullName = fullMethodName;
            m_strFullNameWithoutTypeParams = StripTypeParams(fullMethodName);

            // As in MemberName, the actual name is the part after the last dot, but taken from the
            // unencoded name.
            int lastDotIndex = fullMethodName.LastIndexOf('.');
            m_strRawActualName = lastDotIndex > 0 ? fullMethodName.Substring(lastDotIndex + 1) : fullMethodName;
            m_strActualNameWithoutTypeParams = StripTypeParams(m_strRawActualName);

            // Words are split from the name without type parameters, so "Convert<T>" is split as
            // "Convert".
            m_objWords = new MethodNameWords(Configuration, m_strActualNameWithoutTypeParams);
        }

        #endregion Constructors 
    }
}
