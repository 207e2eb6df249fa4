/*
 * Replaces the first literal "" on a flagged line with string.Empty. Correct finds the line
 * through the parent rule and scans it for a pair of double quotes that does not follow a
 * backslash. It then replaces those two characters in place. A blank line, or a line with no such
 * pair, is reported as an exception.
 */
using System;
using TalreLio.CodeItRight.Plugins.StyleCop.Correct;
using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.ReadabilityRules
{
    [Serializable]
    public sealed class SA1122UseStringEmptyForEmptyStrings : ReadabilityRulesCorrectBase
    {
	    #region Constructors

        /// <summary>
        /// Initializes a new instance of the SA1122UseStringEmptyForEmptyStrings class.
        /// </summary>
        public SA1122UseStringEmptyForEmptyStrings(ViolationRule parentRule) : base(parentRule)
        { }

	    #endregion

        #region Properties

        /// <summary>
        /// Gets the text short descriptions of the auto corrections options.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get { return new string[] { "Replace the hard-coded empty string with string.Empty" }; }
        }

        /// <summary>
        /// Gets the description of the code correction.
        /// </summary>
        public override string CorrectDescription
        {
            get { return "Replace the hard-coded empty string with string.Empty."; }
        }

        #endregion

	    #region Methods

        /// <summary>
        /// Corrects the code.
        /// </summary>
        /// <param name="correctionOptionIndex">The selected correction option index. Use this param to change the behavior of the code fixing.</param>
        /// <returns><value>True</value> if the code was modified.</returns>
        public override bool Correct(int correctionOptionIndex)
        {
            if (ParentRule != null)
            {
                IProjectFileInfo projectFile;
                IRegionInfo region;
                ParentRule.ResolveElementLocation(out projectFile, out region);
                if (projectFile != null)
                {
                    // The clone keeps the resolved region unchanged. Its columns are overwritten
                    // once the literal is located.
                    IRegionInfo reg = (IRegionInfo)region.Clone();
                    reg.EndColumn++;
                    reg.EndOffset++;

                    string line = projectFile.GetLineText(reg);
                    if (line != null)
                    {
                        if (line.Length > 0)
                        {
                            // A line of only whitespace cannot hold the literal, so it is rejected
                            // right away.
                            if (line.Trim().Length > 0)
                            {
                                int index = line.IndexOf("\"\"");
                                while (index >= 0)
                                {
                                    // A pair that follows a backslash is the end of an escaped
                                    // quote, not an empty string. In "\"" + "" the first ""
                                    // follows '\' and is skipped, so the search moves on to the
                                    // later pair.
                                    if (index > 0)
                                    {
                                        if (line[index - 1] == '\\')
                                        {
                                            index = line.IndexOf("\"\"", index + 1);
                                            continue;
                                        }
                                    }
                                    break;
                                }
                                if (index >= 0)
                                {
                                    // Columns are 1-based and the end is exclusive, so exactly the
                                    // two quote characters are covered. For `s = "";` the index 4
                                    // gives columns 5 to 7.
                                    reg.StartColumn = index + 1;
                                    reg.EndColumn = reg.StartColumn + 2;

                                    projectFile.ReplaceCodeBlock(reg, "string.Empty");

                                    return true;
                                }
                                else
                                {
                                    throw new CirCorrectException("Internal error - The hard-coded empty string not found.");
                                }
                            }
                            else
                            {
                                throw new CirCorrectException("Internal error - The hard-coded empty string not found.");
                            }
                        }
                    }
                }

                // Also reached when the file cannot be resolved or the line is null or empty. Only
                // a missing parent rule returns false.
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            return false;
        }

	    #endregion
    }
}
