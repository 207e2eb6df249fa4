/*
 * Pairs its parent rule with a single brief prompt to correct parameter documentation.
 * Construction and correction both go to DocumentationRulesCorrectBase, and the two string
 * properties only return constants.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
    using System;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

    [Serializable]
    public sealed class SA1612ElementParameterDocumentationMustMatchElementParameters : DocumentationRulesCorrectBase
    {
        #region Constants 

        private const string ModifyParamTag = "Correct the parameter documentation";

        private const string CorrectDescriptionString = "Correct the parameter documentation.";

        #endregion

        #region Constructors and Destructors

        public SA1612ElementParameterDocumentationMustMatchElementParameters(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Public Properties

        public override string[] AutoCorrectionOptions
        {
            get
            {
                // A fresh single-element array per read; no alternative fixes are listed, so index
                // 0 is the only meaningful choice.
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
            // The override changes nothing about the call; the index goes straight to the base.
            return base.Correct(correctionOptionIndex);
        }

        #endregion
    }
}
