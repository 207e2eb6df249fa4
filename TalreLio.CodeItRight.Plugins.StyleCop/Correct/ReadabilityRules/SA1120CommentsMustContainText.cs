using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.ReadabilityRules
{
    /// <summary>
    /// Correct violation SA1120.
    /// </summary>
    [System.Serializable]
    public sealed class SA1120CommentsMustContainText : ReadabilityRulesCorrectBase
    {
        #region Private Constants
        /// <summary>
        /// The correction option list always holds this single entry, so the only valid option
        /// index is 0.
        /// </summary>
        private const string CorrectionOption = "Remove the comment";
        private const string CorrectionDescription = "Remove the comment.";
        #endregion

        #region Constructors

        /// <summary>Initialize an instance of the <see cref="SA1120CommentsMustContainText"/> class.</summary>
        /// <param name="parentRule">Specifies the rule that has been violated.</param>
        public SA1120CommentsMustContainText(ViolationRule parentRule) : base(parentRule) { }

        #endregion

        #region Public Properties

        /// <summary>Gets an array containing the options of auto-correct for the specified rule violation.</summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                return new[] { CorrectionOption };
            }
        }

        /// <summary>
        /// Gets the description of the correction how it will solve the violated rule.
        /// </summary>
        /// <value>The description of the correction.</value>
        public override string CorrectDescription
        {
            get
            {
                return CorrectionDescription;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Applies the correction to the location of the violated rule.
        /// </summary>
        public override bool Correct(int correctionOptionIndex)
        {
            // A null parent rule means there is no violation to locate, so the method returns
            // false instead of throwing.
            if (ParentRule != null)
            {
                //read location details
                IProjectFileInfo fileInfo;
                IRegionInfo region;

                ParentRule.ResolveElementLocation(out fileInfo, out region);

                // A missing file aborts the correction with an exception, while a missing rule
                // only returns false.
                if (fileInfo == null)
                    throw new CirCorrectException("Internal error - The element location not found.");
                
                //location details
                IRegionInfo loc = (IRegionInfo)region.Clone();

                // Widening the cloned region by one column and one offset lets the line read
                // include the character at the reported end; the original region is left
                // unchanged.
                loc.EndColumn = loc.EndColumn + 1;
                loc.EndOffset = loc.EndOffset + 1;

                string lineText = fileInfo.GetLineText(loc);

                if (lineText != null)
                {
                    if (lineText.Length > 0)
                    {
                        // A line of only whitespace falls through to the comment-symbols exception
                        // below.
                        if (lineText.Trim().Length > 0)
                        {
                            //remove comment
                            if (lineText.Trim().StartsWith("//"))
                            {
                                // IndexOf is zero-based and columns are one-based, so adding one
                                // converts it. For "    // x", IndexOf gives 4 and the column is
                                // 5.
                                loc.StartColumn = lineText.IndexOf("//") + 1;
                                // The replaced range covers the two slash characters only, so any
                                // text after them on the line stays in place.
                                loc.EndColumn = loc.StartColumn + 2;

                                fileInfo.ReplaceCodeBlock(loc, string.Empty);

                                return true;
                            }
                        }

                        //replacement not found
                        throw new CirCorrectException("Internal error - The comment symbols not found.");
                    }
                }

                // Reached when the line text is null or empty; an empty line never reaches the
                // comment-symbols exception.
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            return false;
        }
        #endregion
    }
}
