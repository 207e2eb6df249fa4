/*
 * Supplies the correction text for a param tag that lacks its name attribute: one option, a
 * matching description, and a Correct call handed unchanged to the base.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
    using System;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

    [Serializable]
    public sealed class SA1613ElementParameterDocumentationMustDeclareParameterName : DocumentationRulesCorrectBase
    {
        #region Constants 

        private const string ModifyParamTag = "Add or fill-in the name attribute for the <param> tag";

        private const string CorrectDescriptionString = "Add or fill-in the name attribute for the <param> tag.";

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Only forwards the parent rule; this class stores nothing itself.
        /// </summary>
        public SA1613ElementParameterDocumentationMustDeclareParameterName(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Public Properties

        public override string[] AutoCorrectionOptions
        {
            get
            {
                // Built anew each time, so callers may modify the returned array without affecting
                // later reads.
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
