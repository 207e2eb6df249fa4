/*
 * Removes a space at the start of the region that a violation rule gives for an opening
 * parenthesis. The region is widened by one column and one offset before the line is read, and is
 * narrowed back only when a space is found there and removed. When no space is found the result is
 * false, while a null or too-short line throws CirCorrectException.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.SpacingRules
{
    using System;
    using App.Support;
    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
    using TalreLio.CodeItRight.Sdk;
    using TalreLio.CodeItRight.Sdk.Core.Exceptions;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;

    [Serializable]
    public sealed class SA1008OpeningParenthesisMustBeSpacedCorrectly : SpacingRulesCorrectBase
    {
        private const string RemoveSpaceCorrecAutoOption = "Remove space around the opening parenthesis";
        private const string CorrectDescriptionText = "Remove a space around the opening parenthesis.";

        public SA1008OpeningParenthesisMustBeSpacedCorrectly(ViolationRule parentRule)
             : base(parentRule)
        {
        }

        public override string[] AutoCorrectionOptions
        {
            get
            {
                return new string[] { RemoveSpaceCorrecAutoOption };
            }
        }

        public override string CorrectDescription
        {
            get
            {
                return CorrectDescriptionText;
            }
        }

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
                    // After this widening, end - 1 equals the original end column, so the length
                    // check below requires the line to reach that column.
                    region.EndColumn += 1;
                    region.EndOffset += 1;

                    string text = file.GetLineText(region);
                    int start = region.StartColumn;
                    int end = region.EndColumn;
                    if (text != null)
                    {
                        if (text.Length >= end - 1)
                        {
                            // StartColumn is 1-based, so the character checked is text[start - 1],
                            // the first one in the region.
                            if (text.Substring(start - 1, 1).Equals(" "))
                            {
                                region.EndColumn -= 1;
                                ElementDeclarationHelper.RemoveRegionOnly(file, region);
                                return true;
                            }

                            return false;
                        }
                    }
                    throw new CirCorrectException("Internal error - The opening parenthesis symbol not found.");
                }
                throw new CirCorrectException("Internal error - The element location not found.");
            }
            return false;
        }
    }
}
