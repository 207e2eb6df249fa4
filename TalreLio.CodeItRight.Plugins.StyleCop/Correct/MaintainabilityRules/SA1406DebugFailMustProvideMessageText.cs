/// <summary>
/// Declare the namespace.
/// </summary>
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.MaintainabilityRules
{
    using System;
    using System.Text.RegularExpressions;
    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
    using TalreLio.CodeItRight.Sdk.Core.Exceptions;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;

    /// <summary>
    /// Add a descriptive message to a Debug.Fail call.
    /// </summary>
    [Serializable]
    public sealed class SA1406DebugFailMustProvideMessageText : MaintainabilityRulesCorrectBase
    {
        #region Fields

        // Add a descriptive message to the Debug.Fail call
        private const string AUTO_CORRECTION_OPTION1 = "Add a descriptive message to the Debug.Fail call";

        // Add a descriptive message to the Debug.Fail call.
        private const string CORRECT_DESCRIPTION = "Add a descriptive message to the Debug.Fail call.";

        // <Add a descriptive message here>
        private const string DESCRIPTIVE_MESSAGE = "<Add a descriptive message here>";

        /// <summary>
        /// The dot is unescaped, so it matches any character, and whitespace is allowed before the
        /// opening parenthesis.
        /// </summary>
        private static readonly Regex DEBUG_FAIL_REGEX = new Regex("Debug.Fail\\s*\\(", RegexOptions.Compiled);

        /// <summary>
        /// Matches a closing quote followed by ")" and ";", so the call's argument must end in a
        /// string literal on the same line.
        /// </summary>
        private static readonly Regex DEBUG_FAIL_END_REGEX = new Regex("\"\\)\\s*;", RegexOptions.Compiled);

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="SA1406DebugFailMustProvideMessageText"/> class.
        /// </summary>
        /// <param name="parentRule">The parent rule.</param>
        public SA1406DebugFailMustProvideMessageText(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Properties and Indexers

        /// <summary>
        /// Gets the array that contains texts that represent the auto 
        /// correction options.
        /// </summary>
        /// <value>The auto correction options.</value>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                return new string[] { AUTO_CORRECTION_OPTION1 };
            }
        }

        /// <summary>
        /// Gets the value that describes the correction action.
        /// </summary>
        /// <value>The correct description.</value>
        public override string CorrectDescription
        {
            get
            {
                return CORRECT_DESCRIPTION;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Corrects the violation.
        /// </summary>
        /// <param name="correctionOptionIndex">
        /// The zero based index of selected auto correction option.
        /// </param>
        /// <returns>Returns true if the correction is successful.</returns>
        public override bool Correct(int correctionOptionIndex)
        {
            if (ParentRule != null)
            {
                // Check if the associated project file has been found
                IProjectFileInfo inspectedProjectFile;
                IRegionInfo elementRegion;
                MapperHelper.ExtractFileAndRegion(ParentRule, out inspectedProjectFile, out elementRegion);
                if (inspectedProjectFile != null)
                {
                    // Get the region
                    IRegionInfo region = (IRegionInfo)elementRegion.Clone();
                    // Get the line text
                    string lineText = inspectedProjectFile.GetLineText(region);
                    // Check if the line exist
                    if (lineText != null)
                    {
                        // Make sure that the line length is greater than 
                        // zero
                        if (lineText.Length > 0)
                        {
                            if (DEBUG_FAIL_REGEX.IsMatch(lineText))
                            {
                                Match match = DEBUG_FAIL_END_REGEX.Match(lineText);
                                if (match.Success)
                                {
                                    // Converts the 0-based match index to a 1-based column on the
                                    // closing quote. For `Debug.Fail("");` the match is at index
                                    // 12, so the column is 13 and the placeholder is inserted
                                    // between the two quotes.
                                    region.StartColumn = match.Index + 1;
                                    // A zero-width region on one line makes the replace act as an
                                    // insertion.
                                    region.EndColumn = region.StartColumn;
                                    region.EndLine = region.StartLine;
                                    inspectedProjectFile.ReplaceCodeBlock(region, DESCRIPTIVE_MESSAGE);
                                    return true;
                                }
                                throw new CirCorrectException("Internal error - The end of Debug.Fail invocation not found.");
                            }
                        }
                    }
                    // Reached when the line is empty or holds no Debug.Fail call.
                    throw new CirCorrectException("Internal error - The Debug.Fail attribute not found.");
                }
                throw new CirCorrectException("Internal error - The element location not found.");
            }
            return false;
        }

        #endregion
    }
}
