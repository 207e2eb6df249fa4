namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.SpacingRules
{
    using System;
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

        public override bool Correct(int correctionOptionIndex)
        {
            if (ParentRule != null)
            {
                IProjectFileInfo file;
                IRegionInfo r;
                GetFileAndRegion(ParentRule, out file, out r);
                if (file != null)
                {
                    IRegionInfo region = r.Snapshot();
                    string text = file.GetLineText(region);
                    // Assumes the region starts at the slashes; unlike the comment fix, the
                    // slashes are not checked.
                    int index = region.StartColumn + "///".Length;
                    // Two spaces are tested first so that the excess is trimmed rather than
                    // another added.
                    if (text.FollowedBy(index, "  "))
                    {
                        region.StartColumn = index;
                        region.EndColumn = region.StartColumn + 1;
                        file.RemoveText(text, region);
                        return true;
                    }
                    else if (text.FollowedBy(index, " ") == false)
                    {
                        region.StartColumn = index;
                        file.InsertSpace(region);
                        return true;
                    }
                    else
                    {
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
