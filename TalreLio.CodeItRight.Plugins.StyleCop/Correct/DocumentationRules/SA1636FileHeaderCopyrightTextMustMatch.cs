namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
    using System;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;

    /// <summary>
    /// An auto correct class which provides a method for automatic correction of violations of the 
    /// SA1636FileHeaderCopyrightTextMustMatch rule
    /// </summary>
    [Serializable]
    public sealed class SA1636FileHeaderCopyrightTextMustMatch : DocumentationRulesCorrectBase
    {
        /// <summary>
        /// The base class does not read the index; this text only describes the fix.
        /// </summary>
        private const string OPTION1 = "Add your company’s standard copyright text to the file header copyright tag";
        private const string OPTIONDESC1 = "Add your company’s standard copyright text to the file header copyright tag.";

        /// <summary>
        /// Initializes a new instance of the <see cref="SA1636FileHeaderCopyrightTextMustMatch"/> class.
        /// </summary>
        /// <param name="parentRule">
        /// The rule this violation belongs to.
        /// </param>
        public SA1636FileHeaderCopyrightTextMustMatch(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        /// <summary>
        /// Gets the auto correction options.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                // One option only, so index 0 is the only valid choice.
                return new[] { OPTION1 };
            }
        }

        /// <summary>
        /// Gets the description of the correction performed on correct.
        /// </summary>
        public override string CorrectDescription
        {
            get
            {
                return OPTIONDESC1;
            }
        }

        /// <summary>
        /// Corrects the violation.
        /// </summary>
        /// <param name="correctionOptionIndex">
        /// The index to the auto correction option to apply.
        /// </param>
        /// <returns>
        /// True if the violation was corrected; otherwise false.
        /// </returns>
        public override bool Correct(int correctionOptionIndex)
        {
            return base.Correct(correctionOptionIndex);
        }
    }
}
