/*
 * Offers the single correction of adding a value tag to a property's documentation header. The
 * parent rule, the option list and each correction request are all routed to
 * DocumentationRulesCorrectBase.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
    using System;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

    [Serializable]
    public sealed class SA1609PropertyDocumentationMustHaveValue : DocumentationRulesCorrectBase
    {
        #region Constants 

        /// <summary>
        /// The sole entry that AutoCorrectionOptions returns, at index 0; CorrectDescription shows
        /// the same words ending in a period.
        /// </summary>
        private const string ModifyParamTag =
            "Add and fill-in a <value> tag within the documentation header for the property";

        private const string CorrectDescriptionString = 
            "Add and fill-in a <value> tag within the documentation header for the property.";

        #endregion

        #region Constructors and Destructors

        public SA1609PropertyDocumentationMustHaveValue(ViolationRule parentRule)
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
            // Passes the chosen index through unchanged; no value tag is added in this class, so
            // any edit happens in the base.
            return base.Correct(correctionOptionIndex);
        }

        #endregion
    }
}
