/*
 * Offers one correction for its parent rule: adding a returns tag with text. The option list and
 * description come from constants, and Correct defers to DocumentationRulesCorrectBase.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
    using System;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

    [Serializable]
    public sealed class SA1615ElementReturnValueMustBeDocumented : DocumentationRulesCorrectBase
    {
        #region Constants 

        /// <summary>
        /// Index 0 of AutoCorrectionOptions, and also the basis of the description, which adds a
        /// period.
        /// </summary>
        private const string ModifyReturnString = "Add and fill-in documentation text within a <returns> tag";

        private const string CorrectDescriptionString = "Add and fill-in documentation text within a <returns> tag.";

        #endregion

        #region Constructors and Destructors

        public SA1615ElementReturnValueMustBeDocumented(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Public Properties

        public override string[] AutoCorrectionOptions
        {
            get
            {
                return new[] { ModifyReturnString };
            }
        }

        public override string CorrectDescription
        {
            get
            {
                return CorrectDescriptionString;
            }
        }

        #endregion

        #region Public Methods and Operators

        public override bool Correct(int correctionOptionIndex)
        {
            // No check is made that the index is 0 before delegating.
            return base.Correct(correctionOptionIndex);
        }

        #endregion
    }
}
