using TalreLio.LorvoLor;
using System.ComponentModel;

namespace TalreLio.GhostDoc
{
    /// <summary>
    /// Property name whose Words are built from the name without any interface prefix.
    /// </summary>
    public class PropertyName : MemberName
    {
        #region fields (1) 

        private Words m_objWords;

        #endregion fields 

        #region methods (1) 

        public static bool IsMatch(PropertyName propertyName, MatchCondition matchCondition)
        {
            // Unlike MethodName, matching uses the full name, including any interface part.
            return matchCondition.Match(propertyName.FullName);
        }

        #endregion methods 

        #region properties (1) 

        /// <summary>
        /// Returns the words that make up the property's name.
        /// </summary>
        [Discoverable]
        [Description("The individual words of the name.")]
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
        /// Initializes a new instance of the <see cref="PropertyName"/> class.
        /// </summary>
        /// <param name="fullPropertyName">The property name.</param>
        public PropertyName(RuleConfiguration configuration, string fullPropertyName) :
            base(configuration, fullPropertyName)
        {
            // ActualName is set by the base constructor, which has already run here.
            m_objWords = new Words(configuration, ActualName);
        }

        #endregion Constructors 
    }
}
