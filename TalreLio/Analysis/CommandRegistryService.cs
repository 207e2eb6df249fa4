/*
 * Keeps a registry of command handlers that are looked up by a uint id, filled when the service
 * initializes and emptied when it unloads. InitializeService builds a fresh ComponentCollection
 * and adds a fixed set of command objects, one of them only when Property.IsAdmin() returns true.
 * Count and HasCommand handle a missing collection by reporting zero or false. The indexer and
 * FindCommand read the collection directly, so they expect InitializeService to have run and
 * UnloadService not to have run since.
 */
namespace Analysis
{
    using static TalreLio.Core.Constants;
    using TalreLio.Core.Services;

    #region CommandRegistryService

    internal sealed class CommandRegistryService : AbstractService
    {
        #region Fields

        /// <summary>
        /// Null until InitializeService runs and null again after UnloadService; the public members
        /// branch on this.
        /// </summary>
        private ComponentCollection commands;

        #endregion

        #region Properties

        /// <summary>
        /// Reports zero instead of throwing while no collection exists, for example before
        /// initialization or after unload.
        /// </summary>
        public int Count
        {
            get
            {
                if (commands != null)
                {
                    return commands.Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns the handler registered for the id, or null when the id is unknown. It behaves
        /// the same as FindCommand.
        /// </summary>
        public GridRuleHandlerBase this[uint id]
        {
            get
            {
                if (commands.ContainsKey(id))
                {
                    return commands[id];
                }
                return null;
            }
        }

        #endregion

        #region Methods: Public

        /// <summary>
        /// Returns false while no collection exists, so callers can test for an id at any point in
        /// the service's lifetime.
        /// </summary>
        public bool HasCommand(uint id)
        {
            if (commands != null)
            {
                return commands.ContainsKey(id);
            }
            return false;
        }

        public GridRuleHandlerBase FindCommand(uint id)
        {
            if (commands.ContainsKey(id))
            {
                return commands[id];
            }
            return null;
        }

        /// <summary>
        /// Each call replaces any earlier collection with a new one, so initializing again rebuilds
        /// every handler instead of adding to the old set.
        /// </summary>
        public override void InitializeService()
        {
            commands = new ComponentCollection();
            commands.Add(new AnalyzeProjectCommand());
            commands.Add(new AnalyzeSolutionCommand());
            commands.Add(new ProfilesEditorCommand());
            commands.Add(new ProfileSelectionCommand());
            commands.Add(new ProfileListRefreshCommand());
            commands.Add(new ResetAnalysisCommand());
            commands.Add(new RefreshAnalysisCommand());
            commands.Add(new ClearAnalysisCommand());
            commands.Add(new RunAnalysisCommand());
            commands.Add(new ExportViolationReportCommand());
            commands.Add(new GoToRuleCommand());
            commands.Add(new SingleRuleCommand());
            commands.Add(new LaunchTemplateCommand());
            commands.Add(new ProjectAnalysisCommand());
            commands.Add(new RunTestsCommand());
            commands.Add(new BatchAnalysisCommand());
            commands.Add(new BatchCorrectionCommand());
            commands.Add(new CorrectAllCommand());
            commands.Add(new ShowHelpCommand());
            commands.Add(new OpenSupportCommand());
            commands.Add(new ReportErrorCommand());
            commands.Add(new CheckForUpdatesCommand());
            commands.Add(new ReportBugCommand());
            commands.Add(new SuggestEditCommand());
            commands.Add(new ExcludeViolationCommand());
            commands.Add(new ExcludeRuleCommand());
            commands.Add(new SelectedItemsCommand());
            commands.Add(new ExcludeFileCommand());
            commands.Add(new ShowDialogCommand());
            commands.Add(new OptionsCommand());
            commands.Add(new ShowAnalysisWindowCommand());
            commands.Add(new UpdateRulesCommand());
            commands.Add(new ExportViolationReportCommand2());
            commands.Add(new ProjectsLoadedCommand());
            commands.Add(new AnalyzeFileCommand2());
            commands.Add(new ClearRulesCommand());
            commands.Add(new AnalyzeFileProjectContextCommand());
            commands.Add(new AnalyzeProjectContextCommand());
            commands.Add(new ClearAllCommand());
            commands.Add(new CheckAllCommand());
            commands.Add(new CorrectCheckedCommand());
            commands.Add(new ExcludeProjectCommand());
            commands.Add(new ProjectFileCommand());
            // The work-item command is registered only if Property.IsAdmin() is true when
            // initialization runs. Otherwise its id is absent, HasCommand returns false and
            // lookups return null.
            if (Property.IsAdmin())
            {
                commands.Add(new AddWorkItemCommand());
            }
            commands.Add(new LoadCommand());
            commands.Add(new UnloadCommand());
            commands.Add(new MergeProfilesCommand());
            commands.Add(new DisableSelectedRowsCommand());
            commands.Add(new EnableSelectedRowsCommand());
            commands.Add(new DisableParseOnSelectedCommand());
            commands.Add(new EnableParseOnSelectedCommand());
            commands.Add(new EnableInstantReviewCommand());
            commands.Add(new InstantReviewCommand());
            commands.Add(new FeatureIntrosCommand());
            commands.Add(new FeedbackCommand());
            commands.Add(new AnalyzeOpenedFilesCommand());
            commands.Add(new AnalyzeFileCommand());
            commands.Add(new ClearRulesCommand2());
            commands.Add(new AnalyzeSolutionCommand2());
        }

        /// <summary>
        /// Clears and drops the collection, after which Count is zero and HasCommand is false. A
        /// second call finds null and does nothing.
        /// </summary>
        public override void UnloadService()
        {
            if (commands != null)
            {
                commands.Clear();
                commands = null;
            }
        }

        #endregion
    }

    #endregion
}
