/*
 * Removes the #region and #endregion directive lines of a region that is flagged for sitting
 * inside an element, while keeping the enclosed code. Correct resolves the location through the
 * parent rule and casts the file to a code-object-model project file. It gets the parsed
 * compilation unit from the shared parser service and picks the preprocessor region at the flagged
 * line. It then deletes the closing directive line before the opening one. Every failure after a
 * parent rule is found ends in an exception.
 */
using System;
using App.Support;
using TalreLio.CodeItRight.Plugins.StyleCop.Correct;
using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.ReadabilityRules
{
    [Serializable]
    public sealed class SA1123DoNotPlaceRegionsWithinElements : ReadabilityRulesCorrectBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SA1123DoNotPlaceRegionsWithinElements class.
        /// </summary>
        public SA1123DoNotPlaceRegionsWithinElements(ViolationRule parentRule) : base(parentRule)
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the text short descriptions of the auto corrections options.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get { return new string[] { "Remove the region from the code" }; }
        }

        /// <summary>
        /// Gets the description of the code correction.
        /// </summary>
        public override string CorrectDescription
        {
            get { return "Remove the region from the code."; }
        }

        #endregion Properties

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
                    // Only the line numbers of this clone are reassigned below. The one-character
                    // widening of its end carries into both removal calls.
                    IRegionInfo reg = (IRegionInfo)region.Clone();
                    reg.EndColumn++;
                    reg.EndOffset++;

                    // A file that is not also a code-object-model project file cannot be parsed,
                    // so it falls through to the exception.
                    var reflectionProjectFile = projectFile as TalreLio.CodeObjectModel.Reflection.IProjectFile;
                    if (reflectionProjectFile != null)
                    {
                        // The parser service comes from the global service registry and is fetched
                        // again on each correction.
                        var parserService = (TalreLio.CodeObjectModel.Reflection.IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IParserService));
                        var parsedCompilationUnit = parserService.GetCompilationUnitFromProjectFile(reflectionProjectFile);
                        if (parsedCompilationUnit != null)
                        {
                            var ppRegions = parsedCompilationUnit.PPRegions;
                            if (ppRegions != null)
                            {
                                // FilterByLine picks the region for the flagged start line. A null
                                // result leaves nothing to remove.
                                var editRegion = ppRegions.FilterByLine(reg.StartLine);
                                if (editRegion != null)
                                {
                                    // A region whose directives share one line needs only the
                                    // single removal further down.
                                    if (editRegion.Region.StartLine != editRegion.Region.EndLine)
                                    {
                                        // The closing line is removed first, so the opening line's
                                        // number, used next, cannot be shifted by this edit.
                                        reg.StartLine = editRegion.Region.EndLine;
                                        reg.EndLine = editRegion.Region.EndLine;

                                        ElementDeclarationHelper.RemoveRegionOnly(projectFile, reg);
                                    }

                                    // The opening directive line is removed in every case,
                                    // including the single-line case.
                                    reg.StartLine = editRegion.Region.StartLine;
                                    reg.EndLine = editRegion.Region.StartLine;

                                    ElementDeclarationHelper.RemoveRegionOnly(projectFile, reg);

                                    return true;
                                }
                            }
                        }
                    }
                }

                // Covers every failure once a parent rule exists: an unresolved file, a file that
                // cannot be parsed, no compilation unit, no region list, or no region at the line.
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            return false;
        }

        #endregion Methods
    }
}
