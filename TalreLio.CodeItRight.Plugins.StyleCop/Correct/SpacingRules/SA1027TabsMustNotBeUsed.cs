/*
 * Replaces each tab in a violation's region with a run of spaces. Correct widens a copy of the
 * region by one column and reads its text with GetTextByRegion. It takes the C# tab size from
 * IAmbienceAddInService, falling back to a default when the service is unavailable, and writes the
 * text back with every tab expanded to that many spaces. Text without a tab, null text and a
 * missing file all throw CirCorrectException, and the method returns false only when there is no
 * parent rule.
 */
using System;
using System.Linq;
using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.SpacingRules
{
    [Serializable]
    public sealed class SA1027TabsMustNotBeUsed
        : SpacingRulesCorrectBase
    {
        #region Options
        private const string option_ReplaceTabWithSpaces = "Replace tab with spaces";
        private const string desc_ReplaceTabWithSpaces = "Replace tab with spaces.";
        #endregion

        #region Services

        /// <summary>
        /// Used both as the width when no ambience service is registered and as the default passed
        /// to GetCSharpTabSize.
        /// </summary>
        private const int defaultTabSizeToSpaces = 4;

        #endregion

        #region Correct - Constructors
        public SA1027TabsMustNotBeUsed(ViolationRule parentRule)
            : base(parentRule) { }

        #endregion

        #region Correct - Property

        public override string[] AutoCorrectionOptions
        {
            get { return new string[] { option_ReplaceTabWithSpaces }; }
        }

        public override string CorrectDescription
        {
            get { return desc_ReplaceTabWithSpaces; }
        }

        #endregion

        #region Correct - Method

        public override bool Correct(int correctionOptionIndex)
        {
            IProjectFileInfo projectFileInfo;
            IRegionInfo regionInfo;

            if (ParentRule != null)
            {
                MapperHelper.ExtractFileAndRegion(ParentRule, out projectFileInfo
                    , out regionInfo);

                if (projectFileInfo != null)
                {
                    // get the real region info
                    IRegionInfo changedRegionInfo = (IRegionInfo)regionInfo.Clone();
                    changedRegionInfo.EndColumn++;
                    changedRegionInfo.EndOffset++;
                    string code = projectFileInfo.GetTextByRegion(changedRegionInfo);

                    if (code != null)
                    {
                        if (code.IndexOf('\t') >= 0)
                        {
                            // Set the default tab size if its can not resolve from ambience service
                            int tabSizeFromAmbienceService = defaultTabSizeToSpaces;

                            IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager
                                .Services.GetService(typeof(IAmbienceAddInService));

                            if (ambienceAddInService != null)
                            {
                                // The service decides the width, and defaultTabSizeToSpaces is
                                // passed as its fallback value.
                                tabSizeFromAmbienceService = ambienceAddInService.GetCSharpTabSize(defaultTabSizeToSpaces);
                            }

                            // Each tab becomes the same number of spaces whatever its column; with
                            // size 4, "ab\tc" becomes "ab    c", which is not aligned to a tab
                            // stop.
                            projectFileInfo.ReplaceCodeBlock(changedRegionInfo
                                , code.Replace("\t", new string(' ', tabSizeFromAmbienceService)));

                            return true;
                        }
                    }
                    // Covers both null text and text that contains no tab.
                    throw new CirCorrectException("Internal error - The tab symbol not found.");
                }
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            // Only when ParentRule is null.
            return false;
        }

        #endregion
    }
}
