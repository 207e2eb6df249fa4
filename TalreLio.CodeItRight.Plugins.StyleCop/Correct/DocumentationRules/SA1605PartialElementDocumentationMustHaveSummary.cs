/*
 * Supplies a single fill-in prompt as the only correction choice for this rule. The parent rule
 * and the chosen option index are both passed unchanged to DocumentationRulesCorrectBase, which
 * does the correcting.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
    using System;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

    [Serializable]
    public sealed class SA1605PartialElementDocumentationMustHaveSummary : DocumentationRulesCorrectBase
    {
        #region Constants 

        private const string FillinSummaryTag =
            "Add and fill-in a <summary> tag with a description of the code element";

        private const string CorrectDescriptionString =
            "Add and fill-in a <summary> tag with a description of the code element.";

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// The parent rule is only handed to the base constructor; this class keeps no state of its
        /// own.
        /// </summary>
        public SA1605PartialElementDocumentationMustHaveSummary(ViolationRule parentRule)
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
            // Adds no behavior: any index, including one outside the single-entry option list,
            // reaches the base unchanged.
            return base.Correct(correctionOptionIndex);
        }

        #endregion
    }
}
