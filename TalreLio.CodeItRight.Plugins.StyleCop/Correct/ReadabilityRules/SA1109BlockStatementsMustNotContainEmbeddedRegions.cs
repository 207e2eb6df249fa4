/*
 * Removes the #region and #endregion directive lines that enclose a flagged line, leaving the code
 * between them in place. Correct finds the flagged location through the parent rule and gets the
 * file's parsed compilation unit from the global parser service. It then asks the preprocessor
 * regions for the one at the flagged start line and deletes its closing directive line and then
 * its opening one. Any break along that chain is reported as an exception, not as a false result.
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
    public sealed class SA1109BlockStatementsMustNotContainEmbeddedRegions : ReadabilityRulesCorrectBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SA1109BlockStatementsMustNotContainEmbeddedRegions class.
        /// </summary>
        public SA1109BlockStatementsMustNotContainEmbeddedRegions(ViolationRule parentRule) : base(parentRule)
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
                    // The cloned region is the one that is edited. It is widened by one character
                    // here, and only its line numbers are changed further on.
                    IRegionInfo reg = (IRegionInfo)region.Clone();
                    reg.EndColumn++;
                    reg.EndOffset++;

                    // Only files that are also code-object-model project files can be parsed. Any
                    // other kind falls through to the exception at the end.
                    var reflectionProjectFile = projectFile as TalreLio.CodeObjectModel.Reflection.IProjectFile;
                    if (reflectionProjectFile != null)
                    {
                        // The parser service is looked up from the shared service registry on
                        // every call, not cached.
                        var parserService = (TalreLio.CodeObjectModel.Reflection.IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IParserService));
                        var parsedCompilationUnit = parserService.GetCompilationUnitFromProjectFile(reflectionProjectFile);
                        if (parsedCompilationUnit != null)
                        {
                            var ppRegions = parsedCompilationUnit.PPRegions;
                            if (ppRegions != null)
                            {
                                // Selects the preprocessor region that FilterByLine returns for
                                // the flagged line. A null result means there is nothing to
                                // remove, which also ends in the exception.
                                var editRegion = ppRegions.FilterByLine(reg.StartLine);
                                if (editRegion != null)
                                {
                                    // When the region opens and closes on one line, a single
                                    // removal is enough, so this first step is skipped.
                                    if (editRegion.Region.StartLine != editRegion.Region.EndLine)
                                    {
                                        // The closing line is handled first. An edit at a later
                                        // line cannot shift the number of the earlier opening
                                        // line, which is used next.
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

                // Reached on any failure once a parent rule exists: no file, a file that cannot be
                // parsed, no compilation unit, no regions, or no region at the line.
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            return false;
        }

        #endregion Methods
    }
}
