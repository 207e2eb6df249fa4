/*
 * Attaches one correction prompt, about param tags for each parameter, to its parent rule. This
 * class only supplies text, while DocumentationRulesCorrectBase receives the rule and carries out
 * Correct.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
    using System;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

    [Serializable]
    public sealed class SA1611ElementParametersMustBeDocumented : DocumentationRulesCorrectBase
    {
        #region Constants 

        private const string ModifyParamTag =
            "Add or fill-in documentation text within a <param> tag for each parameter within the element";

        /// <summary>
        /// Kept in step with ModifyParamTag by hand: the two differ only by the trailing period, so
        /// editing one without the other makes the option and the description disagree.
        /// </summary>
        private const string CorrectDescriptionString =
            "Add or fill-in documentation text within a <param> tag for each parameter within the element.";

        #endregion

        #region Constructors and Destructors

        public SA1611ElementParametersMustBeDocumented(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Public Properties

        public override string[] AutoCorrectionOptions
        {
            get
            {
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
            // A pure pass-through to the base.
            return base.Correct(correctionOptionIndex);
        }

        #endregion
    }
}
