/*
 * Keeps the add-in's command objects in one collection and looks them up by numeric id. The
 * collection exists only between InitializeService and UnloadService. Count and Contains report an
 * empty service when it is absent, while FindItem and GetItem require InitializeService to have
 * run.
 */
namespace DocumentationMaintenance {
	using System;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using TalreLio.Core.ExceptionHandling;
	using TalreLio.Core.Services;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.LorvoLor;
	using TalreLio.GhostDoc;
	using TalreLio.GhostDoc.Gui;
	using TalreLio.GhostDoc.Package;
	using TalreLio.Core.Services;

	/// <summary>
	/// Declares Item as the default member that reflection and late-bound callers use for indexed
	/// access; GetItem supplies the id lookup.
	/// </summary>
	[DefaultMember("Item")]
	class RuleService : AbstractService {

		/// <summary>
		/// Null before InitializeService and again after UnloadService, so every method that
		/// touches it depends on that order.
		/// </summary>
		CommandCollection commands;
		
		public RuleService() {
		}
				
		/// <summary>
		/// Returns 0 when the collection is absent, so callers can ask for the count before
		/// initialisation.
		/// </summary>
		public int Count() {
		
			if(commands != null) {
				return commands.Count();
			}
			
			return 0;
		}
		
		/// <summary>
		/// Gives false rather than failing when the service has not been initialised or has been
		/// unloaded.
		/// </summary>
		public bool Contains(uint a) {
		
			if(commands != null) {
				return commands.ContainsId(a);
			}
			
			return false;
		}
		
		/// <summary>
		/// ContainsId is checked before FindById, so an unknown id returns null; the collection
		/// itself must already exist.
		/// </summary>
		public AddinAbstractCommand FindItem(uint a) {
		
			if(commands.ContainsId(a)) {
				return commands.FindById(a);
			}
			
			return null;
		}
		
		/// <summary>
		/// Performs the same id lookup as FindItem, with null for ids that are not registered.
		/// </summary>
		[SpecialName]
		public AddinAbstractCommand GetItem(uint a) {
	
			if(commands.ContainsId(a)) {
				return commands.FindById(a);
			}
			
			return null;
		}
		
		/// <summary>
		/// Builds a fresh collection on every call, replacing any earlier one, then registers 54
		/// command instances, one per line below.
		/// </summary>
		public override void InitializeService() {
			
			commands = new CommandCollection();
					
				commands.Add(new DocumentThisCommand());
				commands.Add(new HelpDefaultsCommand());
				commands.Add(new ConfigurationDialogCommand());
				commands.Add(new HelpCommand());
				commands.Add(new AddInCommandStub());
				commands.Add(new ConfigurationDialogCommand2());
				commands.Add(new DocumentFileCommand());
				commands.Add(new DocumentTypeCommandImplementation());
				commands.Add(new AboutCommand());
				commands.Add(new OpenFolderCommand());
				commands.Add(new OpenApplicationFolderCommand());
				commands.Add(new EnterRegistrationCodeCommand());
				commands.Add(new SpellCheckCommand());
				commands.Add(new ContextHelpCommand());
				commands.Add(new SpellCheckProjectCommand());
				commands.Add(new IndexHelpCommand());
				commands.Add(new CheckDocumentFilesCommand());
				commands.Add(new CheckSolutionFilesCommand());
				commands.Add(new SearchHelpCommand());
				commands.Add(new SpellCheckToggleCommand());
				commands.Add(new ToolWindowCommand());
				commands.Add(new AddToUserDictionaryCommand());
				commands.Add(new AddToSolutionDictionaryCommand());
				commands.Add(new AddToIgnoreFilesCommand());
				commands.Add(new AddToIgnoreExtensionsCommand());
				commands.Add(new SmartTagDropMenuCommand());
				commands.Add(new GenerateHelpFileToFolderCommand());
				commands.Add(new ShowAllCommentsCommand());
				commands.Add(new HideAllCommentsCommand());
				commands.Add(new ToggleEditorHintsCommand());
				commands.Add(new MarkEditedCommand());
				commands.Add(new RealtimePreviewCommand());
				commands.Add(new DocumentHeaderCommand());
				commands.Add(new DocumentProjectCommand());
				commands.Add(new DocumentAllCheckedOutFilesCommand());
				commands.Add(new WysiwygCommand());
				commands.Add(new DocumentMemberCommand());
				commands.Add(new FindMissingDocumentationCommand());
				commands.Add(new SyncWithMemberSignatureCommand());
				commands.Add(new GenerateHelpFileCommand());
				commands.Add(new ViewGeneratedXmlCommand());
				commands.Add(new CheckLatestVersionCommand());
				commands.Add(new SyncContentCommand());
				commands.Add(new SyncContentCommand2());
				commands.Add(new FeedbackCommand());
				commands.Add(new RemoveDefaultCommentsCommand());
				commands.Add(new UnloadAddInCommand());
				commands.Add(new LoadCommand());
				commands.Add(new OpenTutorialCommand());
				commands.Add(new TutorialsCommand());
				commands.Add(new ReleaseNotesCommand());
				commands.Add(new SupportLinkCommand());
				commands.Add(new BugReportCommand());
				commands.Add(new RuleConfigurationCommand());
		}
		/// <summary>
		/// Clears the collection before dropping the reference. Count and Contains then report
		/// empty again, and a second call does nothing.
		/// </summary>
		public override void UnloadService() {
		
			if(commands != null) {
				commands.Clear();
				commands = null;
			}
		}
	}
}
