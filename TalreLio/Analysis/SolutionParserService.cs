/*
 * Holds a per-file list of pending parse entries and drives parsing of the open solution through
 * it. Progress is reported to the status bar and output view, and the analysis and violation views
 * are refreshed as results arrive. ParseSolutionWithProgress is the outer entry point. It either
 * routes through ParseWithCollections to ParseAllEntries, or clears everything, parses the
 * solution tree and loads references itself. ParseAllEntries consumes the entries stored by
 * AddEntry and swaps in a fresh list filled by each entry's Accept. Collaborating services are
 * looked up from the shared service manager at call time rather than kept in fields.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

using TalreLio.Core.Services;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeObjectModel.Reflection;

using Services = TalreLio.Core.Services;
using ExceptionHandling = TalreLio.Core.ExceptionHandling;

namespace Analysis
{
	internal sealed class SolutionParserService : TalreLio.Parser.Services.ParserService
	{
		#region Consts

		/// <summary>
		/// Caption for the question that ParseSolutionWithProgress asks when the solution parse
		/// reports errors.
		/// </summary>
		private const string STR_PARSING_SOLUTION = "Parsing solution";
		/// <summary>
		/// Question text; a No answer makes ParseSolutionWithProgress return false before the
		/// analysis refresh and reference loading.
		/// </summary>
		private const string STR_ERROR_ASK_PROCEED = "Parsing completed with errors.\n" +
			"Do you want to proceed?";

		#endregion

		#region Fields

		/// <summary>
		/// Pending parse entries, stored by file name in AddEntry and read by name in GetEntry or
		/// by position in ParseAllEntries. ParseAllEntries replaces this instance after a
		/// successful run, and UnloadService sets it to null.
		/// </summary>
		private KeyedItemList m_parserInformations = new KeyedItemList();

		#endregion

		#region Properties

		/// <summary>
		/// Gets an integer indicating parserinformation count.
		/// </summary>
		public int ParseInformationCount
		{
			get
			{
				if(m_parserInformations != null)
				{
					return m_parserInformations.GetCount();
				}
				return 0;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Runs when the base clears parse information. It flags the analysis as an empty solution,
		/// re-registers the open solution's project entries with false as the second argument, and
		/// resets the violation grid. Each service that is not registered is skipped.
		/// </summary>
		protected override void OnParseInformationWasCleaned()
		{
			AnalyzeService analyzeService = Services.ServiceManager.Services.GetService(
				typeof(AnalyzeService)) as AnalyzeService;

			if(analyzeService != null)
			{
				analyzeService.IsEmptySolution = true;
			}

			IProjectService projectService = Services.ServiceManager.Services.GetService(
				typeof(IProjectService)) as IProjectService;

			if(projectService != null)
			{
				ISolution currentOpenSolution = projectService.CurrentOpenSolution;

				if(currentOpenSolution != null)
				{
					ProjectEntryRegistrar.RegisterSolution(currentOpenSolution, false);
				}
			}

			ViolationViewGridService violationViewGridService = Services.ServiceManager.Services.GetService(typeof(
				ViolationViewGridService)) as ViolationViewGridService;

			if(violationViewGridService != null)
			{
				violationViewGridService.ResetSolutionView();
			}
		}

		/// <summary>
		/// Returns false only when the solution parse fails and the user answers No; every other
		/// path returns true. The monitor may be null and, in the whole-solution branch, is
		/// advanced with TotalWorked once after parsing and once after references load.
		/// </summary>
		internal bool ParseSolutionWithProgress(ISolution solution, Languages languages, IDoubleProgressMonitor monitor, bool background)
		{
			// Parse the whole solution?
			bool parseAllSolution = ((IPropertyService)Services.ServiceManager.Services.GetService(
				typeof(IPropertyService))).GetProperty("ParseAllSolution", false);
			// With ParseAllSolution false, the existing entries are processed through the
			// collection filters as a manual parse, and no reference loading happens here.
			if(!parseAllSolution)
			{
				ParseWithCollections(languages, true, background);
			}
			else
			{
				#region Parse whole solution

				// Clear cache...
				m_parserInformations.Clear();

				// Clean the solutions parser informations
				Clear(false);

				// Parse the solution tree...
				if(!ParseSolution(solution, languages, monitor, true))
				{
					IMessageService messageService = (IMessageService)Services.ServiceManager.Services.GetService(
						typeof(IMessageService));

					// A No answer stops the method here; any other answer carries on as if parsing
					// had succeeded.
					if(messageService.AskExclamation(STR_ERROR_ASK_PROCEED,
						STR_PARSING_SOLUTION, MessageBoxButtons.YesNo) == DialogResult.No)
					{
						return false;
					}
				}

				if(monitor != null)
				{
					monitor.TotalWorked();
				}

				AnalyzeService analyzeService = (AnalyzeService)Services.ServiceManager.Services
					.GetService(typeof(AnalyzeService));
				analyzeService.Refresh();

				OutputViewService outputViewService = (OutputViewService)Services.ServiceManager.Services
					.GetService(typeof(OutputViewService));

				// Load solution references...
				outputViewService.AddRow("  Loading references...\n");

				#region Wait Dialog END

				// Loading references.
				IReferenceService referenceService = (IReferenceService) Services.ServiceManager.Services.
					GetService(typeof(IReferenceService));

				if(referenceService != null)
				{
					try
					{
						// The handler is attached only for the duration of the load, so each
						// loaded reference refreshes the analysis. The finally block detaches it
						// even when loading throws, and removal with a new delegate works because
						// delegates over the same instance method compare equal.
						referenceService.ReferenceLoaded += new EventHandler(OnReferenceServiceReferenceLoaded);

						// Loading the reference...
						referenceService.LoadSolutionReferences(solution, monitor, 
							new StatusTickEventArgs(StatusTickEventArgs.ThreadState.Pulse, 0));
					}
					finally
					{
						referenceService.ReferenceLoaded -= new EventHandler(OnReferenceServiceReferenceLoaded);
					}
				}

				if(monitor != null)
				{
					monitor.TotalWorked();
				}

				#endregion
				#endregion
			}

			// Summed over every project file of the current open solution, whichever branch ran;
			// two files of 120 and 80 lines log as #Lines: 200 after the solution name.
			int lines = 0;

			IProjectService projectService = (IProjectService)Services.ServiceManager.Services.GetService(typeof(IProjectService));
			if(projectService != null)
			{
				if(projectService.CurrentOpenSolution != null)
				{
					ProjectFileListDictionary allprFiles = projectService.CurrentOpenSolution.GetAllProjectFiles();

					if(allprFiles != null)
					{
						int count = allprFiles.Count;
						for(int total = 0; total < count; total++)
						{
							lines += allprFiles[total].Lines;
						}

						string informationLogger = "Parsed solution \"" + projectService.CurrentOpenSolution.Name +
							"\", #Lines: " + lines.ToString();

						ExceptionHandling.UnhandledExceptionManager.LogHandler(informationLogger);
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Parses the whole current open solution.
		/// </summary>
		internal void ParseWithProfileLanguages(bool mannualParse, bool background)
		{
			// Get parsing language
			Languages languages = Languages.CSharp;
			// Falls back to C# alone when no profile service is registered; otherwise the current
			// profile's languages are used.
			IProfileService profileService = Services.ServiceManager.Services.GetService(typeof(IProfileService)) as IProfileService;
			if(profileService != null)
			{
				languages = profileService.GetProfileLanguages(profileService.CurrentProfile);
			}

			this.ParseWithCollections(languages, mannualParse, background);
		}

		/// <summary>
		/// Parses the current open solution, by a specifig language...
		/// </summary>
		internal void ParseWithCollections(Languages languages, bool mannualParse, bool background)
		{
			// Both stay null when the violation grid is absent, and the as casts also give null
			// when the grid's collections are of another type; whatever results is passed on to
			// each entry's ApplyChange.
			FileCollection filter = null;
			ProjectCollection selectedProjects = null;

			ViolationViewGridService violationViewGridService = Services.ServiceManager.Services.GetService(
				typeof(ViolationViewGridService)) as ViolationViewGridService;

			if(violationViewGridService != null)
			{
				filter = violationViewGridService.Files as FileCollection;
				selectedProjects = violationViewGridService.Projects
					as ProjectCollection;
			}

			this.ParseAllEntries(languages, mannualParse, background, filter, selectedProjects);
		}

		/// <summary>
		/// Parses the current open solution, by a specifig language, 
		///		with extra filtering...
		/// </summary>
		internal void ParseAllEntries(Languages languages, bool mannualParse, bool background, 
			FileCollection filter, ProjectCollection selectedProjects)
		{
			IParserService	parserService = (IParserService)Services.ServiceManager.Services.GetService(
				typeof(IParserService));

			IProjectService projectService = (IProjectService)Services.ServiceManager.Services.GetService(
				typeof(IProjectService));

			IReferenceService referenceService = (IReferenceService)Services.ServiceManager.Services
				.GetService(typeof(IReferenceService));

			IStatusBarService statusBarService = (IStatusBarService)Services.ServiceManager.Services.
				GetService(typeof(IStatusBarService));

			OutputViewService outputViewService = (OutputViewService)Services.ServiceManager.Services
				.GetService(typeof(OutputViewService));

			AnalyzeService analyzeService = Services.ServiceManager.Services.GetService(
				typeof(AnalyzeService)) as AnalyzeService;

			// Once UnloadService has nulled the list nothing runs, not even the output banner or
			// the status reset.
			if(m_parserInformations != null)
			{
				ISolution solution = projectService.CurrentOpenSolution;

				if(mannualParse)
				{
					outputViewService.AddRow(string.Format(CultureInfo.CurrentCulture,
						"  ------ Parsing started: Solution: {0} ------\n",
						(solution == null) ? string.Empty : solution.Name));

					outputViewService.AddRow("  Parsing...");
				}
				try
				{
					// The count is read once. Each index is re-checked against the live count and
					// yields null past the end, because DoEvents inside the loops lets other
					// message handlers run in between.
					int total = m_parserInformations.GetCount();
					if(total > 0)
					{
						IDoubleProgressMonitor monitor = null;

						if(statusBarService != null)
						{
							monitor = statusBarService.ProgressMonitor;
						}
						// Accepted entries go into the fresh list, which replaces the field only
						// when the loops finish without throwing. In background mode no Accept
						// call touches it, so the replacement is the list just created.
						try
						{
							// Create a new collection...
							KeyedItemList parserInformations = new KeyedItemList();

							#region Manual parse

							// Manual parses make two passes over the same list. The first applies
							// only entries whose kind is Queued; the second, under the Loading
							// references label, applies non-null entries whose kind is not Queued
							// when reached. Skipped entries still advance the monitor.
							if(mannualParse)
							{
								// Progress monitor: Set progress...
								if(monitor != null)
								{
									monitor.BeginProgress("Parsing code...", total);
								}

								#region First iteration

								for(int total1 = 0; total1 < total; total1++)
								{
									PendingChange parserInformation = (total1 < m_parserInformations.GetCount()) ? 
										m_parserInformations[total1]: null;
									if(parserInformation != null)
									{
										if(parserInformation.GetKind() == JobState.Queued)
										{
											// Progress monitor: Report progress...
											if(monitor != null)
											{
												monitor.Worked(parserInformation.GetDisplayText(), total1);
												monitor.TotalWorked();
												System.Windows.Forms.Application.DoEvents();
											}

											// Parse...
											parserInformation.ApplyChange(languages, mannualParse, 
												filter, selectedProjects);

											// Background runs neither accept the result into the
											// new list nor refresh the analysis per entry.
											if(!background)
											{
												parserInformation.Accept(parserInformations);

												// Refresh the analyze service...
												if(analyzeService != null)
												{
													analyzeService.Refresh();
												}
											}
										}
										else
										{
											// Progress monitor: Report progress...
											if(monitor != null)
											{
												monitor.Worked(total1);
												System.Windows.Forms.Application.DoEvents();
											}
										}
									}
								}

								#endregion

								// Progress monitor: Set progress...
								if(monitor != null)
								{
									monitor.BeginProgress("Loading references...", total);
								}

								#region Second iteration

								for(int total2 = 0; total2 < total; total2++)
								{
									PendingChange parserInformation = (total2 < m_parserInformations.GetCount()) ?
										m_parserInformations[total2] : null;
									if(parserInformation != null && parserInformation.GetKind() != JobState.Queued)
									{
										// Progress monitor: Report progress...
										if(monitor != null)
										{
											monitor.Worked(parserInformation.GetDisplayText(), total2);
											monitor.TotalWorked();
											System.Windows.Forms.Application.DoEvents();
										}

										// Parse...
										parserInformation.ApplyChange(languages, mannualParse,
											filter, selectedProjects);

										if(!background)
										{
											parserInformation.Accept(parserInformations);

											// Refresh the analyze service...
											if(analyzeService != null)
											{
												analyzeService.Refresh();
											}
										}
									}
									else
									{
										// Progress monitor: Report progress...
										if(monitor != null)
										{
											monitor.Worked(total2);
											System.Windows.Forms.Application.DoEvents();
										}
									}
								}

								#endregion
							}

							#endregion
							#region Automatic parse

							else
							{
								// Automatic parses make one pass, apply every non-null entry
								// regardless of kind, and do not refresh the analysis per entry.
								for(int total1 = 0; total1 < total; total1++)
								{
									PendingChange parserInformation = (total1 < m_parserInformations.GetCount()) ?
										m_parserInformations[total1] : null;

									// Progress monitor: Report progress...
									if(monitor != null)
									{
										monitor.Worked(total1);
										monitor.TotalWorked();
										System.Windows.Forms.Application.DoEvents();
									}

									if(parserInformation != null)
									{
										// Parse...
										parserInformation.ApplyChange(languages, mannualParse,
											filter, selectedProjects);

										if(!background)
										{
											parserInformation.Accept(parserInformations);
										}
									}
								}
							}
							#endregion

							// Set new ParseInformations...
							m_parserInformations = parserInformations;
						}
						finally
						{
							#region Progress events

							// Closes the progress display even when an entry throws.
							if(monitor != null)
							{
								monitor.Done();
								System.Windows.Forms.Application.DoEvents();
							}

							#endregion
						}
					}
				}
				finally
				{
					if(mannualParse)
					{
						outputViewService.AddRow("\n\n");
						outputViewService.AddRow(string.Format(CultureInfo.CurrentCulture,
							"  ---------------------- Done ----------------------" +
							"\n\n  Parsing complete -- {0} errors\n\n", "0"));
					}

					// Remove the "parsing" text...
					if(statusBarService != null)
					{
						statusBarService.Message = "Ready";
					}

					// Runs at the end of every run while the list exists, including after an
					// exception, so the reference service is cleared each time.
					referenceService.Clear();
				}
			}
		}

		/// <summary>
		/// Returns null after UnloadService; lookup of an unknown name is left to the list's own
		/// indexer.
		/// </summary>
		internal PendingChange GetEntry(string fileName)
		{
			if(m_parserInformations != null)
			{
				return m_parserInformations[fileName];
			}

			return null;
		}

		/// <summary>
		/// Stores the entry under its file name. For an entry whose kind is not Queued the
		/// violation grid is reset at once; queued entries leave the grid as it is.
		/// </summary>
		internal void AddEntry(string fileName, PendingChange parserInformation)
		{
			m_parserInformations.Add(fileName, parserInformation);

			if(parserInformation.GetKind() != JobState.Queued)
			{
				ViolationViewGridService violationViewGridService = Services.ServiceManager.Services.GetService(
					typeof(ViolationViewGridService)) as ViolationViewGridService;

				if(violationViewGridService != null)
				{
					violationViewGridService.ResetSolutionView();
				}
			}
		}

		/// <summary>
		/// Cleans the solutions parser info list.
		/// </summary>
		internal void ClearParseInformation()
		{
			if(m_parserInformations != null)
			{
				m_parserInformations.Clear();
			}
		}

		/// <summary>
		/// Attached only while ParseSolutionWithProgress loads references; refreshes the analysis
		/// after each ReferenceLoaded event.
		/// </summary>
		private void OnReferenceServiceReferenceLoaded(object sender, EventArgs e)
		{
			// Refresh the analyze service...
			AnalyzeService analyzeService = Services.ServiceManager.Services.GetService(
				typeof(AnalyzeService)) as AnalyzeService;

			if(analyzeService != null)
			{
				analyzeService.Refresh();
			}
		}

		public override void InitializeService()
		{
			base.InitializeService();
		}

		/// <summary>
		/// Clears and then drops the list, so afterwards the count reads 0, GetEntry returns null
		/// and ParseAllEntries does nothing.
		/// </summary>
		public override void UnloadService()
		{
			// Unload service...
			this.ClearParseInformation();
			m_parserInformations = null;

			// Base...
			base.UnloadService();
		}

		/// <summary>
		/// Walks the parser's classes. For a class with declared base types but an empty, non-null
		/// base-class list, it asks the parser service to rebuild base types and members. Case
		/// sensitivity comes from the first declaration's project and is true when that declaration
		/// has no unit.
		/// </summary>
		private static void UpdateInterfaceMethodBaseTypes()
		{
			IParserService parserService = (IParserService)Services.ServiceManager.Services.GetService(
				typeof(IParserService));

			ClassListDictionary classes = parserService.Classes;
			if(classes != null)
			{
				int total = classes.Count;

				for(int i = 0; i < total; i++)
				{
					IClassInterface insp = classes[i];
					if(insp != null)
					{
						if(insp.TypeDeclarations != null && insp.TypeDeclarations.Count > 0)
						{
							ITypeDeclaration typeDecl;
							typeDecl = insp.TypeDeclarations.FirstDeclaration;

							bool isCaseSensitive = (typeDecl.Unit != null) ?
								typeDecl.Unit.Project.CaseSensitive : true;

							// Update all base types for the all methods and attributes in the class...
							if(insp.BaseTypes != null && insp.BaseTypes.Count > 0)
							{
								if(insp.BaseClasses != null && insp.BaseClasses.Count == 0)
								{
									// Indicating that no basetypes was found...
									if(insp.BaseTypes.Count == 0 || insp.BaseClasses.Count > 0)
									{
										// No memebr inheritance to handle...
										return;
									}

									parserService.UpdateClassInterfaceBaseTypesAndMembers(
										insp, isCaseSensitive, true);
								}
							}
						}
					}
				}
			}
		}

		#endregion
	}
}
