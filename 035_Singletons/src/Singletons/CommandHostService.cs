/*
 * Builds a lookup of command status handlers keyed by uint index and answers count, membership and
 * lookup queries against it. InitializeService fills a new CommandCollection with one instance of
 * each command type, and adds AddWorkItemCommand only when Property.IsAdmin() is true at that
 * moment. UnloadService clears and drops the collection. Count and Contains check for a missing
 * collection, so they can be called before initialization or after unload, while GetItem and the
 * indexer read the collection directly and so expect InitializeService to have run first.
 */
using System;

using TalreLio.Core.Services;
using static TalreLio.Core.Constants;

namespace Singletons
{
    internal sealed class CommandHostService : AbstractService
    {
        /// <summary>
        /// Null until InitializeService runs and null again after UnloadService; Count and Contains
        /// check for this state.
        /// </summary>
        private CommandCollection commands;

        public CommandHostService()
        {
        }

        public int Count
        {
            get
            {
                // Without a collection the count is 0, so callers see an empty host before
                // initialization or after unload.
                if (this.commands != null)
                {
                    return this.commands.Count;
                }

                return 0;
            }
        }

        public bool Contains(uint index)
        {
            // Reports false rather than failing when the service is not initialized.
            if (this.commands != null)
            {
                return this.commands.Contains(index);
            }

            return false;
        }

        public CommandStatusHandler GetItem(uint index)
        {
            // Checking Contains before indexing means an index that was never registered gives
            // null instead of reaching the collection's indexer.
            if (this.commands.Contains(index))
            {
                return this.commands[index];
            }

            return null;
        }

        /// <summary>
        /// Same lookup as GetItem, offered as an indexer; an unregistered index yields null.
        /// </summary>
        public CommandStatusHandler this[uint index]
        {
            get
            {
                if (this.commands.Contains(index))
                {
                    return this.commands[index];
                }

                return null;
            }
        }

        public override void InitializeService()
        {
            // Each call makes a fresh collection, so calling this again replaces all earlier
            // entries instead of adding to them.
            this.commands = new CommandCollection();

            this.commands.Add(new AnalyzeProjectCommand());
            this.commands.Add(new AnalyzeSolutionCommand());
            this.commands.Add(new Command03());
            this.commands.Add(new Command04());
            this.commands.Add(new Command05());
            this.commands.Add(new PauseAnalysisCommand());
            this.commands.Add(new ResumeAnalysisCommand());
            this.commands.Add(new RefreshAnalysisCommand());
            this.commands.Add(new Command09());
            this.commands.Add(new SaveViolationReportCommand());
            this.commands.Add(new Command11());
            this.commands.Add(new Command12());
            this.commands.Add(new WizardCommand());
            this.commands.Add(new AnalysisCommand());
            this.commands.Add(new Command15());
            this.commands.Add(new Command16());
            this.commands.Add(new AnalyzeCommand());
            this.commands.Add(new Command18());
            this.commands.Add(new Command19());
            this.commands.Add(new Command20());
            this.commands.Add(new Command21());
            this.commands.Add(new ExcludeViolationCommand());
            this.commands.Add(new Command23());
            this.commands.Add(new Command24());
            this.commands.Add(new Command25());
            this.commands.Add(new Command26());
            this.commands.Add(new MappedFolderCommand());
            this.commands.Add(new CommandHandler());
            this.commands.Add(new UpdateRulesCommand());
            this.commands.Add(new Command30());
            this.commands.Add(new Command31());
            this.commands.Add(new CommandBase());
            this.commands.Add(new Command33());
            this.commands.Add(new Command34());
            this.commands.Add(new Command35());
            this.commands.Add(new Command36());
            this.commands.Add(new Command37());
            this.commands.Add(new Command38());
            this.commands.Add(new Command39());
            this.commands.Add(new ActiveDocumentCommand());

            // The admin check happens once, here; if it is false, Contains reports false for that
            // command's index and lookups return null until the service is initialized again.
            if (Property.IsAdmin())
            {
                this.commands.Add(new AddWorkItemCommand());
            }

            this.commands.Add(new ToggleToolbarCommand());
            this.commands.Add(new AnnouncementCommand());
            this.commands.Add(new Command43());
            this.commands.Add(new Command44());
            this.commands.Add(new Command45());
            this.commands.Add(new Command46());
            this.commands.Add(new Command47());
            this.commands.Add(new ToggleInstantReviewCommand());
            this.commands.Add(new RunInstantReviewCommand());
            this.commands.Add(new FeatureIntroCommand());
            this.commands.Add(new Command51());
            this.commands.Add(new OpenFilesAnalyzeCommand());
            this.commands.Add(new AnalyzeFileCommand());
            this.commands.Add(new ResetRulesCommand());
            this.commands.Add(new EnvironmentOptionsCommand());
            this.commands.Add(new GettingStartedCommand());
            this.commands.Add(new TutorialsCommand());
            this.commands.Add(new ReleaseNotesCommand());
        }

        /// <summary>
        /// Clearing and then nulling makes Count return 0 and Contains return false afterwards; the
        /// null check makes a second unload a no-op.
        /// </summary>
        public override void UnloadService()
        {
            if (this.commands != null)
            {
                this.commands.Clear();
                this.commands = null;
            }
        }
    }
}
