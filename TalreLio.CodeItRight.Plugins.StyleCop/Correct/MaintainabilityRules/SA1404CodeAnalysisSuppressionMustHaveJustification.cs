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
    /// Add a justification to a SuppressMessage attribute.
    /// </summary>
    [Serializable]
    public sealed class SA1404CodeAnalysisSuppressionMustHaveJustification : MaintainabilityRulesCorrectBase
    {
        #region Fields

        // Add a Justification tag and justification text to the SuppressMessage
        // attribute
        private const string AUTO_CORRECTION_OPTION1 = "Add a Justification tag and justification text to the SuppressMessage attribute";

        // Add a Justification tag and justification text to the 
        // SuppressMessage attribute.
        private const string CORRECT_DESCRIPTION = "Add a Justification tag and justification text to the SuppressMessage attribute.";

        // , Justification = "<Describe the reason for the suppression here>"
        private const string SUPPRESS_MESSAGE_TEXT = ", Justification = \"<Describe the reason for the suppression here>\"";

        private static readonly Regex SuppressMessageRegex = new Regex("SuppressMessage\\s*\\(", RegexOptions.Compiled);

        /// <summary>
        /// Any "Justification =" text already present blocks the edit instead of adding a second
        /// one.
        /// </summary>
        private static readonly Regex JustificationRegex = new Regex("Justification\\s*=", RegexOptions.Compiled);

        /// <summary>
        /// Matches ")" followed by "]": the attribute is the last one in its brackets.
        /// </summary>
        private static readonly Regex EndOfAttributeRegex = new Regex("\\)\\s*\\]", RegexOptions.Compiled);

        /// <summary>
        /// Matches ")" followed by ",": another attribute follows in the same brackets.
        /// </summary>
        private static readonly Regex NextAttributeRegex = new Regex("\\)\\s*\\,", RegexOptions.Compiled);

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="SA1404CodeAnalysisSuppressionMustHaveJustification"/> 
        /// class.
        /// </summary>
        /// <param name="parentRule">The parent rule.</param>
        public SA1404CodeAnalysisSuppressionMustHaveJustification(ViolationRule parentRule)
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
                        // zero and there is a match for the SuppressMessage 
                        // attribute
                        if (lineText.Length > 0)
                        {
                            if (SuppressMessageRegex.IsMatch(lineText) == true)
                            {
                                Match match = EndOfSuppressMessageAttribute(lineText);
                                // A Justification on a line with no attribute end is rejected at
                                // once.
                                if (match.Success == false && JustificationRegex.IsMatch(lineText) == true)
                                    throw new CirCorrectException("Internal error - A Justification tag found.");
                                // Iterate to the Next attribute
                                while (match.Success == false)
                                {
                                    // Each pass moves the region to the following line and reads
                                    // it. Running past the last line stops the correction.
                                    region.StartLine++;
                                    region.EndLine = region.StartLine;
                                    lineText = inspectedProjectFile.GetLineText(region);
                                    if (lineText == null)
                                        throw new CirCorrectException("Internal error - The SuppressMessage attribute not found.");
                                    match = EndOfSuppressMessageAttribute(lineText);
                                    if (match.Success == false)
                                    {
                                        if (JustificationRegex.IsMatch(lineText) == true)
                                            throw new CirCorrectException("Internal error - A Justification tag found.");
                                    }
                                }
                                // Check
                                if (match.Success == true)
                                {
                                    // The line is read again and cut off after the end match, so a
                                    // Justification belonging to a later attribute on the same
                                    // line is not counted against this one.
                                    lineText = inspectedProjectFile.GetLineText(region);
                                    if (lineText.Length > (match.Index + match.Length))
                                        lineText = lineText.Substring(0, match.Index + match.Length);
                                    // Make sure that there is no justification
                                    // tag
                                    if(lineText != null)
                                    {
                                        if (JustificationRegex.IsMatch(lineText) == true)
                                            throw new CirCorrectException("Internal error - A Justification tag found.");
                                    }
                                    // Set column
                                    region.StartColumn = match.Index + 1;
                                    region.EndColumn = region.StartColumn;
                                    region.EndLine = region.StartLine;
                                    inspectedProjectFile.ReplaceCodeBlock(region, SUPPRESS_MESSAGE_TEXT);
                                    return true;
                                }
                            }
                        }
                    }
                    throw new CirCorrectException("Internal error - The SuppressMessage attribute not found.");
                }
                else
                    throw new CirCorrectException("Internal error - The element location not found.");
            }
            return false;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Returns whichever of the two attribute-end patterns occurs first on the line. With
        /// neither found, it returns the failed end-of-attribute match.
        /// </summary>
        private Match EndOfSuppressMessageAttribute(string lineText)
        {
            Match endOfAttribute = EndOfAttributeRegex.Match(lineText);
            Match nextAttribute = NextAttributeRegex.Match(lineText);
            if (endOfAttribute.Success == true && nextAttribute.Success == false)
                return endOfAttribute;
            if (nextAttribute.Success == true && endOfAttribute.Success == false)
                return nextAttribute;
            if (endOfAttribute.Success == true && nextAttribute.Success == true)
            {
                if (endOfAttribute.Index < nextAttribute.Index)
                    return endOfAttribute;
                else
                    return nextAttribute;
            }
            return endOfAttribute;
        }
        #endregion
    }
}
