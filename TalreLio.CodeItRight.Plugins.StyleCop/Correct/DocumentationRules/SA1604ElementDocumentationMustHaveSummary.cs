/*
 * Offers one automatic correction for its documentation rule: the parent rule goes to the base
 * constructor, the option list holds a single prompt, and Correct passes the chosen index straight
 * to the base.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
    using System;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

    [Serializable]
    public sealed class SA1604ElementDocumentationMustHaveSummary : DocumentationRulesCorrectBase
    {
        #region Constants 

        /// <summary>
        /// Differs from CorrectDescriptionString only by the missing final period, so the option
        /// and the description show the same sentence.
        /// </summary>
        private const string FillinSummaryTag =
            "Add and fill-in a <summary> tag for the element, containing a description of the element";

        private const string CorrectDescriptionString =
            "Add and fill-in a <summary> tag for the element, containing a description of the element.";

        #endregion

        #region Constructors and Destructors

        public SA1604ElementDocumentationMustHaveSummary(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Public Properties

        public override string[] AutoCorrectionOptions
        {
            get
            {
                // A new one-element array is built on each read, so index 0 is the only valid
                // option and a caller that edits the array changes no later result.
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
