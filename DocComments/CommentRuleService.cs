/*
 * Keeps a collection of command handlers that are looked up by a uint command id.
 * InitializeService creates the collection and fills it with a fixed set of commands, and
 * UnloadService empties and releases it. Count and Contains report 0 and false while no collection
 * exists, and FindRule and the indexer return null for an unknown id.
 */
using TalreLio.Core.Services;

namespace DocComments
{
	internal class CommentRuleService : AbstractService
	{
		/// <summary>
		/// Null until InitializeService runs, and null again after UnloadService.
		/// </summary>
		private CommandHandlerCollection rules;

		public CommentRuleService()
		{
		}

		public int Count
		{
			get
			{
				if (rules != null)
				{
					return this.rules.GetCount();
				}
				return 0;
			}
		}

		public bool Contains(uint commandId)
		{
			if (rules != null)
			{
				return rules.Contains(commandId);
			}
			return false;
		}

		public CommandHandler FindRule(uint commandId)
		{
			if (rules.Contains(commandId))
			{
				return rules[commandId];
			}
			return null;
		}

		public CommandHandler this[uint commandId]
		{
			get
			{
				if (rules.Contains(commandId))
				{
					return rules[commandId];
				}
				return null;
			}
		}

		public override void InitializeService()
		{
			// A new collection is built on each call, so a repeat call replaces the earlier
			// handlers rather than adding more.
			rules = new CommandHandlerCollection();
			rules.Add(new DocumentNodeCommand());
			rules.Add(new DocumentThisCommand());
			rules.Add(new ToolbarButtonCommand());
			rules.Add(new ConfigureCommand());
			rules.Add(new HelpCommand());
			rules.Add(new DocumentMemberCommand());
			rules.Add(new ConfigurationCommand());
			rules.Add(new DocumentFileCommand());
			rules.Add(new DocumentTypeCommand());
			rules.Add(new MiscCommand());
			rules.Add(new HelpFileCommand());
			rules.Add(new ViewGeneratedXmlCommand());
			rules.Add(new CheckLatestVersionCommand());
			rules.Add(new SyncContentForceCommand());
			rules.Add(new SyncContentCommand());
			rules.Add(new FeedbackCommand());
			rules.Add(new SyncWindowCommand());
			rules.Add(new UnloadCommand());
			rules.Add(new LoadCommand());
		}

		public override void UnloadService()
		{
			if (rules != null)
			{
				// After this, Count reports 0 and Contains returns false until InitializeService
				// runs again.
				rules.Clear();
				rules = null;
			}
		}
	}
}
