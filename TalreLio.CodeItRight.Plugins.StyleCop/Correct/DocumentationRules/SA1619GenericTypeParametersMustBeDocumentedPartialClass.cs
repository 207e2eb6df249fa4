/*
 * Handles the typeparam correction for partial classes, with option and description text identical
 * to SA1618GenericTypeParametersMustBeDocumented. Everything beyond the text is delegated to
 * DocumentationRulesCorrectBase.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
    using System;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

    [Serializable]
    public sealed class SA1619GenericTypeParametersMustBeDocumentedPartialClass : DocumentationRulesCorrectBase
    {
        #region Constants 

        private const string ModifyParamTag = "Add or fill-in documentation text within a <typeparam> tag";

        private const string CorrectDescriptionString = "Add or fill-in documentation text within a <typeparam> tag.";

        #endregion

        #region Constructors and Destructors

        public SA1619GenericTypeParametersMustBeDocumentedPartialClass(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Public Properties

        public override string[] AutoCorrectionOptions
        {
            get
            {
                // The sole entry, at index 0, in a new array on each read.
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
            // Adds nothing to the base call; the same index is forwarded.
            return base.Correct(correctionOptionIndex);
        }

        #endregion
    }
}
