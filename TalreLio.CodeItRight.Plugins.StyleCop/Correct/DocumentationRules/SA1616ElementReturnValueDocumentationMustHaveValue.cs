/*
 * Handles a returns tag with no text by offering one fill-in prompt. Building the object, listing
 * options and correcting all pass through the base class with no added logic.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
    using System;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

    [Serializable]
    public sealed class SA1616ElementReturnValueDocumentationMustHaveValue : DocumentationRulesCorrectBase
    {
        #region Constants 

        private const string ModifyReturnString = "Fill-in documentation text within the <returns> tag";

        private const string CorrectDescriptionString = "Fill-in documentation text within the <returns> tag.";

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Only the parent rule is needed, and it goes to the base constructor.
        /// </summary>
        public SA1616ElementReturnValueDocumentationMustHaveValue(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Public Properties

        public override string[] AutoCorrectionOptions
        {
            get
            {
                // The single option, reallocated per call; index 0 selects it.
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
            // Forwards the index unchanged; the returns tag is not touched in this class.
            return base.Correct(correctionOptionIndex);
        }

        #endregion
    }
}
