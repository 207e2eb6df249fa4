/*
 * Gives the single fill-in prompt for a param tag that has no description text. The class holds no
 * state, and the base class performs whatever correction is requested.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
    using System;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

    [Serializable]
    public sealed class SA1614ElementParameterDocumentationMustHaveText : DocumentationRulesCorrectBase
    {
        #region Constants 

        private const string ModifyParamTag = "Fill-in a description of the parameter within the <param> tag";

        /// <summary>
        /// The same sentence as ModifyParamTag plus a closing period; CorrectDescription returns it
        /// as is.
        /// </summary>
        private const string CorrectDescriptionString = "Fill-in a description of the parameter within the <param> tag.";

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Takes a parent rule because the base constructor needs one; nothing else is done with it
        /// here.
        /// </summary>
        public SA1614ElementParameterDocumentationMustHaveText(ViolationRule parentRule)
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
            // Returns exactly what the base returns for the same index.
            return base.Correct(correctionOptionIndex);
        }

        #endregion
    }
}
