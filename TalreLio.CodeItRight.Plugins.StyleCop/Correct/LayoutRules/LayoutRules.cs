/*
 * Nine correctors for layout rules, each built from a ViolationRule and deriving from
 * LayoutRulesCorrectBase, that add or remove a single blank line around the line a violation
 * points at. Every Correct method follows the same path. It returns false when there is no parent
 * rule. It asks MapperHelper.ExtractFileAndRegion for the file and region and throws
 * CirCorrectException when no file comes back. It clones the region, widens its end by one column
 * and one offset, and reads that line with GetLineText. It then usually reads a neighbouring line
 * built from the same region. Depending on what it finds, it edits the file through
 * ElementDeclarationHelper.RemoveText, ElementDeclarationHelper.RightShiftNextText or
 * IProjectFileInfo.ReplaceCodeBlock and returns true, or it returns false or throws.
 */
using System;

using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

using App.Support;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.LayoutRules
{
    /// <summary>
    /// Violation Checker for the Rule SA1518CodeMustNotContainBlankLinesAtEndOfFile
    /// </summary>
    [Serializable]
    public sealed class SA1518CodeMustNotContainBlankLinesAtEndOfFile : LayoutRulesCorrectBase
    {
        #region Private Constants

        /// <summary>
        /// Text of the only entry that AutoCorrectionOptions offers for this rule.
        /// </summary>
        private const string DefaultCorrectionOption = "Remove the blank line from the end of the file";

        /// <summary>
        /// Returned unchanged by CorrectDescription.
        /// </summary>
        private const string DefaultCorrectDescription = "Remove the blank line from the end of the file.";

        # endregion

        #region Constructors

        /// <summary>
        /// Constructor for Violations Checker
        /// </summary>
        public SA1518CodeMustNotContainBlankLinesAtEndOfFile(ViolationRule parentRule) 
            : base(parentRule){}

        #endregion

        #region ICorrectViolations Members

        /// <summary>
        /// Builds a new one-element array on every read, so a caller that changes the returned
        /// array does not affect later reads.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get 
            { 
                return new string[] { DefaultCorrectionOption }; 
            }
        }

        /// <summary>
        /// Get description of what will correction do
        /// </summary>
        public override string CorrectDescription
        {
            get { return DefaultCorrectDescription; }
        }


        /// <summary>
        /// Reads the flagged line and deletes it through RemoveText only when it holds nothing but
        /// whitespace. It returns false when there is no parent rule and throws CirCorrectException
        /// when the file cannot be resolved or the line is not blank.
        /// </summary>
        public override bool Correct(int correctionOptionIndex)
        {
            //check if this has a parent
            if (this.ParentRule == null)
            {
                // Without a parent rule there is no location to resolve, so nothing is edited and
                // false reports that no correction took place.
                return false;
            }

            IProjectFileInfo file;
            IRegionInfo region;

            // file and region are out parameters, so both hold values set by this call whenever it
            // returns normally.
            MapperHelper.ExtractFileAndRegion(this.ParentRule, out file, out region);

            if (file == null)
            {
                // A missing file is reported by throwing rather than returning false, which lets
                // callers tell an unresolved location apart from a case that needs no change.
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            // Works on a clone so that widening the end below leaves the extracted region object
            // unchanged.
            IRegionInfo lastLine = (IRegionInfo)region.Clone();

            // since we're on the last line, move the end of this segment
            // to the last character of the line
            lastLine.EndColumn++;
            // Column and offset advance together so they keep describing the same end position;
            // for example, an end at column 1, offset 340 becomes column 2, offset 341.
            lastLine.EndOffset++;

            // get the last line text to see if it's blank
            string lastLineText = file.GetLineText(lastLine);

            // Trim strips spaces, tabs and line breaks, so text such as "  \r\n" counts as blank
            // while "}" does not; null also fails this test and leads to the throw below.
            if (lastLineText != null && lastLineText.Trim().Length == 0)
            {
                // Passes both the text just read and the widened region, so the removal covers the
                // same span that was checked.
                ElementDeclarationHelper.RemoveText(file, lastLineText, lastLine);
                return true;
            }

            // Reached when the line read was null or held visible characters.
            throw new CirCorrectException("Internal error - The blank line at the end of the file not found.");
        }
        #endregion
    }

    /// <summary>
    /// Violation Checker for the Rule SA1517CodeMustNotContainBlankLinesAtStartOfFile
    /// </summary>
    [Serializable]
    public sealed class SA1517CodeMustNotContainBlankLinesAtStartOfFile : LayoutRulesCorrectBase
    {
        #region Private Constants

        /// <summary>
        /// Text of the only entry that AutoCorrectionOptions offers for this rule.
        /// </summary>
        private const string DefaultCorrectionOption = "Remove the blank line from the start of the file";

        private const string DefaultCorrectDescription = "Remove the blank line from the start of the file.";

        # endregion

        #region Constructors

        /// <summary>
        /// Constructor for Violations Checker
        /// </summary>
        public SA1517CodeMustNotContainBlankLinesAtStartOfFile(ViolationRule parentRule) 
            : base(parentRule){}

        #endregion

        #region ICorrectViolations Members

        /// <summary>
        /// Builds a new one-element array on every read.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get 
            { 
                return new string[] { DefaultCorrectionOption }; 
            }
        }

        /// <summary>
        /// Get description of what will correction do
        /// </summary>
        public override string CorrectDescription
        {
            get { return DefaultCorrectDescription; }
        }


        /// <summary>
        /// Works like the end-of-file corrector, but on the flagged first line. It deletes the line
        /// with RemoveText only when the widened region reads back as whitespace, and throws
        /// otherwise.
        /// </summary>
        public override bool Correct(int correctionOptionIndex)
        {
            //check if this has a parent
            if (this.ParentRule == null)
            {
                // No parent rule means no location, so nothing is changed.
                return false;
            }

            IProjectFileInfo file;
            IRegionInfo region;

            // Supplies the file and the region of the flagged line.
            MapperHelper.ExtractFileAndRegion(this.ParentRule, out file, out region);

            if (file == null)
            {
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            // The clone keeps the extracted region unchanged while its end is widened by one
            // column and one offset.
            IRegionInfo firstLine = (IRegionInfo)region.Clone();

            // move the end of this segment
            // to the last character of the line
            firstLine.EndColumn++;
            firstLine.EndOffset++;

            // get the first line text to see if it's blank
            string firstLineText = file.GetLineText(firstLine);

            // A null line, or one with any non-whitespace character, skips the removal and reaches
            // the throw below.
            if (firstLineText != null && firstLineText.Trim().Length == 0)
            {
                // The widened region decides the span that RemoveText receives.
                ElementDeclarationHelper.RemoveText(file, firstLineText, firstLine);
                return true;
            }

            // Reached when the flagged line is null or not blank.
            throw new CirCorrectException("Internal error - The blank line at the start of the file not found.");
        }
        #endregion
    }

    /// <summary>
    /// Violation Checker for the Rule SA1516ElementsMustBeSeparatedByBlankLine
    /// </summary>
    [Serializable]
    public sealed class SA1516ElementsMustBeSeparatedByBlankLine : LayoutRulesCorrectBase
    {
        #region Private Constants

        private const string DefaultCorrectionOption = "Add the blank line between the adjacent elements";

        private const string DefaultCorrectDescription = "Add the blank line between the adjacent elements.";

        # endregion

        #region Constructors
        /// <summary>
        /// Constructor for Violations Checker
        /// </summary>
        public SA1516ElementsMustBeSeparatedByBlankLine(ViolationRule parentRule) 
            : base(parentRule){}

        #endregion

        #region ICorrectViolations Members

        /// <summary>
        /// Builds a new one-element array on every read.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get 
            { 
                return new string[] { DefaultCorrectionOption }; 
            }
        }

        /// <summary>
        /// Get description of what will correction do
        /// </summary>
        public override string CorrectDescription
        {
            get { return DefaultCorrectDescription; }
        }


        /// <summary>
        /// Checks that the line above the flagged line holds code and, if so, calls
        /// RightShiftNextText on the flagged line's widened region. Apart from the missing-file
        /// case it never throws: an unreadable or blank line above yields false.
        /// </summary>
        public override bool Correct(int correctionOptionIndex)
        {
            //check if this has a parent
            if (this.ParentRule == null)
            {
                return false;
            }

            IProjectFileInfo file;
            IRegionInfo region;

            MapperHelper.ExtractFileAndRegion(this.ParentRule, out file, out region);

            if (file == null)
            {
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            // go to the end of the line
            IRegionInfo lastLine = (IRegionInfo)region.Clone();
            // Widens the cloned end by one column and offset, in step, to take in the end of the
            // line.
            lastLine.EndColumn += 1;
            lastLine.EndOffset += 1;

            // Only used below as a null check; its content is not inspected.
            string lastLineText = file.GetLineText(lastLine);

            // A null read for the flagged line skips straight to the final return false.
            if (lastLineText != null)
            {
                // get the line before it to see that it has code
                string previousLineText = String.Empty;
                // previousLineText starts as String.Empty, so if building the region or reading
                // the line throws, the swallowed exception leaves empty text and the method
                // returns false.
                try
                {
                    IRegionInfo previousLine = (IRegionInfo)lastLine.Clone();
                    previousLine.StartColumn = 1;
                    previousLine.StartLine -= 1;
                    previousLine.EndLine = previousLine.StartLine + 1;
                    previousLine.EndColumn = 1;
                    previousLineText = file.GetLineText(previousLine);
                }
                catch(Exception)
                {
                }

                // Only visible characters above count as code; a whitespace-only or null line
                // above means there is nothing to separate, so false is returned.
                if (previousLineText != null && previousLineText.Trim().Length > 0)
                {
                    // Hands the widened region of the flagged line, not of the line above, to
                    // RightShiftNextText together with an empty string; this is the only edit the
                    // method makes.
                    ElementDeclarationHelper.RightShiftNextText(file, lastLine, String.Empty);
                    return true;
                }
            }

            // Reached when either line read as null or the line above had no code.
            return false;
        }
        #endregion
    }

    /// <summary>
    /// Violation Checker for the Rule SA1515SingleLineCommentMustBePrecededByBlankLine
    /// </summary>
    [Serializable]
    public sealed class SA1515SingleLineCommentMustBePrecededByBlankLine : LayoutRulesCorrectBase
    {
        #region Private Constants

        /// <summary>
        /// Text of the only entry that AutoCorrectionOptions offers for this rule.
        /// </summary>
        private const string DefaultCorrectionOption = "Add the blank line above the comment";

        private const string DefaultCorrectDescription = "Add the blank line above the comment.";

        # endregion

        #region Constructors
        /// <summary>
        /// Constructor for Violations Checker
        /// </summary>
        public SA1515SingleLineCommentMustBePrecededByBlankLine(ViolationRule parentRule) 
            : base(parentRule){}

        #endregion

        #region ICorrectViolations Members

        /// <summary>
        /// Builds a new one-element array on every read.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get 
            { 
                return new string[] { DefaultCorrectionOption }; 
            }
        }

        /// <summary>
        /// Get description of what will correction do
        /// </summary>
        public override string CorrectDescription
        {
            get { return DefaultCorrectDescription; }
        }


        /// <summary>
        /// Confirms that the flagged line is a single-line comment, reads the line above it, and
        /// calls RightShiftNextText on the comment's region when that line holds code. A null or
        /// empty flagged line, a non-comment line, or a blank line above all end in a
        /// CirCorrectException.
        /// </summary>
        public override bool Correct(int correctionOptionIndex)
        {
            //check if this has a parent
            if (this.ParentRule == null)
            {
                return false;
            }

            IProjectFileInfo file;
            IRegionInfo region;

            MapperHelper.ExtractFileAndRegion(this.ParentRule, out file, out region);

            if (file == null)
            {
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            // go to the end of the line
            IRegionInfo lastLine = (IRegionInfo)region.Clone();
            // Widens the cloned end by one column and offset, in step.
            lastLine.EndColumn += 1;
            lastLine.EndOffset += 1;

            string lastLineText = file.GetLineText(lastLine);

            // Null or zero-length text goes straight to the throw at the end of the method.
            if (lastLineText != null && lastLineText.Length > 0)
            {
                // Leading whitespace is trimmed, so indented comments match; lines starting with
                // "///" also pass this test.
                if (lastLineText.Trim().StartsWith("//"))
                {
                    // we must check just for beginning because violation is applied to single line comment
                    // only
                    try
                    {
                        // Repeats the outer test before lastLineText is overwritten; from here on
                        // lastLineText holds the line above, not the comment.
                        if (lastLineText != null && lastLineText.Length > 0 && lastLineText.Trim().StartsWith("//"))
                        {
                            IRegionInfo previousLine = (IRegionInfo)lastLine.Clone();
                            previousLine.StartColumn = 1;
                            previousLine.StartLine -= 1;
                            previousLine.EndLine = previousLine.StartLine + 1;
                            previousLine.EndColumn = 1;

                            lastLineText = file.GetLineText(previousLine);
                        }
                    }
                    catch(Exception)
                    {
                    }

                    // If reading the line above threw, lastLineText still holds the comment line,
                    // which is not blank, so this branch is taken in that case too.
                    if (lastLineText != null && lastLineText.Trim().Length > 0)
                    {
                        // The region passed is the comment's own widened region, with an empty
                        // string.
                        ElementDeclarationHelper.RightShiftNextText(file, lastLine, String.Empty);
                        return true;
                    }

                    // Reached when the line above is null or only whitespace.
                    throw new CirCorrectException("Internal error - The blank line above the single-line comment not found.");
                }
            }

            // Reached when the flagged line is null, empty or does not start with "//" after
            // trimming.
            throw new CirCorrectException("Internal error - The single-line comment not found.");
        }
        #endregion
    }

    /// <summary>
    /// Violation Checker for the Rule SA1514ElementDocumentationHeaderMustBePrecededByBlankLine
    /// </summary>
    [Serializable]
    public sealed class SA1514ElementDocumentationHeaderMustBePrecededByBlankLine : LayoutRulesCorrectBase
    {
        #region Private Constants

        /// <summary>
        /// Text of the only entry that AutoCorrectionOptions offers for this rule.
        /// </summary>
        private const string DefaultCorrectionOption = "Add the blank line above the documentation header";

        private const string DefaultCorrectDescription = "Add the blank line above the documentation header.";

        # endregion

        #region Constructors
        /// <summary>
        /// Constructor for Violations Checker
        /// </summary>
        public SA1514ElementDocumentationHeaderMustBePrecededByBlankLine(ViolationRule parentRule) 
            : base(parentRule){}

        #endregion

        #region ICorrectViolations Members

        /// <summary>
        /// Builds a new one-element array on every read.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get 
            { 
                return new string[] { DefaultCorrectionOption }; 
            }
        }

        /// <summary>
        /// Get description of what will correction do
        /// </summary>
        public override string CorrectDescription
        {
            get { return DefaultCorrectDescription; }
        }


        /// <summary>
        /// Reads the flagged line and, when it starts with "///", replaces the text under test with
        /// the line above. When that text has visible characters it calls RightShiftNextText on the
        /// flagged line's region, otherwise it throws.
        /// </summary>
        public override bool Correct(int correctionOptionIndex)
        {
            //check if this has a parent
            if (this.ParentRule == null)
            {
                return false;
            }

            IProjectFileInfo file;
            IRegionInfo region;

            MapperHelper.ExtractFileAndRegion(this.ParentRule, out file, out region);

            if (file == null)
            {
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            // go to the end of the line
            IRegionInfo lastLine = (IRegionInfo)region.Clone();
            lastLine.EndColumn += 1;
            // Widens the cloned end by one column and offset, in step.
            lastLine.EndOffset += 1;

            string lastLineText = file.GetLineText(lastLine);

            // The try covers both the header check and the read of the line above; any exception
            // leaves lastLineText as it was before the failing step.
            try
            {
                // A null or empty flagged line skips the lookup, and the null or empty text then
                // fails the test below, which leads to the throw.
                if (lastLineText != null && lastLineText.Length > 0)
                {
                    // get the line before it to see that it has code
                    if (lastLineText.Trim().StartsWith("///"))
			        {
			            IRegionInfo previousLine = (IRegionInfo)lastLine.Clone();
				        previousLine.StartColumn = 1;
				        previousLine.StartLine -= 1;
				        previousLine.EndLine = previousLine.StartLine + 1;
				        previousLine.EndColumn = 1;
				        lastLineText = file.GetLineText(previousLine);
			        }
		        }
            }
            catch(Exception)
            {
            }
            
            // Visible characters above the header lead to the edit; a whitespace-only line above
            // leads to the throw below.
            if (lastLineText != null && lastLineText.Trim().Length > 0)
            {
                // Passes the header line's widened region, not the line above, with an empty
                // string.
                ElementDeclarationHelper.RightShiftNextText(file, lastLine, String.Empty);
                return true;
            }

            throw new CirCorrectException("Internal error - The blank line above the documentation header not found.");
        }
        #endregion
    }

    /// <summary>
    /// Violation Checker for the Rule SA1513ClosingCurlyBracketMustBeFollowedByBlankLine
    /// </summary>
    [Serializable]
    public sealed class SA1513ClosingCurlyBracketMustBeFollowedByBlankLine : LayoutRulesCorrectBase
    {
        #region Private Constants

        /// <summary>
        /// Text of the only entry that AutoCorrectionOptions offers for this rule.
        /// </summary>
        private const string DefaultCorrectionOption = "Add the blank line after closing curly bracket";

        private const string DefaultCorrectDescription = "Add the blank line after closing curly bracket.";

        # endregion

        #region Constructors
        /// <summary>
        /// Constructor for Violations Checker
        /// </summary>
        public SA1513ClosingCurlyBracketMustBeFollowedByBlankLine(ViolationRule parentRule) 
            : base(parentRule){}

        #endregion

        #region ICorrectViolations Members

        /// <summary>
        /// Builds a new one-element array on every read.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get 
            { 
                return new string[] { DefaultCorrectionOption }; 
            }
        }

        /// <summary>
        /// Get description of what will correction do
        /// </summary>
        public override string CorrectDescription
        {
            get { return DefaultCorrectDescription; }
        }


        /// <summary>
        /// Finds a closing curly bracket on the flagged line, reads the next line, and when that
        /// line holds code calls RightShiftNextText with the bracket line's region trimmed to the
        /// text length. A line with no bracket returns false; a null or empty line, or a blank or
        /// unreadable following line, throws.
        /// </summary>
        public override bool Correct(int correctionOptionIndex)
        {
            //check if this has a parent
            if (this.ParentRule == null)
            {
                return false;
            }

            IProjectFileInfo file;
            IRegionInfo region;

            MapperHelper.ExtractFileAndRegion(this.ParentRule, out file, out region);

            if (file == null)
            {
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            // go to the end of the line
            IRegionInfo lastLine = (IRegionInfo)region.Clone();
            lastLine.EndColumn += 1;
            // Widens the cloned end by one column and offset, in step.
            lastLine.EndOffset += 1;

            string lastLineText = file.GetLineText(lastLine);

            if (lastLineText != null && lastLineText.Length > 0)
            {
                // find the closing bracket on the line
                int bracketIndex = lastLineText.IndexOf('}');

                // ignore the line if it has no closing bracket
                if (bracketIndex < 0)
                {
                    // A line without a bracket is left alone and reported as not corrected instead
                    // of raising an error.
                    return false;
                }

                // get the text of the line after the bracket
                string emptylineText = String.Empty;

                // emptylineText starts as String.Empty, so a failure while reading the next line
                // leaves it empty and leads to the throw below.
                try
                {
                    IRegionInfo emptyLine = (IRegionInfo)lastLine.Clone();
                    emptyLine.StartColumn = 1;
                    // make the line segment one line from the bracket
                    emptyLine.StartLine = lastLine.StartLine + 1;
                    emptyLine.EndLine = emptyLine.StartLine + 1;
                    emptyLine.EndColumn = 1;

                    emptylineText = file.GetLineText(emptyLine);
                }
                catch(Exception)
                {
                }

                // Only a following line with visible characters needs a separating blank line; a
                // blank following line ends in the throw below.
                if (emptylineText != null && emptylineText.Trim().Length > 0)
                {
                    // remove the end of line identifiers by adjusting the end
                    lastLine.EndColumn = lastLineText.Length - 1;
                    // EndColumn has just been set to the text length minus one. For example, text
                    // "    }\r\n" has 7 characters, so EndColumn becomes 6, while EndOffset keeps
                    // the earlier +1 value.
                    ElementDeclarationHelper.RightShiftNextText(file, lastLine, String.Empty);
                    return true;
                }

                // Reached when the line after the bracket is null, whitespace-only or could not be
                // read.
                throw new CirCorrectException("Internal error - The blank line not found.");
            }

            // Reached when the flagged line itself is null or empty.
            throw new CirCorrectException("Internal error - The closing curly bracket not found.");
        }
        #endregion
    }
        
    /// <summary>
    /// Violation Checker for the Rule SA1512SingleLineCommentsMustNotBeFollowedByBlankLine
    /// </summary>
    [Serializable]
    public sealed class SA1512SingleLineCommentsMustNotBeFollowedByBlankLine : LayoutRulesCorrectBase
    {
        #region Private Constants

        /// <summary>
        /// Text of the only entry that AutoCorrectionOptions offers for this rule.
        /// </summary>
        private const string DefaultCorrectionOption = "Remove the blank line following the single-line comment";

        private const string DefaultCorrectDescription = "Remove the blank line following the single-line comment.";

        # endregion

        #region Constructors
        /// <summary>
        /// Constructor for Violations Checker
        /// </summary>
        public SA1512SingleLineCommentsMustNotBeFollowedByBlankLine(ViolationRule parentRule) 
            : base(parentRule){}

        #endregion

        #region ICorrectViolations Members

        /// <summary>
        /// Builds a new one-element array on every read.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get 
            { 
                return new string[] { DefaultCorrectionOption }; 
            }
        }

        /// <summary>
        /// Get description of what will correction do
        /// </summary>
        public override string CorrectDescription
        {
            get { return DefaultCorrectDescription; }
        }


        /// <summary>
        /// Starting at a single-line comment, walks down past consecutive "//" lines to the first
        /// line that is not a comment. When that line is whitespace containing a line break, it
        /// replaces the line with an empty string through ReplaceCodeBlock. Every other outcome
        /// after the parent check throws.
        /// </summary>
        public override bool Correct(int correctionOptionIndex)
        {
            //check if this has a parent
            if (this.ParentRule == null)
            {
                return false;
            }

            IProjectFileInfo file;
            IRegionInfo region;
            
            MapperHelper.ExtractFileAndRegion(ParentRule, out file, out region);
            
            if (file == null)
            {
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            // go to the end of the line
            IRegionInfo lastLine = (IRegionInfo)region.Clone();
            // Widens the cloned end by one column and offset, in step; later steps overwrite the
            // columns and lines but not the offset.
            lastLine.EndColumn += 1;
            lastLine.EndOffset += 1;

            string lastLineText = file.GetLineText(lastLine);

            if (lastLineText != null && lastLineText.Length > 0)
            {
                // Entry requires the flagged line to be a comment after trimming, otherwise the
                // method throws at its end.
                if (lastLineText.Trim().StartsWith("//"))
                {
                    try
                    {
                        while (lastLineText != null && lastLineText.Length > 0 && lastLineText.Trim().StartsWith("//"))
                        {
                            lastLine.StartColumn = 1;
                            lastLine.StartLine += 1;
                            lastLine.EndLine = lastLine.StartLine + 1;
                            lastLine.EndColumn = 1;

                            // if we do not place this here, then the lastLineText will not update
                            // and an infinite loop will occur
                            lastLineText = file.GetLineText(lastLine);
                        }
                    }
                    catch(Exception)
                    {
                    }

                    // lastLineText now holds the first non-comment line, or the last text read
                    // before an exception ended the loop.
                    if (lastLineText != null && lastLineText.Length > 0)
                    {
                        if (String.IsNullOrEmpty(lastLineText.Trim()))
                        {
                            // Whitespace alone is not enough: a final run of spaces with no line
                            // break is not removed and leads to the throw below.
                            if (lastLineText.IndexOf('\n') >= 0 || lastLineText.IndexOf('\r') >= 0)
                            {
                                // lastLine now spans from column 1 of the blank line to column 1
                                // of the next line, so the whole blank line, including its break,
                                // is replaced by an empty string.
                                file.ReplaceCodeBlock(lastLine, String.Empty);
                                return true;
                            }
                        }
                    }

                    // Reached when the line after the comments is null, empty, has code or lacks a
                    // line break.
                    throw new CirCorrectException("Internal error - The blank line following the single-line comment not found.");
                }
            }

            throw new CirCorrectException("Internal error - The single-line comment not found.");
        }
        #endregion
    }

    /// <summary>
    /// Violation Checker for the Rule SA1511WhileDoFooterMustNotBePrecededByBlankLine
    /// </summary>
    [Serializable]
    public sealed class SA1511WhileDoFooterMustNotBePrecededByBlankLine : LayoutRulesCorrectBase
    {
        #region Private Constants

        /// <summary>
        /// Text of the only entry that AutoCorrectionOptions offers for this rule.
        /// </summary>
        private const string DefaultCorrectionOption = "Remove the blank line before the while keyword";

        private const string DefaultCorrectDescription = "Remove the blank line before the while keyword.";

        # endregion

        #region Constructors
        /// <summary>
        /// Constructor for Violations Checker
        /// </summary>
        public SA1511WhileDoFooterMustNotBePrecededByBlankLine(ViolationRule parentRule) 
            : base(parentRule){}

        #endregion

        #region ICorrectViolations Members

        /// <summary>
        /// Builds a new one-element array on every read.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get 
            { 
                return new string[] { DefaultCorrectionOption }; 
            }
        }

        /// <summary>
        /// Get description of what will correction do
        /// </summary>
        public override string CorrectDescription
        {
            get { return DefaultCorrectDescription; }
        }

        public override bool Correct(int correctionOptionIndex)
        {
            //check if this has a parent
            if (this.ParentRule == null)
            {
                return false;
            }

            IProjectFileInfo file;
            IRegionInfo region;
            
            MapperHelper.ExtractFileAndRegion(this.ParentRule, out file, out region);
            
            if (file == null)
            {
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            // go to the end of the line
            IRegionInfo lastLine = (IRegionInfo)region.Clone();
            lastLine.EndColumn += 1;
            // Widens the cloned end by one column and offset, in step.
            lastLine.EndOffset += 1;

            string lastLineText = file.GetLineText(lastLine);

            if (lastLineText != null && lastLineText.Length > 0)
            {
                // only correct if the line starts with the while keyword
                if (lastLineText.Trim().StartsWith("while"))
                {
                    // A StartLine of 0 or less has no line above, so the method skips the lookup
                    // and throws the 'while' error below.
                    if (lastLine.StartLine > 0)
                    {
                        // move to the line above
                        try
                        {
                            lastLine.StartColumn = 1;
                            lastLine.StartLine -= 1;
                            // Reads from column 1 of the line above to column 1 of that same line;
                            // the text is then required to be whitespace containing a line break.
                            lastLine.EndLine = lastLine.StartLine;
                            lastLine.EndColumn = 1;

                            lastLineText = file.GetLineText(lastLine);
                        }
                        catch(Exception)
                        {
                        }

                        // If the read threw, lastLineText still holds the "while" line, which
                        // fails the blank test and leads to the "blank line not found" throw.
                        if (lastLineText != null && lastLineText.Length > 0)
                        {
                            if (String.IsNullOrEmpty(lastLineText.Trim()))
                            {
                                if (lastLineText.IndexOf('\n') >= 0 || lastLineText.IndexOf('\r') >= 0)
                                {
                                    // remove the whole blank line
                                    lastLine.StartColumn = 1;
                                    lastLine.EndLine = lastLine.StartLine + 1;
                                    lastLine.EndColumn = 1;

                                    file.ReplaceCodeBlock(lastLine, String.Empty);
                                    return true;
                                }
                            }
                        }
                        // Reached when the line above is null, empty, holds code or has no line
                        // break.
                        throw new CirCorrectException("Internal error - The blank line not found.");
                    }
                }
            }

            // Also reached for a null, empty or non-"while" flagged line, and for a flagged line
            // at 0 or below.
            throw new CirCorrectException("Internal error - The 'while' keyword not found.");
        }
        #endregion
    }

    /// <summary>
    /// Violation Checker for the Rule SA1510ChainedStatementBlocksMustNotBePrecededByBlankLine
    /// </summary>
    [Serializable]
    public sealed class SA1510ChainedStatementBlocksMustNotBePrecededByBlankLine : LayoutRulesCorrectBase
    {
        #region Private Constants

        /// <summary>
        /// Text of the only entry that AutoCorrectionOptions offers for this rule.
        /// </summary>
        private const string DefaultCorrectionOption = "Remove the blank line between the chained statements";

        private const string DefaultCorrectDescription = "Remove the blank line between the chained statements.";

        # endregion

        #region Constructors
        /// <summary>
        /// Constructor for Violations Checker
        /// </summary>
        public SA1510ChainedStatementBlocksMustNotBePrecededByBlankLine(ViolationRule parentRule) 
            : base(parentRule){}

        #endregion

        #region ICorrectViolations Members

        /// <summary>
        /// Builds a new one-element array on every read.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get 
            { 
                return new string[] { DefaultCorrectionOption }; 
            }
        }

        /// <summary>
        /// Get description of what will correction do
        /// </summary>
        public override string CorrectDescription
        {
            get { return DefaultCorrectDescription; }
        }

        public override bool Correct(int correctionOptionIndex)
        {
            //check if this has a parent
            if (this.ParentRule == null)
            {
                return false;
            }

            IProjectFileInfo file;
            IRegionInfo region;
            
            MapperHelper.ExtractFileAndRegion(this.ParentRule, out file, out region);
            
            if (file == null)
            {
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            IRegionInfo lastLine = (IRegionInfo)region.Clone();

            // go to the end of the line
            lastLine.EndColumn += 1;
            // Widens the cloned end by one column and offset, in step.
            lastLine.EndOffset += 1;

            string lastLineText = file.GetLineText(lastLine);

            if (lastLineText != null && lastLineText.Length > 0)
            {
                // A whitespace-only flagged line returns false at the else branch below.
                if (lastLineText.Trim().Length > 0)
                {
                    // A StartLine of 0 or less has no line above and falls through to the final
                    // return false, unlike the while-footer corrector, which throws there.
                    if (lastLine.StartLine > 0)
                    {
                        // move to the line above
                        try
                        {
                            lastLine.StartColumn = 1;
                            lastLine.StartLine -= 1;
                            // Reads from column 1 of the line above to column 1 of that same line;
                            // if the read throws, lastLineText keeps the non-blank flagged line
                            // and the method throws below.
                            lastLine.EndLine = lastLine.StartLine;
                            lastLine.EndColumn = 1;

                            lastLineText = file.GetLineText(lastLine);
                        } 
                        catch(Exception)
                        {
                        }

                        if (lastLineText != null && lastLineText.Length > 0)
                        {
                            if (String.IsNullOrEmpty(lastLineText.Trim()))
                            {
                                // Only whitespace that contains a line break is treated as a
                                // removable blank line.
                                if (lastLineText.IndexOf('\n') >= 0 || lastLineText.IndexOf('\r') >= 0)
                                {
                                    lastLine.StartColumn = 1;
                                    // Widens the span to the start of the next line so the whole
                                    // blank line, including its break, is replaced by an empty
                                    // string.
                                    lastLine.EndLine = lastLine.StartLine + 1;
                                    lastLine.EndColumn = 1;

                                    file.ReplaceCodeBlock(lastLine, String.Empty);
                                    return true;
                                }
                            }
                        }
                        // Reached when the line above is null, empty, holds code or has no line
                        // break.
                        throw new CirCorrectException("Internal error - The blank line not found.");
                    }

                }
                else
                {
                    return false;
                }
            }

            return false;
        }
        #endregion
    }
}
