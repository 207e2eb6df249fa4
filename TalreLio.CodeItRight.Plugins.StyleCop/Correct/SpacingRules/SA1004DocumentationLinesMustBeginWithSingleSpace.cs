/*
 * Fixes one flagged documentation line in a single edit. It gets the file and one-based region
 * from the parent rule, reads that line, and looks just past the three slashes. Two spaces there
 * lose one column and no space gains one; either edit returns true. A single space is treated as
 * an internal error. A missing parent rule returns false, and an unresolved file throws.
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
    /// Makes a documentation line start with exactly one space after the three slashes.
    /// </summary>
    [Serializable]
    public sealed class SA1004DocumentationLinesMustBeginWithSingleSpace : SpacingRulesCorrectBase
    {
        private const string CorrectAutoOption = "Add a space after the three leading forward slashes";
        private const string CorrectDescriptionText = "Add a space after the three leading forward slashes.";

        public SA1004DocumentationLinesMustBeginWithSingleSpace(ViolationRule parentRule)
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
        /// The option index is not read, because only one correction option is offered.
        /// </summary>
        public override bool Correct(int correctionOptionIndex)
        {
            if (ParentRule != null)
            {
                IProjectFileInfo file;
                IRegionInfo r;
                // Fills file and r from the violation; a null file leads to the element-location
                // exception below.
                MapperHelper.ExtractFileAndRegion(ParentRule, out file, out r);
                if (file != null)
                {
                    IRegionInfo region = r.ToRegionInfo();
                    string text = file.GetLineText(region);
                    // Assumes the region starts at the slashes; unlike the comment fix, the
                    // slashes are not checked.
                    int index = region.StartColumn + "///".Length;
                    // Two spaces are tested first so that the excess is trimmed rather than
                    // another added.
                    if (ElementDeclarationHelper.IsFollowedBy(text, index, "  "))
                    {
                        // With StartColumn 5, index is 8, so the removed region spans columns 8 to
                        // 9, one column of the two spaces.
                        region.StartColumn = index;
                        region.EndColumn = region.StartColumn + 1;
                        ElementDeclarationHelper.RemoveRegionOnly(file, region);
                        return true;
                    }
                    else if (ElementDeclarationHelper.IsFollowedBy(text, index, " ") == false)
                    {
                        // The region now starts at the first column past the slashes, which is
                        // where the missing space goes.
                        region.StartColumn = index;
                        ElementDeclarationHelper.AddSpaceBefore(file, region);
                        return true;
                    }
                    else
                    {
                        // Reached when exactly one space follows the slashes, which is already the
                        // state the rule asks for.
                        throw new CirCorrectException("Internal error - The documentation header not found.");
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
