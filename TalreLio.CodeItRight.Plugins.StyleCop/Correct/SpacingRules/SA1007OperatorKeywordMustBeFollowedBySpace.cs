/*
 * Inserts a space after the operator keyword of a flagged operator declaration. The violation
 * region from the parent rule is widened by one column and one offset, and the line is read. The
 * text in the widened column range must read exactly "operator" before any edit is made. A missing
 * space leads to AddSpaceAfter and true, while an existing space throws. A missing file also
 * throws. A missing parent rule, a null line, a short line or other flagged text returns false.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.SpacingRules
{
    using System;
    using App.Support;
    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
    using TalreLio.CodeItRight.Sdk;
    using TalreLio.CodeItRight.Sdk.Core.Exceptions;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;

    /// <summary>
    /// Inserts the missing space after the operator keyword in an operator declaration.
    /// </summary>
    [Serializable]
    public sealed class SA1007OperatorKeywordMustBeFollowedBySpace : SpacingRulesCorrectBase
    {
        /// <summary>
        /// Compared with string.Equals, which is ordinal and case-sensitive, so only this exact
        /// lowercase spelling matches.
        /// </summary>
        private const string OperatorKeyword = "operator";
        private const string CorrectAutoOption = "Add a space after the operator keyword";
        private const string CorrectDescriptionText = "After a space after the operator keyword.";

        public SA1007OperatorKeywordMustBeFollowedBySpace(ViolationRule parentRule)
             : base(parentRule)
        {
        }

        public override string[] AutoCorrectionOptions
        {
            get
            {
                return new string[] { CorrectAutoOption };
            }
        }

        public override string CorrectDescription
        {
            get
            {
                return CorrectDescriptionText;
            }
        }

        /// <summary>
        /// The option index is not read, because only one correction option exists.
        /// </summary>
        public override bool Correct(int correctionOptionIndex)
        {
            if (ParentRule != null)
            {
                IProjectFileInfo file;
                IRegionInfo r;
                MapperHelper.ExtractFileAndRegion(ParentRule, out file, out r);
                if (file != null)
                {
                    IRegionInfo region = r.ToRegionInfo();
                    // The extra column lets FollowedBy look at the character after the keyword.
                    region.EndColumn += 1;
                    region.EndOffset += 1;

                    string text = file.GetLineText(region);
                    // With the keyword at columns 10 to 17, start is 10 and the widened end is 18,
                    // so Substring(9, 8) takes exactly the eight letters.
                    int start = region.StartColumn;
                    int end = region.EndColumn;
                    if (text != null)
                    {
                        // Requires the line to reach column end - 1 (17 in that example), which
                        // keeps the Substring call inside the string.
                        if (text.Length >= end - 1)
                        {
                            // If the flagged text is not "operator", the method falls through and
                            // returns false.
                            if (text.Substring(start - 1, end - start).Equals(OperatorKeyword))
                            {
                                // When a space already follows, the flagged location is treated as
                                // inconsistent and an exception is thrown.
                                if (ElementDeclarationHelper.IsFollowedBy(text, start, " ") == false)
                                {
                                    // AddSpaceAfter receives the widened region rather than the
                                    // one the rule reported.
                                    ElementDeclarationHelper.AddSpaceAfter(file, region);
                                    return true;
                                }
                                else
                                {
                                    throw new CirCorrectException("Internal error - The operator not found.");
                                }
                            }
                        }
                    }
                }
                else
                {
                    throw new CirCorrectException("Internal error - The element location not found.");
                }
            }

            return false;
        }
    }
}
