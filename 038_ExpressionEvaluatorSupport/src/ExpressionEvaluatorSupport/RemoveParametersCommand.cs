/*
 * Reports, in the shared output view, the results of a remove-parameters operation. The
 * parameterless constructor resolves the output service; the two-argument constructor also stores
 * the per-file member regions and the operation kind. Run walks each file's regions and, only for
 * the RemoveParameters operation, writes one progress row per non-empty region group. It then
 * writes a completion message and brings the output panes forward. Dispose releases the stored
 * references.
 */
using System;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Commands;

namespace ExpressionEvaluatorSupport
{
    internal sealed class RemoveParametersCommand : AbstractCommand
    {
        #region Constructors

        /// <summary>
        /// Resolves the output service from the global ServiceManager; the explicit cast throws if
        /// the registered service is of a different type.
        /// </summary>
        public RemoveParametersCommand()
        {
                this.outputWindowService =
                    (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
        }

        #endregion

        /// <summary>
        /// Chaining to this() resolves the output service before the data fields are assigned.
        /// </summary>
        public RemoveParametersCommand(
            ProjectFileMemberRegionsListDictionary projectFileMemberRegionsDictionary,
            HistoryItemOperation currentOperation
            ) :
            this()
        {
            this.currentOperation = currentOperation;
            this.projectFileMemberRegionsDictionary = projectFileMemberRegionsDictionary;
        }

        #region Methods

        public override void Run()
        {
            try
            {
                // A null or empty dictionary skips all per-file rows, but the Done message below
                // is still written.
                if (projectFileMemberRegionsDictionary != null)
                {
                    switch (projectFileMemberRegionsDictionary.Count)
                    {
                        case 0:
                            break;
                        default:
                            for (int iFile = 0, countFile = projectFileMemberRegionsDictionary.Count; iFile < countFile; iFile++)
                            {
                                ProjectFileMemberRegions ast = projectFileMemberRegionsDictionary[iFile];
                                IProjectFile projectFile = ast.ProjectFile;
                                MemberRegionCollection memberRegionsCollection = ast.MemberRegions;

                                if (memberRegionsCollection != null)
                                {
                                    // Rows are printed only for the RemoveParameters operation;
                                    // any other operation passes through every file without
                                    // output.
                                    if (memberRegionsCollection.Count > 0 &&
                                        currentOperation == HistoryItemOperation.RemoveParameters)
                                    {
                                        PrintOutputRemove(projectFile, memberRegionsCollection);
                                    }
                                }
                            }
                            break;
                    }
                }

                // This message is written whether or not any rows were printed above.
                if (currentOperation == HistoryItemOperation.RemoveParameters)
                {
                    outputWindowService.AddRow(
                        "\n  ---------------------- Done ----------------------\n" +
                        "  Remove parameters operation was done successfully.\n"
                    );
                }

                // Any exception in Run, including a canceled save, ends the method without being
                // rethrown to the caller.
                outputWindowService.ActivateOutputPanes(true);
            }
            catch (SaveCanceledException)
            { }
            catch (Exception)
            { }
        }

        private void PrintOutputRemove(IProjectFile projectFile, MemberRegionCollection memberRegionsCollection)
        {
            // Walks the groups from last to first, so with three groups the rows appear in the
            // order of indexes 2, 1, 0.
            for (int i = memberRegionsCollection.Count - 1; i >= 0; i--)
            {
                RegionCollection selectedRegions = memberRegionsCollection[i];
                
                if (selectedRegions != null)
                {
                    switch (selectedRegions.Count)
                    {
                        case 0:
                            break;
                        default:
                            // Only the first region of each group is reported; its start line is
                            // both formatted into the text and passed again with the file name as
                            // separate arguments.
                            outputWindowService.AddRowWithForceTaskList(
                                string.Format(
                                    System.Globalization.CultureInfo.InvariantCulture,
                                    "  Removing parameter in file '{0}' at line {1}, col {2} ...",
                                    projectFile.FullName, selectedRegions[0].StartLine.ToString(), selectedRegions[0].StartColumn.ToString()
                                ), projectFile.FullName, selectedRegions[0].StartLine
                            );
                            break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Calls base.Dispose and clears the fields only when disposing is true; a finalizer-style
        /// call with false leaves everything untouched.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                base.Dispose(disposing);

                currentOperation = HistoryItemOperation.Unknown;
                outputWindowService = null;
                projectFileMemberRegionsDictionary = null;
            }
        }
        
        #endregion

        #region Variables

        /// <summary>
        /// Decides whether Run prints anything; only RemoveParameters produces rows and the Done
        /// message.
        /// </summary>
        private HistoryItemOperation currentOperation;
        private OutputViewService outputWindowService;
        /// <summary>
        /// Maps each project file to its member regions; indexed by position in Run.
        /// </summary>
        private ProjectFileMemberRegionsListDictionary projectFileMemberRegionsDictionary;

        #endregion
    }
}
