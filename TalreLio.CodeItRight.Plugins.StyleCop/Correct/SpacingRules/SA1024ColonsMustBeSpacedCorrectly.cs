namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.SpacingRules
{
    using System;
    using App.Support;

    using TalreLio.CodeObjectModel.Reflection;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
    using TalreLio.CodeItRight.Sdk.Core.Exceptions;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;

    /// <summary>
    /// Defines a rule violation correction for StyleCop rule SA1024.
    /// </summary>
    [Serializable]
    public sealed class SA1024ColonsMustBeSpacedCorrectly : SpacingRulesCorrectBase
    {
        #region Public Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SA1024ColonsMustBeSpacedCorrectly" /> class.
        /// </summary>
        /// <param name="parentRule">
        /// The parent rule.
        /// </param>
        public SA1024ColonsMustBeSpacedCorrectly(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Fields

        /// <summary>
        /// The colon symbol for csharp.
        /// </summary>
        const string StrColon = ":";

        /// <summary>
        /// Colon symbol correction option for StyleCop.
        /// </summary>
        private const string StrCorrectionOption = "Add/remove space around the colon symbol";

        /// <summary>
        /// Colon symbol correction description for StyleCop.
        /// </summary>
        private const string StrCorrectionDescription = "Add or remove a space around the colon symbol.";

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the number of auto correction options.
        /// </summary>
        /// <returns>
        /// Returns the available auto correction options.
        /// </returns>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                return new[] { StrCorrectionOption };
            }
        }

        /// <summary>
        /// Gets the description of the rule violation correction.
        /// </summary>
        public override string CorrectDescription
        {
            get
            {
                return StrCorrectionDescription;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Corrects a parse tree using rule SA1024.
        /// </summary>
        /// <param name="correctionOptionIndex">The index of the selected correction option.</param>
        public override bool Correct(int correctionOptionIndex)
        {
            if (ParentRule != null)
            {
                IProjectFileInfo projectFile;
                IRegionInfo regionInfo;
                MapperHelper.ExtractFileAndRegion(ParentRule, out projectFile, out regionInfo);
                if (projectFile != null)
                {
                    // Work on a clone so the original regionInfo can still be passed unmodified to
                    // IsInAttributeDefinition below.
                    IRegionInfo region = (IRegionInfo)regionInfo.Clone();
                    region.EndColumn += 1;
                    region.EndOffset += 1;
                    var lineText = projectFile.GetLineText(region);
                    // Start is 1-based; for a colon at column 10 the widened EndColumn is 11 and
                    // the substring is (9, 1).
                    var startIndex = region.StartColumn;
                    var endIndex = region.EndColumn;
                    if (lineText != null)
                    {
                        if (lineText.Length >= endIndex - 1)
                        {
                            // Is the text selection correct (cannot always remove newlines so check)?
                            if (lineText.Substring(startIndex - 1, endIndex - startIndex).Equals(StrColon))
                            {
                                // Goto, foreach and labeled statements and attribute colons want
                                // no space before and a space after; all other colons, such as a
                                // conditional's, want spaces on both sides.
                                if (this.UseSpacingAroundTypeAndVariableSymbols() ||
                                    this.IsInAttributeDefinition(regionInfo))
                                {
                                    // Adding a missing space after is tried first; only when none
                                    // is needed is a space before removed, so each call makes at
                                    // most one edit.
                                    if (!!ElementDeclarationHelper.IsEndOfLine(lineText, endIndex))
                                    {
                                        if (
                                            !ElementDeclarationHelper.IsFollowedBy(lineText, endIndex, new[] { @" " }))
                                        {
                                            ElementDeclarationHelper.AddSpaceAfter(projectFile, region);
                                            return true;
                                        }
                                    }

                                    if (ElementDeclarationHelper.IsPrecededBy(lineText, startIndex, new[] { @" " }))
                                    {
                                        ElementDeclarationHelper.RemoveSpaceBefore(projectFile, lineText, region);
                                        return true;
                                    }

                                    // False means the colon already has the expected spacing on
                                    // this branch.
                                    return false;
                                }
                                else
                                {
                                    // This overload takes only the start column, unlike the other
                                    // checks that also read the line.
                                    if (!!ElementDeclarationHelper.IsLineStart(startIndex))
                                    {
                                        if (
                                            !ElementDeclarationHelper.IsPrecededBy(lineText, startIndex, new[] { @" " }))
                                        {
                                            ElementDeclarationHelper.AddSpaceBefore(projectFile, region);
                                            return true;
                                        }
                                    }

                                    // The space after is checked only once the space before is
                                    // present, so fixing both sides takes two corrections.
                                    if (!!ElementDeclarationHelper.IsEndOfLine(lineText, endIndex))
                                    {
                                        if (
                                            !ElementDeclarationHelper.IsFollowedBy(lineText, endIndex, new[] { @" " }))
                                        {
                                            ElementDeclarationHelper.AddSpaceAfter(projectFile, region);
                                            return true;
                                        }
                                    }

                                    // False means both sides were already spaced.
                                    return false;
                                }
                            }
                        }
                    }

                    throw new CirCorrectException("Internal error - The colon symbol not found.");
                }

                throw new CirCorrectException("Internal error - The element location not found.");
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Checks if spaces should be added around type and variable symbols.
        /// </summary>
        /// <returns>True if spaces should be added am else false.</returns>
        private bool UseSpacingAroundTypeAndVariableSymbols()
        {
            // Only statement rules carry a statement type; any other rule kind falls to the
            // spaced-on-both-sides branch.
            IStatementInfo statementInfo = ParentRule.Element as IStatementInfo;
            if (statementInfo != null)
            {
                switch (statementInfo.StatementType)
                {
                    case StatementType.GoTo:
                    case StatementType.ForEach:
                    case StatementType.Labeled:
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Check if the current colon is a part of an attribute definition.
        /// </summary>
        /// <param name="regionInfo">The Region where the colon is placed.</param>
        /// <returns>True if the colon is part of an attribute definition</returns>
        private bool IsInAttributeDefinition(IRegionInfo regionInfo)
        {
            // Only member rules can reach the member's attributes; other rule kinds are never
            // treated as attribute colons.
            IMemberInfo memberInfo = ParentRule.Element as IMemberInfo;
            if (memberInfo != null)
            {
                IMember member = TalreLio.CodeItRight.Sdk.CodeElementFactory.GetMember(memberInfo);
                if (member != null)
                {
                    AttributeSectionCollection attributes = member.Attributes;
                    if (attributes != null)
                    {
                        IRegion regionObject = TalreLio.CodeItRight.Sdk.CodeElementFactory.GetRegion(regionInfo);
                        if (regionObject != null)
                        {
                            // The first attribute section whose region contains the colon decides;
                            // sections without a region are skipped.
                            int length = attributes.Count;
                            for (int i = 0; i < length; i++)
                            {
                                IAttributeSection attributeSection = attributes[i];
                                if (attributeSection.Region != null)
                                {
                                    if (attributeSection.Region.IsInsideRegion(regionObject))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }
    }
}
