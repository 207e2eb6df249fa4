/*
 * Links its parent rule to one prompt for adding a typeparam tag when the documentation does not
 * match the type parameters. The class supplies text only, and the base performs Correct.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
    using System;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

    [Serializable]
    public sealed class SA1620GenericTypeParameterDocumentationMustMatchTypeParameters : DocumentationRulesCorrectBase
    {
        #region Constants 

        /// <summary>
        /// Returned as the only option and, with a period added, as CorrectDescription.
        /// </summary>
        private const string ModifyParamTag = "Add and fill-in <typeparam> tag";

        private const string CorrectDescriptionString = "Add and fill-in <typeparam> tag.";

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Does nothing beyond passing the rule to the base constructor.
        /// </summary>
        public SA1620GenericTypeParameterDocumentationMustMatchTypeParameters(ViolationRule parentRule)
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
            // Straight delegation with the index unchanged.
            return base.Correct(correctionOptionIndex);
        }

        #endregion
    }
}
