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
    /// Add a descriptive message to a Debug.Assert call.
    /// </summary>
    [Serializable]
    public sealed class SA1405DebugAssertMustProvideMessageText : MaintainabilityRulesCorrectBase
    {
        #region Fields

        // Add a descriptive message to the assert
        private const string AUTO_CORRECTION_OPTION1 = "Add a descriptive message to the assert";

        // Add a descriptive message to the assert.
        private const string CORRECT_DESCRIPTION = "Add a descriptive message to the assert.";

        // , "<Add a descriptive message here>"
        private const string DESCRIPTIVE_TEXT = ", \"<Add a descriptive message here>\"";

        /// <summary>
        /// The dot is unescaped, so it matches any character.
        /// </summary>
        private static readonly Regex DEBUG_ASSERT_REGEX = new Regex("Debug.Assert\\s*\\(", RegexOptions.Compiled);

        /// <summary>
        /// Takes the first ")" followed by ";" on the line. The text is inserted just before that
        /// parenthesis, so the call must close on the same line.
        /// </summary>
        private static readonly Regex DEBUG_ASSERT_END_REGEX = new Regex("\\)\\s*;", RegexOptions.Compiled);

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="SA1405DebugAssertMustProvideMessageText"/> class.
        /// </summary>
        /// <param name="parentRule">The parent rule.</param>
        public SA1405DebugAssertMustProvideMessageText(ViolationRule parentRule)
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
                        // zero and there is a match for the Debug.Assert code 
                        // structure
                        if (lineText.Length > 0)
                        {
                            if (DEBUG_ASSERT_REGEX.IsMatch(lineText))
                            {
                                Match match = DEBUG_ASSERT_END_REGEX.Match(lineText);
                                if (match.Success)
                                {
                                    // Gives a 1-based column on the ")". For `Debug.Assert(x);`
                                    // the index is 14, so the column is 15 and ", "<...>"" lands
                                    // after x.
                                    region.StartColumn = match.Index + 1;
                                    region.EndColumn = region.StartColumn;
                                    region.EndLine = region.StartLine;
                                    inspectedProjectFile.ReplaceCodeBlock(region, DESCRIPTIVE_TEXT);
                                    return true;
                                }
                                throw new CirCorrectException("Internal error - The end of Debug.Assert invocation not found.");
                            }
                        }
                    }
                    // Reached when the line is empty or holds no Debug.Assert call.
                    throw new CirCorrectException("Internal error - The Debug.Assert attribute not found.");
                }
                throw new CirCorrectException("Internal error - The element location not found.");
            }
            return false;
        }
        #endregion
    }
}
