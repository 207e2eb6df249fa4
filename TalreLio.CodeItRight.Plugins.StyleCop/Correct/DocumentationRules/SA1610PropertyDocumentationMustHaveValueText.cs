/*
 * Covers a value tag that exists without text: the single offered correction asks for a
 * description of the property's value, and correcting is left entirely to the base class.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
    using System;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

    [Serializable]
    public sealed class SA1610PropertyDocumentationMustHaveValueText : DocumentationRulesCorrectBase
    {
        #region Constants 

        private const string ModifyParamTag =
            "Fill-in a description of the value held by the property within the <value> tag";

        private const string CorrectDescriptionString = 
            "Fill-in a description of the value held by the property within the <value> tag.";

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Holds no fields; the parent rule is passed to the base constructor and nothing else is
        /// set up.
        /// </summary>
        public SA1610PropertyDocumentationMustHaveValueText(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Public Properties

        public override string[] AutoCorrectionOptions
        {
            get
            {
                // There is only one option, so a caller choosing by index can use 0; the array is
                // new on every read.
                return new[] { ModifyParamTag };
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
