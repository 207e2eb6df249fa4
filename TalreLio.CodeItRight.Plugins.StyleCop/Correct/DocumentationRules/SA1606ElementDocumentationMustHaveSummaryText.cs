/*
 * Describes the correction for a summary tag that is present but empty: one prompt is offered, and
 * correcting defers wholly to the base class with the index the caller picked.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
    using System;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

    [Serializable]
    public sealed class SA1606ElementDocumentationMustHaveSummaryText : DocumentationRulesCorrectBase
    {
        #region Constants 

        private const string FillinSummaryTag =
            "Fill-in the <summary> tag with a description of the code element";

        /// <summary>
        /// Returned by CorrectDescription; it is the option text with a period added, held as its
        /// own constant.
        /// </summary>
        private const string CorrectDescriptionString =
            "Fill-in the <summary> tag with a description of the code element.";

        #endregion

        #region Constructors and Destructors

        public SA1606ElementDocumentationMustHaveSummaryText(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Public Properties

        public override string[] AutoCorrectionOptions
        {
            get
            {
                // Index 0 maps to this prompt, and the array is freshly allocated per call.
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
            return base.Correct(correctionOptionIndex);
        }

        #endregion
    }
}
