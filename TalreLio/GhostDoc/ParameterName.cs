using TalreLio.LorvoLor;
using System;
using System.ComponentModel;

namespace TalreLio.GhostDoc
{
	/// <summary>
	/// Contains information about the name of a parameter.
	/// </summary>
	public class ParameterName
	{
        #region fields (3) 

        private RuleConfiguration m_objConfiguration;
        private string m_strName;
        private Words m_objWords;

        #endregion fields 

        #region properties (2) 

        /// <summary>
        /// Returns the name without any modifications.
        /// </summary>
        [Discoverable]
        [Description("The original text of the name.")]
        public string Name
        {
            get
            {
                return m_strName;
            }
        }

        /// <summary>
        /// Returns the words that make up the parameter's name.
        /// </summary>
        [Discoverable]
        [Description("The individual words of which the name consists.")]
        public Words Words
        {
            get
            {
                return m_objWords;
            }
        }

        #endregion properties 

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterName"/> class.
        /// </summary>
        /// <param name="name">The original name.</param>
        public ParameterName(RuleConfiguration configuration, string name)
        {
            m_objConfiguration = configuration;
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            // A leading or trailing '@' (verbatim identifier) is removed from Name, e.g. "@class"
            // gives "class".
            m_strName = name.Trim(new char[] { '@' });
            // Words are split from the untrimmed name, so the '@' still reaches the word splitter.
            m_objWords = new Words(configuration, name);
        }

        #endregion Constructors 
    }
}
