/*
 * Fixes the spacing after the '//' of a single-line comment on the line a violation rule points
 * to, removing one of two spaces or adding a missing one. Correct returns true after that one
 * edit, and false when there is no parent rule or the region does not start at '//'.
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
    public sealed class SA1005SingleLineCommentsMustBeginWithSingeSpace : SpacingRulesCorrectBase
    {
        private const string CommentBegin = "//";
        private const string CorrectAutoOption = "Add a space after the two leading forward slashes";
        private const string CorrectDescriptionText = "Add a space after the two leading forward slashes.";

        public SA1005SingleLineCommentsMustBeginWithSingeSpace(ViolationRule parentRule)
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
                    string text = file.GetLineText(region);
                    // StartColumn is 1-based, so index is the column right after the two slashes;
                    // a comment starting at column 5 gives index 7.
                    int index = region.StartColumn + CommentBegin.Length;
                    // The text is read at StartColumn - 1 because Substring takes a 0-based index.
                    if (text.Substring(region.StartColumn - 1, CommentBegin.Length).Equals(CommentBegin))
                    {
                        // With two spaces after the slashes, the one-column region at index is
                        // removed, leaving a single space.
                        if (ElementDeclarationHelper.IsFollowedBy(text, index, "  "))
                        {
                            region.StartColumn = index;
                            region.EndColumn = region.StartColumn + 1;
                            ElementDeclarationHelper.RemoveRegionOnly(file, region);
                            return true;
                        }
                        else if (ElementDeclarationHelper.IsFollowedBy(text, index, " ") == false)
                        {
                            region.StartColumn = index;
                            ElementDeclarationHelper.AddSpaceBefore(file, region);
                            return true;
                        }
                        else
                        {
                            // Reached when one space but not two follows the slashes; this case is
                            // reported as an error instead of returning false.
                            throw new CirCorrectException("Internal error - The comment not found.");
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
