/*
 * Rewrites a Nullable<T> type on a flagged line into its T? shorthand. Correct finds the line
 * through the parent rule and tries the namespace-qualified pattern first, then the unqualified
 * one. It replaces the whole matched text with the captured type argument followed by '?'. A line
 * with no match raises an exception.
 */
using System;
using System.Text.RegularExpressions;
using TalreLio.CodeItRight.Plugins.StyleCop.Correct;
using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.ReadabilityRules
{
    [Serializable]
    public sealed class SA1125UseShorthandForNullableTypes : ReadabilityRulesCorrectBase
    {
	    #region Constructors

        /// <summary>
        /// Initializes a new instance of the SA1125UseShorthandForNullableTypes class.
        /// </summary>
        public SA1125UseShorthandForNullableTypes(ViolationRule parentRule) : base(parentRule)
        { }

	    #endregion
	    #region Fields

        /// <summary>
        /// The named group captures everything between '&lt;' and the first '&gt;', so the type
        /// argument is cut at the first closing angle bracket. The unqualified pattern is tried
        /// only after the qualified one fails, because it also matches inside
        /// "System.Nullable&lt;...&gt;" and would leave the "System." prefix behind.
        /// </summary>
        private static readonly Regex NullableRegEx = new Regex("System.Nullable\\s*<(?<shorthandType>[^>]+)>", RegexOptions.Compiled);
        private static readonly Regex NullableSimpleRegEx = new Regex("Nullable\\s*<(?<shorthandType>[^>]+)>", RegexOptions.Compiled);

	    #endregion

        #region Properties

        /// <summary>
        /// Gets the text short descriptions of the auto corrections options.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get { return new string[] { "Replace the nullable type with the shorthand version of the nullable type" }; }
        }

        /// <summary>
        /// Gets the description of the code correction.
        /// </summary>
        public override string CorrectDescription
        {
            get { return "Replace the nullable type with the shorthand version of the nullable type."; }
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
                    // once the match is located.
                    IRegionInfo reg = (IRegionInfo)region.Clone();
                    reg.EndColumn++;
                    reg.EndOffset++;

                    string line = projectFile.GetLineText(reg);
                    if (line != null)
                    {
                        if (line.Length > 0)
                        {
                            Match match = NullableRegEx.Match(line);
                            if (match == null || !match.Success)
                            {
                                match = NullableSimpleRegEx.Match(line);
                            }
                            if (match != null && match.Success)
                            {
                                // The captured type argument is trimmed, so "Nullable< int >"
                                // becomes "int?".
                                string shorthandTypeName = match.Groups["shorthandType"].Value.Trim();
                                if (shorthandTypeName != null)
                                {
                                    int index = match.Index;
                                    // Columns are 1-based and the end is exclusive. For "
                                    // System.Nullable<int> x;" the match starts at 4 and is 20
                                    // characters long, giving columns 5 to 25, replaced by "int?".
                                    // A match at index 0 is not replaced and ends in the exception
                                    // below.
                                    if (index > 0)
                                    {
                                        reg.StartColumn = index + 1;
                                        reg.EndColumn = reg.StartColumn + match.Length;

                                        projectFile.ReplaceCodeBlock(reg, String.Concat(shorthandTypeName, "?"));

                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                throw new CirCorrectException("Internal error - The nullable type not found.");
                            }
                        }
                    }
                }

                // Reached when the file or line cannot be resolved, or when a match starts at the
                // first character.
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            return false;
        }

	    #endregion
    }
}
