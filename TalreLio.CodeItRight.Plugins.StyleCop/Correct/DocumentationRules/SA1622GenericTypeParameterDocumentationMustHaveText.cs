/*
 * Supplies one prompt for typeparam tags that lack text. The constants feed AutoCorrectionOptions
 * and CorrectDescription, while construction and correction are left to the base class.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
    using System;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

    [Serializable]
    public sealed class SA1622GenericTypeParameterDocumentationMustHaveText : DocumentationRulesCorrectBase
    {
        #region Constants 

        /// <summary>
        /// The sole correction option; CorrectDescriptionString repeats it with a final period.
        /// </summary>
        private const string ModifyParamTag = "Fill-in each <typeparam> tag within a description of the generic type parameter";

        private const string CorrectDescriptionString = "Fill-in each <typeparam> tag within a description of the generic type parameter.";

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Requires a parent rule only to pass it to the base constructor.
        /// </summary>
        public SA1622GenericTypeParameterDocumentationMustHaveText(ViolationRule parentRule)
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
            // The override only forwards the index, so the behavior is whatever the base provides.
            return base.Correct(correctionOptionIndex);
        }

        #endregion
    }
}
