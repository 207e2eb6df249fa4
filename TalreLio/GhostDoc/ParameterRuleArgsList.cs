using TalreLio.LorvoLor;
using System.ComponentModel;
using CodeObjectModel = TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.GhostDoc
{
	/// <summary>
	/// Collection class to contain information about <see cref="ParameterRuleArgs"/>.
	/// </summary>
	public class ParameterRuleArgsList
    {
        #region fields (3) 

        private RuleConfiguration m_objConfiguration;

        private const string _NoParameters = "No parameters specified";
        /// <summary>
        /// This stays null when the constructor gets a null array, and every member below then
        /// throws.
        /// </summary>
        private System.Collections.ArrayList m_lstParameters;

        #endregion fields 

        #region properties (4) 

        /// <summary>
        /// Returns the number of parameters in the list.
        /// </summary>
        public int Count
        {
            get
            {
                return m_lstParameters.Count;
            }
        }

        /// <summary>
        /// Returns <see cref="ParameterRuleArgs"/> about the first parameter.
        /// </summary>
        [Discoverable]
        [Description("Information about the first parameter")]
        public ParameterRuleArgs First
        {
            get
            {
                // With no parameters the shared error placeholder comes back instead of null.
                if (this.Count == 0)
                { return ParameterRuleArgs.Error; }
                else if (this.Count > 1 && this[0].HasThisModifier)
                { return this[1]; }

                return this[0];
            }
        }

        /// <summary>
        /// Returns <see cref="ParameterRuleArgs"/> about the last parameter.
        /// </summary>
        [Discoverable]
        [Description("Information about the last parameter")]
        public ParameterRuleArgs Last
        {
            get
            {
                if (Count == 0) { return ParameterRuleArgs.Error; }
                return this[Count - 1];
            }
        }

        /// <summary>
        /// Gets <see cref="ParameterRuleArgs"/> at the specified index.
        /// </summary>
        public ParameterRuleArgs this[int index]
        {
            get
            {
                // Indexes past the end give the error placeholder; a negative index is handed to
                // the ArrayList and throws.
                if (index >= Count) { return ParameterRuleArgs.Error; }
                return (ParameterRuleArgs)m_lstParameters[index];
            }
        }

        #endregion properties 

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterRuleArgsList"/> class.
        /// </summary>
        /// <param name="configuration">The rule configuration.</param>
        /// <param name="parameters">The parameters to insert into the list.</param>
        public ParameterRuleArgsList(RuleConfiguration configuration, params ParameterRuleArgs[] parameters)
		{
            m_objConfiguration = configuration;

            if (parameters != null)
            {
                // The ArrayList copies the array, so later changes to the caller's array do not
                // show up.
                m_lstParameters = new System.Collections.ArrayList(parameters);
            }
        }

        #endregion Constructors 
    }
}
