/*
 * Pairs this rule with one correction prompt that mentions either a summary or a content tag. The
 * stored parent rule, the option list and the correction call all go through
 * DocumentationRulesCorrectBase.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
    using System;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

    /// <summary>
    /// Sealed, so a subclass cannot change the option text or description; any change must be made
    /// to the constants here.
    /// </summary>
    [Serializable]
    public sealed class SA1607PartialElementDocumentationMustHaveSummaryText : DocumentationRulesCorrectBase
    {
        #region Constants 

        private const string FillinSummaryTag =
            "Fill-in the contents of the summary tag or content tag with a description of the code element";

        private const string CorrectDescriptionString =
            "Fill-in the contents of the summary tag or content tag with a description of the code element.";

        #endregion

        #region Constructors and Destructors

        public SA1607PartialElementDocumentationMustHaveSummaryText(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Public Properties

        public override string[] AutoCorrectionOptions
        {
            get
            {
                return new[] { FillinSummaryTag };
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
            // Delegates with no check on the index, so the result depends only on the base
            // implementation.
            return base.Correct(correctionOptionIndex);
        }

        #endregion
    }
}
