using TalreLio.LorvoLor;
using System.ComponentModel;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.GhostDoc
{
	/// <summary>
	/// <see cref="RuleArgs"/> subclass for method parameters.
	/// </summary>
	public class ParameterRuleArgs : RuleArgs
    {
        #region fields (5) 

        /// <summary>
        /// A placeholder parameter named "Error" is shared by all lists and returned for missing
        /// positions, so rules get text instead of a null.
        /// </summary>
        public static ParameterRuleArgs Error;
        const string _Error = "Error";

        private TypeName m_objTypeName;
        private ParameterName m_objName;
        private int _modifiers;

        #endregion fields 

        #region properties (3) 

        /// <summary>
        /// Returns information about type the parameter (of type <see cref="TypeName"/>).
        /// </summary>
        [Discoverable]
        [Description("The name of the parameter type in multiple variations.")]
        public TypeName TypeName
        {
            get
            {
                return m_objTypeName;
            }
        }

        /// <summary>
        /// Returns information about the parameter's name (of type <see cref="ParameterName"/>).
        /// </summary>
        [Discoverable]
        [Description("The name of the parameter in multiple variations")]
        public ParameterName Name
        {
            get
            {
                return m_objName;
            }
        }

        /// <summary>
        /// Returns a value indicating the kind of the parameter (ref, out, params etc).
        /// </summary>
        public int Modifiers
        {
            get
            {
                return _modifiers;
            }
        }

        /// <summary>
        /// Convenience method - prefer this over Modifiers.
        /// Returns a value indicating if the parameter has the 'this' modifier (Extenion method).
        /// </summary>
        public bool HasThisModifier
        {
            get
            {
                // Tests only the This bit, so other modifier flags on the same parameter do not
                // change the result.
                return (_modifiers & (int)ParameterModifier.This) == (int)ParameterModifier.This;
            }
        }

        #endregion properties 

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterRuleArgs"/> class.
        /// </summary>
        /// <param name="configuration">The rule configuration.</param>
        /// <param name="typeName">The plural name of the parameter's type.</param>
        /// <param name="name">The parameter's name.</param>
        /// <param name="modifiers">A value indicating parameter modifiers (IsRef, IsVarArgs, etc).</param>
        /// <param name="codeLanguage">A value indicating the language of the source code (used for &lt;code&gt; markup)</param>
        public ParameterRuleArgs(RuleConfiguration configuration, string typeName, bool isReturnTypeNullable, string name,
            int modifiers, CodeLanguage codeLanguage) : base(configuration, null, null)
        {
            m_objTypeName = new TypeName(configuration, typeName, isReturnTypeNullable, codeLanguage);
            m_objName = new ParameterName(configuration, name);
            _modifiers = modifiers;

            // The first ordinary parameter ever built creates the shared error instance; the
            // "Error" name check stops the nested call from recursing. It keeps the configuration
            // and language of that first call.
            if (Error == null && typeName != _Error && name != _Error)
            {
                Error = new ParameterRuleArgs(configuration, _Error, false, _Error, 0, codeLanguage);
            }
        }

        #endregion Constructors 
    }
}
