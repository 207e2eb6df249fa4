/*
 * Reports, per project file, where parameters are being removed, writing one output row and
 * task-list entry per member region and then a completion message. The data constructor chains to
 * the default one, so the output service is fetched before the fields are set. Run walks the
 * dictionary by index, and only the RemoveParameters operation produces rows or the message. Every
 * exception in Run is swallowed.
 */
using System;
using System.Globalization;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Commands;
using TalreLio.Core.Services;

namespace ExpressionEvaluation
{
    internal sealed class RemoveParametersCommand : AbstractCommand
    {
        /// <summary>
        /// Chooses what Run does; only RemoveParameters is acted on.
        /// </summary>
        private HistoryItemOperation _removeOperation;

        private OutputViewService _output;

        /// <summary>
        /// Indexed by position, with each entry pairing a project file with its member regions.
        /// </summary>
        private ProjectFileMemberRegionsListDictionary _projectFileRegionsListDict;

        public RemoveParametersCommand()
        {
            _output = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
        }

        public RemoveParametersCommand(ProjectFileMemberRegionsListDictionary projectFileRegionsListDict, HistoryItemOperation operation) : this()
        {
            _removeOperation = operation;
            _projectFileRegionsListDict = projectFileRegionsListDict;
        }

        public override void Run()
        {
            // SaveCanceledException and every other exception end Run silently, with nothing
            // logged.
            try
            {
                // A null or empty dictionary skips the per-file rows, but the done message below
                // is still written.
                if (_projectFileRegionsListDict != null)
                {
                    if (_projectFileRegionsListDict.Count > 0)
                    {
                        int projectFileRegionsDictCount = _projectFileRegionsListDict.Count;
                        for (int m = 0; m < projectFileRegionsDictCount; m++)
                        {
                            ProjectFileMemberRegions projectFileRegions = _projectFileRegionsListDict[m];
                            IProjectFile projectFile = projectFileRegions.ProjectFile;

                            MemberRegionCollection memberRegions = projectFileRegions.MemberRegions;
                            // Files whose region collection is null or empty are skipped before
                            // the operation is checked.
                            if (memberRegions != null)
                            {
                                if (memberRegions.Count > 0)
                                {
                                    switch (_removeOperation)
                                    {
                                        case HistoryItemOperation.RemoveParameters:
                                            {
                                                OptimizePropertiesWithParameters(projectFile, memberRegions);
                                            }
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }

                // The done message depends only on the operation, not on whether any rows were
                // written.
                switch (_removeOperation)
                {
                    case HistoryItemOperation.RemoveParameters:
                        {
                            _output.AddRow("\n  ---------------------- Done ----------------------\n  Remove parameters operation was done successfully.\n");
                        }
                        break;
                }
                _output.ActivateOutputPanes(true);
            }
            catch (SaveCanceledException) { }
            catch (Exception) { }
        }

        private void OptimizePropertiesWithParameters(IProjectFile projectFile, MemberRegionCollection memberRegionCollection)
        {
            int regionsCount = memberRegionCollection.Count;
            // Walks from the last region to the first, so rows appear in reverse collection order;
            // for example, three regions are reported as indexes 2, 1, 0.
            for (int i = regionsCount - 1; i >= 0; i--)
            {
                RegionCollection regions = memberRegionCollection[i];
                if (regions != null)
                {
                    if (regions.Count > 0)
                    {
                        // Only the first region of each member is reported, using its start line
                        // and column.
                        string message = string.Format(CultureInfo.CurrentCulture, "  Removing parameter in file '{0}' at line {1}, col {2} ...",
                            projectFile.FullName, regions[0].StartLine, regions[0].StartColumn);

                        // The same line number goes to the task list together with the file path.
                        _output.AddRowWithForceTaskList(message, projectFile.FullName, regions[0].StartLine);
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // A false disposing argument leaves all state in place and skips the base call.
            if (disposing == true)
            {
                base.Dispose(disposing);

                // Resets the operation to Unknown, so a later Run prints nothing.
                _removeOperation = HistoryItemOperation.Unknown;
                _output = null;
                _projectFileRegionsListDict = null;
            }
        }
    }
}
