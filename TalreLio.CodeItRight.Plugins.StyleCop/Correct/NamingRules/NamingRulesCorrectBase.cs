using System;
using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.NamingRules
{
    /// <summary>
    /// Represents the base class for a StyleCop NamingRules correction.
    /// </summary>
    [Serializable]
    public abstract class NamingRulesCorrectBase : CorrectBase
    {
        #region Fields

        /// <summary>
        /// Stores the CanCorrect property value.
        /// </summary>
        private bool _canCorrect;

        #endregion

        #region Ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="NamingRulesCorrectBase"/> class.
        /// </summary>
        /// <param name="parentRule">The parent rule.</param>
        protected NamingRulesCorrectBase(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region ICorrect Members

        /// <summary>
        /// Gets or sets a value indicating whether this instance can correct.
        /// </summary>
        /// <value><see langword="bool" />- True if this instance can correct; otherwise, false.</value>
        /// <returns><see langword="true" />- The correction can be done automatically; <see langword="false" />- The correction can be done manually only.</returns>
        public override bool CanCorrect
        {
            // Writable so the owner can mark a naming correction as automatic or manual only;
            // defaults to false until set.
            get { return _canCorrect; }
            set { _canCorrect = value; }
        }

        /// <summary>
        /// Gets a value indicating whether skip this correction when checking all violations.
        /// </summary>
        /// <value><see langword="bool" />- True if skip this correction when checking all violations; otherwise, false.</value>
        /// <returns><see langword="true" />- The correction can be done automatically; <see langword="false" />- The correction will not be performed when checking all violations.</returns>
        public override bool SkipOnCheckAll
        {
            // Naming corrections are never skipped during a check-all run.
            get { return false; }
        }

        #endregion
    }
}
