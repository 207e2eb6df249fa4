using System;
using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.ReadabilityRules
{
    /// <summary>
    /// Common base for the readability corrections; here the CanCorrect flag is plain stored state
    /// that callers set.
    /// </summary>
    [Serializable]
    public abstract class ReadabilityRulesCorrectBase : CorrectBase
    {
	    #region Fields

        private bool _canCorrect;

	    #endregion

	    #region Constructors

        /// <summary>
        /// Initializes a new instance of the ReadabilityRulesCorrectBase class.
        /// </summary>
        protected ReadabilityRulesCorrectBase(ViolationRule parentRule) : base(parentRule)
        { 
        }

	    #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the code can be corrected.
        /// </summary>
        public override bool CanCorrect
        {
            get { return _canCorrect; }
            set { _canCorrect = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the the object should be skiped when calling CheckAll method.
        /// </summary>
        public override bool SkipOnCheckAll
        {
            // Readability corrections always take part when all checks are run.
            get { return false; }
        }

        #endregion
    }
}
