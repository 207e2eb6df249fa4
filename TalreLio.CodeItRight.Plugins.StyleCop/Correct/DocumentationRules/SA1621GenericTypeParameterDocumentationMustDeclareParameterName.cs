/*
 * Offers a single correction, adding or filling in the name attribute of a typeparam tag. It hands
 * the parent rule and each correction request to DocumentationRulesCorrectBase without changes.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
    using System;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

    [Serializable]
    public sealed class SA1621GenericTypeParameterDocumentationMustDeclareParameterName : DocumentationRulesCorrectBase
    {
        #region Constants 

        private const string ModifyParamTag = "Add or fill-in the name attribute for <typeparam> tag";

        /// <summary>
        /// Must stay equal to ModifyParamTag plus a period so that the option and the description
        /// read alike.
        /// </summary>
        private const string CorrectDescriptionString = "Add or fill-in the name attribute for <typeparam> tag.";

        #endregion

        #region Constructors and Destructors

        public SA1621GenericTypeParameterDocumentationMustDeclareParameterName(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Public Properties

        public override string[] AutoCorrectionOptions
        {
            get
            {
                // Allocated per read and holding one item, so index 0 is the only option.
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
