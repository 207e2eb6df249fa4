/*
 * Removes the #region and #endregion directive lines around a flagged line while leaving the code
 * between them. Correct resolves the location through the parent rule and gets the parsed
 * compilation unit through the shared parser service. It asks the preprocessor regions for the one
 * at the flagged start line. The closing directive line is removed first and the opening one last.
 * Failures after the parent rule is found are reported as exceptions, not as a false return.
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
    public sealed class SA1124DoNotUseRegions : ReadabilityRulesCorrectBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SA1124DoNotUseRegions class.
        /// </summary>
        public SA1124DoNotUseRegions(ViolationRule parentRule) : base(parentRule)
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
                    // The clone is widened by one character at its end, and only its line numbers
                    // are rewritten for each removal.
                    IRegionInfo reg = (IRegionInfo)region.Clone();
                    reg.EndColumn++;
                    reg.EndOffset++;

                    // Parsing needs the code-object-model form of the file. Files of any other
                    // kind end in the exception below.
                    var reflectionProjectFile = projectFile as TalreLio.CodeObjectModel.Reflection.IProjectFile;
                    if (reflectionProjectFile != null)
                    {
                        // The service is fetched from the global registry on every call.
                        var parserService = (TalreLio.CodeObjectModel.Reflection.IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IParserService));
                        var parsedCompilationUnit = parserService.GetCompilationUnitFromProjectFile(reflectionProjectFile);
                        if (parsedCompilationUnit != null)
                        {
                            var ppRegions = parsedCompilationUnit.PPRegions;
                            if (ppRegions != null)
                            {
                                // Gets the preprocessor region for the flagged line. When none
                                // matches, nothing is removed and the method throws.
                                var editRegion = ppRegions.FilterByLine(reg.StartLine);
                                if (editRegion != null)
                                {
                                    // If the opening and closing directives are on the same line,
                                    // one removal covers both, so this step is skipped.
                                    if (editRegion.Region.StartLine != editRegion.Region.EndLine)
                                    {
                                        // Working from the later line first keeps the opening
                                        // line's number valid for the second removal.
                                        reg.StartLine = editRegion.Region.EndLine;
                                        reg.EndLine = editRegion.Region.EndLine;

                                        ElementDeclarationHelper.RemoveRegionOnly(projectFile, reg);
                                    }

                                    reg.StartLine = editRegion.Region.StartLine;
                                    reg.EndLine = editRegion.Region.StartLine;

                                    ElementDeclarationHelper.RemoveRegionOnly(projectFile, reg);

                                    return true;
                                }
                            }
                        }
                    }
                }

                // Thrown for any break in the chain above once a parent rule exists.
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            return false;
        }

        #endregion Methods
    }
}
