/*
 * Gives one correction prompt for undocumented generic type parameters. The typeparam text is
 * returned both as the lone option and, with a period, as the description, while Correct defers to
 * the base.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
    using System;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

    [Serializable]
    public sealed class SA1618GenericTypeParametersMustBeDocumented : DocumentationRulesCorrectBase
    {
        #region Constants 

        private const string ModifyParamTag = "Add or fill-in documentation text within a <typeparam> tag";

        private const string CorrectDescriptionString = "Add or fill-in documentation text within a <typeparam> tag.";

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// The parent rule goes to the base constructor; no fields are set here.
        /// </summary>
        public SA1618GenericTypeParametersMustBeDocumented(ViolationRule parentRule)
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
            // Returns the base result for the given index with no extra steps.
            return base.Correct(correctionOptionIndex);
        }

        #endregion
    }
}
