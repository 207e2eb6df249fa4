/*
 * Runs a full code analysis over a solution and reports the violations it finds, both for the
 * interactive UI and for batch runs. RunAnalysis loads any deferred projects, then parses the
 * solution. It then analyzes the environment, assemblies and namespaces, and after that each
 * project in sorted order, so that rule checks accumulate into the shared violations field and
 * violationCount. The isAnalyzing flag keeps a second run from starting while one is in progress.
 * Nested finally blocks make sure post-analysis reporting and state reset still run after a cancel
 * or an early return. The small properties expose the flags that this run sets and clears.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime;

using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.Win32;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;

namespace Analysis
{
	/// <summary>
	/// Analyze service class.
	/// </summary>
	#region CLASS : AnalyzeService

	internal sealed partial class AnalyzeService : 
		AbstractService,
		IAnalyzeService
	{
		#region PUBLIC METHODS
		
		/// <summary>
		/// Gets total violations.
		/// </summary>
		public int TotalViolations
		{
			get
			{
				// Adds the count of the Violations property to the count of the violations field,
				// and a null collection counts as zero; for example, 3 and 5 give 8, and 3 with a
				// null field gives 3.
				int totalCount = 0;

				if( this.Violations != null )
				{
					totalCount = this.Violations.Count;
				}

				if( this.violations != null )
				{
					totalCount += this.violations.Count;
				}

				return totalCount;
			}
		}

		/// <value>
		/// Empty solution flag.
		/// No matter of classes existentce, empty solution
		/// considered to be solution that doesnt have any code
		/// on it. This method considers solution empty if there is
		/// not project files on it, or all projects doesnt contains
		/// any code element (class, namespace, event, etc).
		/// </value>
		/// <summary>
		/// Indicates either solution is empty or not.
		/// </summary>
		public bool IsEmptySolution
		{
			// The ShowMemoryPrompt flag acts as an override, and RunAnalysis sets it back to false
			// at the start of every run. Without a parser service the getter reports false. With a
			// parser service, any class, enum or delegate makes it false. Otherwise it scans every
			// project file and reports true only if none has tags, script variables or script
			// functions.
			get
			{
				// solution explicitly marked as empty
				if( this.ShowMemoryPrompt == true )
				{
					return true;
				}

								
				// check if solution has any classes, enums, delegates.
				if( this.parserService != null )
				{
					if( (this.parserService.Classes != null && this.parserService.Classes.Count != 0) ||
						(this.parserService.Enums != null && this.parserService.Enums.Count != 0 ) ||
						(this.parserService.Delegates != null && this.parserService.Delegates.Count != 0 )
						)
					{
						// solution is not empty
						return false;
					}
					else
					{
						// no class, enum, delegate found
						if( this.solution != null )
						{
							// This fallback runs only when the parser found no classes, enums or
							// delegates, for example in solutions made up only of tagged or
							// scripted files.
							ProjectListDictionary projects = this.solution.Projects;
							if( projects != null )
							{
								for( int i = 0, count = projects.Count; i < count; ++i )
								{	
									IProject project = projects[i];
									if( project != null )
									{
										// project files
										if( project.ProjectFiles != null )
										{
											for( int j = 0, cnt = project.ProjectFiles.Count; j < cnt; ++j )
											{
												IProjectFile projectFile = project.ProjectFiles[j];
												if( projectFile != null )
												{
													// project file tags
													if( projectFile.Tags != null )
													{
														if( projectFile.Tags.Count > 0 )
														{
															// A single project file with content is enough to
															// treat the solution as non-empty, so the scan stops
															// at the first match.
															return false;
														}
													}

													// project file script
													if( projectFile.Script != null )
													{
														// variables
														if( projectFile.Script.Variables != null )
														{
															if( projectFile.Script.Variables.Count > 0 )
															{
																return false;
															}
														}

														// functions
														if( projectFile.Script.Functions != null )
														{
															if( projectFile.Script.Functions.Count > 0 )
															{
																return false;
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
						
						// This point is reached when the solution or its project list is null, or
						// when no file held tags, variables or functions.
						return true;
					}
				}
								
				// Without a parser service the solution cannot be inspected, so it is reported as
				// not empty.
				return false;
			}
			set
			{
				// Setting true forces IsEmptySolution to report empty whatever the parser holds,
				// until the next RunAnalysis clears the flag.
				this.ShowMemoryPrompt = value;
			}
		}

		/// <summary>
		/// Indicates whether project loading is skipped.
		/// </summary>
		public bool SkipProjectLoading
		{
			get
			{
				// Backed by the isCancelled field; RunAnalysis does not read this flag when it
				// decides whether to load deferred projects.
				return this.isCancelled;
			}
			set
			{
				this.isCancelled = value;
			}
		}

		/// <summary>
		/// Indicates whether report is loaded.
		/// </summary>
		public bool ReportLoaded
		{
			get
			{
				// RunAnalysis clears this flag at the start of each run, before the report is
				// rebuilt.
				return this.reportLoaded;
			}			
			set
			{
				this.reportLoaded = value;				
			}
		}

		/// <value>
		/// Indicates whether analysis is in progress or not.
		/// </value>
		/// <summary>
		/// Gets is analysis is in progress flag.
		/// </summary>
		public bool IsAnalyzing
		{
			get
			{
				return this.isAnalyzing;
			}
			set
			{
				// Setting this to true from outside makes RunAnalysis return null at once, because
				// that flag is its re-entry guard; RunAnalysis's outer finally sets it back to
				// false.
				this.isAnalyzing = value;
			}
		}

		/// <summary>
		/// Initialize service.
		/// </summary>
		public override void InitializeService()
		{
			base.InitializeService ();
			
			IProfileService profileService = (IProfileService) ServiceManager.Services.GetService(typeof(IProfileService));
			// The profile service is cast and used without a null check, so it must be registered
			// before this service is initialized; each change of profile index then invokes
			// OnIdleInvoke.
			profileService.IRProfileIndexChanged += new EventHandler(OnIdleInvoke);
		}

		/// <summary>
		/// Clears all analysis items.
		/// </summary>
		public void Clear()
		{
			// Passes true so that everything ResetState clears is wiped, the same call RunAnalysis
			// makes before it analyzes.
			this.ResetState( true );
		}

		/// <summary>
		/// Analyzes solution.
		/// </summary>
		/// <param name="solution">Solution for analyzing.</param>
		public void AnalyzeSolution( ISolution solution )
		{
			// Both stay null when no grid service is registered, and they are then passed into the
			// options as null.
			FileCollection files				= null;			
			ProjectCollection projects			= null;
			
			ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(
				typeof(ViolationViewGridService));
			if( gridService != null )
			{
				files = gridService.Files as FileCollection;
				projects = gridService.Projects as ProjectCollection;
			}
			
			// Always runs in interactive mode, and the returned collection is not used, because
			// the results reach the grid and error list inside RunAnalysis.
			RulesCollection violations			= this.RunAnalysis(solution, false, 
				new AnalysisOptions( null, null, files, projects, 0, false ) );
		}

		/// <summary>
		/// Analyzes solution that is loaded on deffered state.
		/// </summary>
		/// <param name="solution">Solution for analyzing.</param>
		public RulesCollection RunAnalysis( ISolution solution, 
			bool isBatchMode, AnalysisOptions parameters )
		{
			// The duration is cleared and the timer is started before the re-entry check, so a
			// rejected call still resets the empty-solution override and the duration.
			this.ShowMemoryPrompt = false;
			this.analysisDuration = 0;
			
			PerformanceTimer timerService = new PerformanceTimer();
			timerService.StartTime();

			// analysis is already in progress
			if( this.isAnalyzing == true )
			{
				// A rejected call returns null without touching the running analysis, so callers
				// must handle a null result.
				return null;
			}

			if( isBatchMode == false )
			{
				this.ClearErrorList2();
			}
			
			// first try to load all projects using current batch mode status
			// since this method is general that is used from GUI or Command line
			if( isBatchMode == false )
			{
				#region LOAD PROJECTS
				
				// Deferred projects are collected first and then loaded in a single call, so that
				// parsing later sees every project in its loaded form; batch mode skips this step.
				List<IProject> projectsList			= new List<IProject>();
				ProjectListDictionary projects1		= solution.Projects;

				// build list of projects that was loaded on deffered state
				for( int i = 0; i < projects1.Count; ++i )
				{	
					IProject project = projects1[i];
					if( project.IsInDeferredState == true )
					{
						// add to loader scan folder
						projectsList.Add( project );
					}
				}

				// stuff for debugging
				UnhandledExceptionManager.LogHandler(
				    "AnalyzeSolution->EnsureProjectsAreLoadedHelper : " + projectsList.Count.ToString()
				    );
				
				// load all projects in one go
				LSLUtility.EnsureProjectsAreLoadedHelper( projectsList );
				#endregion
			}
			
			// The re-entry guard is set only after the deferred loading, so a second call made
			// during loading would not yet be rejected.
			this.isAnalyzing		= true;
			this.reportLoaded		= false;

			// stop instant review workers
			InstantReviewWorkersPool.Instance.Shutdown();
			
			this.PrepareAnalysis( isBatchMode );
			AnalyzeFilesPanel analyzePanel					= null;	
			ViolationViewGridService gridService			= (ViolationViewGridService) ServiceManager.Services.GetService( 
				typeof(ViolationViewGridService) );

			#region PREPARE ANALYSIS PANEL

			if( this.ShouldShowViolations() == true )
			{
				if( gridService != null )
				{
					if( gridService.SolutionView() != null )
					{
						try
						{
							// The analysis panel is found by walking three Parent levels up from
							// the solution view. The "as" cast gives null if that ancestor is not
							// an AnalyzeFilesPanel, and a null parent on the way throws
							// NullReferenceException, which is logged below and leaves the panel
							// null.
							analyzePanel = gridService.SolutionView().Parent.Parent.Parent as AnalyzeFilesPanel;
						}
						catch( Exception exc )
						{
							IHandledExceptionService handledExceptionService = (IHandledExceptionService) ServiceManager.Services.GetService( 
								typeof(IHandledExceptionService) );
							if( handledExceptionService != null )
							{
								handledExceptionService.LogExceptionHandler( exc );
							}
						}
					}
				}

				if( isBatchMode == false && analyzePanel != null )
				{
					// The tab layout is refreshed only in the Rules, ExcludedRules, Files and
					// Projects scopes, while the progress form is shown in every scope.
					if( gridService.CurrentScope() == ViolationViewGridService.ViewScope.Rules ||
						gridService.CurrentScope() == ViolationViewGridService.ViewScope.ExcludedRules ||
						gridService.CurrentScope() == ViolationViewGridService.ViewScope.Files ||
						gridService.CurrentScope() == ViolationViewGridService.ViewScope.Projects )
					{
						analyzePanel.RefreshTabLayout();
					}

					analyzePanel.ShowProgressForm();
				}                
			}
			#endregion

			// start
			this.ResetRules();

			// This outer try guarantees that the finally block resets isAnalyzing and the
			// exception-dialog flag, even on the early return after a cancelled parse or when a
			// batch-mode exception is rethrown.
			try
			{
				#region ANALYZE PROCESS

				// dont show retry/abort/skip dialog while analyzing
				UnhandledExceptionManager.DontShowExceptionCheckBoxVisible = true;
				
				// clear error list, tasks, output
				this.ResetState( true, isBatchMode );
						
				// set local variables
				this.solution			= solution;
				// The property service is cast without a null check. The same instance is used
				// again in the inner finally to switch output placement back off.
				IPropertyService propertyService	= (IPropertyService) ServiceManager.Services.GetService( typeof(IPropertyService) );
				propertyService.SetProperty( "PlaceMessagesToOutputWindow", true.ToString() );
				
				// log level
				string logDetails			= propertyService.GetProperty( "LogDetails", "" );

				
				// default applies on new instalations
				if( logDetails == "" )
				{
    				// The default "basic" is stored, but the local value stays empty, so on a
    				// first run advanced logging is off.
    				propertyService.SetProperty( "LogDetails", "basic" );
				}
				
				// sanitize data
				if( logDetails != null )
				{
					if( logDetails.Length > 0 )
					{
						// The value is lowercased so that the comparison below ignores case; for
						// example, "Advanced" turns on exception logging, while "basic" or an
						// empty value turns it off.
						logDetails	= logDetails.ToLower();
					}
				}

				// set log level
				this.LogUnhandledExceptions	= logDetails == "advanced";

				try
				{
					try
					{
						if( isBatchMode == false )
						{
							// Batch runs do not take the status bar monitor here, so they use
							// whatever progressMonitor already holds, and every progress call
							// below checks it for null.
							this.progressMonitor	= this.statusBarService.ProgressMonitor;
						}

						#region ANALYSIS PROCESS
						if( isBatchMode == false )
						{		
							if( this.ShouldShowViolations() == true )
							{
								gridService.RefreshSolutionView();

								// Clears the session's current rule, so that no rule selection
								// from the previous run is carried into the new results.
								SessionService sessionService = (SessionService) ServiceManager.Services.GetService( typeof(SessionService) );
								if( sessionService.GetSession() != null )
								{
									sessionService.GetSession().SetRule( null );
								}
							}
						}
						if( this.solution != null )
						{	
							// clear output window
							if( this.outputView != null && isBatchMode == false )
							{
								this.outputView.Clear();
							}
							
							SolutionParserService solutionParserService	= (SolutionParserService) ServiceManager.Services.GetService(typeof(SolutionParserService));
							// Disposes the cached base-class data before parsing; the same call is
							// repeated after analysis to release what this run built.
							solutionParserService.DisposeClassBaseClasses();
					
							#region PROGRESS SERVICE
							if( this.progressMonitor != null )
							{
								// Starts the overall progress with the step count from
								// CalculateProgressSteps. TotalWorked is then called after
								// parsing, after the environment step, after the namespaces, once
								// for each project (excluded ones included) and once in
								// post-processing.
								this.progressMonitor.TotalBeginProgress( this.CalculateProgressSteps() );
							}
							#endregion
						
							#region PROGRESS FORM
							if( isBatchMode == false && analyzePanel != null )
							{
								analyzePanel.SetProgressFormVisible( true );
								// Pumps the message queue so that the progress form can paint
								// before the long parse blocks the UI thread.
								System.Windows.Forms.Application.DoEvents();
							}

							if( isBatchMode == false && analyzePanel != null )
							{
								analyzePanel.EnableProgressCancel();
								this.Refresh();
							}
							#endregion					

							this.CheckStyleCopPrompt( isBatchMode );
							
							Languages profileLanguages	= default(Languages);
							
							#region STORE PROFILE LANGUAGES
							IProfileService profileService = (IProfileService) ServiceManager.Services.GetService(typeof(IProfileService));
							if( profileService != null )
							{					
								// The languages of the current profile restrict what the parser
								// reads and are passed on to every project analysis; they keep the
								// default value when there is no profile service.
								profileLanguages = profileService.GetProfileLanguages( profileService.CurrentProfile );
							}
							#endregion

							#region START ANALYSIS
							
							#region PARSE SOLUTION
							bool parseSucceeded = solutionParserService.
								ParseSolutionWithProgress( this.solution, profileLanguages, 
								this.progressMonitor, isBatchMode);
							
							// Returning here still runs the inner finally, so rule and plugin
							// AfterAnalyze calls, report preparation and the outer cleanup all
							// execute. The grid cleanup after the try does not run.
							if( parseSucceeded == false )
							{
								// break on user request
								return null;
							}
							
							// The parameters must not be null, because ExcludeRules is read here
							// with no check.
							this.ruleService.BeforeAnalyze( parameters.ExcludeRules );
							
							System.Windows.Forms.Application.DoEvents();
							
							// increase progress monitor value
							if( this.progressMonitor != null )
							{
								this.progressMonitor.TotalWorked();
							}
							#endregion

							#region NAMESPACE ANALYSIS
							if (isBatchMode == false)
							{
								// The environment analysis is an interactive-only step, but the
								// progress step below advances in both modes.
								this.AnalyzeEnvironment();
							}

							// increase progress monitor value
							if( this.progressMonitor != null )
							{
								this.progressMonitor.TotalWorked();
							}
								
							if( this.outputView != null )
							{
								this.outputView.AddRow("\n  Analyzing namespaces...\n"  );
							}
							
							// analyze assemblies		
							this.AnalyzeSolution2( solution ); 
							
							// get all namespaces
							NamespaceListDictionary namespaces = this.parserService.Namespaces;
							
							// get total steps
							int namespacesCount			= 0;
							if( namespaces != null )
							{
								namespacesCount			= namespaces.Count;
							}

							if( this.progressMonitor != null)
							{
								// begin namespace analysis
								this.progressMonitor.BeginProgress( "Analyzing namespaces...", namespacesCount );
							}
							
							// loop all namespaces
							for (int j = 0; j < namespacesCount; j++)
							{
								// get current namespace
								INamespace currentNamespace		= namespaces[j];
								
								if( currentNamespace != null )
								{	
									// has projects?
									if( currentNamespace.Projects != null )
									{
										// more then one project
										if( currentNamespace.Projects.Count > 0 )
										{	
											if( this.progressMonitor != null )
											{
												// The parser's global namespace is labelled "global"
												// in the progress text; any other namespace shows
												// its own name, and the loop index j is passed as
												// the progress position.
												this.progressMonitor.Worked( "Namespace \"" + 
													(currentNamespace.Name != null && currentNamespace.Name == solutionParserService.GlobalNamespace  ?  
													"global" : currentNamespace.Name) +
													"\"", j );
											}

											#region ASP NET COMPATBILITE (ASPX files dont have namespaces)
											// Namespaces whose fully qualified name is "ASP" are
											// still counted in progress but are not analyzed.
											bool isAsp = currentNamespace.FullyQualifiedName == "ASP";

											if( isAsp == false )
											{
												// set as current namespace
												this.AnalyzeNamespace( currentNamespace );
											}
											#endregion

										}								
									}
								}
							}
						
							// finish namespace - assembly - location analysis
							if( this.progressMonitor != null )
							{
								this.progressMonitor.Done();				
								this.progressMonitor.TotalWorked();
							}

							// calculate errors, warnings
							if( this.violations != null )
							{
								// Adds the namespace-phase result to the running count; the outer
								// finally resets violationCount to 0, so each run starts counting
								// from zero.
								this.violationCount		+= this.violations.Count;
							}

							if( this.outputView != null )
							{
								int currentProjectRulesCount	= 0;

								if( this.violations != null )
								{
									currentProjectRulesCount	= this.violations.Count;
								}
								
								string rows = string.Format( "  Namespace analysis complete --  {0} violations\n\n", currentProjectRulesCount );
								// Singular wording is used for exactly one violation; for example,
								// 1 gives "1 violation", and 0 or 2 keep "violations".
								if( currentProjectRulesCount == 1 )
								{
									rows = rows.Replace( "violations", "violation" );
								}
								this.outputView.AddRow( rows );
							}
							#endregion
		                    
							#region PROJECT ANALYSIS
							// get projects
							ProjectListDictionary analyzableProjects		= this.solution.Projects;
							// Projects are analyzed in the order that Sort leaves in the
							// solution's project list.
							analyzableProjects.Sort();
							
							// loop projects					
							if( analyzableProjects != null )
							{						
								// get project count
								int projectsCount = analyzableProjects.Count;

								if(this.LogUnhandledExceptions == true)
								{
									this.LogUnhandledException("Solution projects analysis: " + projectsCount.ToString());
								}
								
								// loop all projects
								for( int i = 0; i < projectsCount; ++i )
								{
									#region LOG INFO
									// increase progress monitor value
									if( this.progressMonitor != null )
									{
										// Progress is advanced before the exclusion check, so a
										// skipped project still uses up its step and the total
										// still reaches the end.
										this.progressMonitor.TotalWorked();
									}
									#endregion
									
									// no need for projects excluding if
									// isBatchMode flag is disabled				
									if( isBatchMode == true )
									{
										// exclude projects
										if( parameters.ExcludeProjects != null )
										{
											// Project exclusion applies only in batch mode, and
											// interactive runs analyze every project.
											if( ContainsProject( analyzableProjects[i],
												parameters.ExcludeProjects) == true )
											{
												// skip project
												if(this.LogUnhandledExceptions == true)
												{
													this.LogUnhandledException( string.Format( CultureInfo.InvariantCulture, "Solution project \"{0}\" is excluded from analysis.",
														analyzableProjects[i].Name) );
												}

												continue;
											}
										}
									}
									
									#region PROJECT ANALYSIS FILES

									// A false result means the user cancelled, so the remaining
									// projects are not analyzed and the partial results still go
									// to reporting.
									if(this.AnalyzeProject2(
										analyzableProjects[i], 
										parameters,
										profileLanguages ) == false)
									{
										// stop analyze process on user canceled action						 
										break;
									}
									#endregion
								}
							}
							#endregion
								
							#endregion
						} // project exist
						#endregion
						
						#region HANLDE EXCEPTIONS
					}// try
					catch( System.ComponentModel.WarningException )
					{								
						// finish namespace - assembly - location analysis
						if( this.progressMonitor != null )
						{
							// A WarningException is treated as a user cancel. It ends the current
							// progress and notes the cancel in the output, and then
							// post-processing reports whatever was collected.
							this.progressMonitor.Done();
						}

						System.Windows.Forms.Application.DoEvents();

						if( this.outputView != null )
						{
							this.outputView.AddRow("\n\n  Analysis was cancelled by user\n"  );
						}
					}
					#endregion
				}
				finally
				{
					#region SET STATISTICS
					// set timer
					this.analysisDuration					= timerService.GetTime();

					#endregion
				
					#region POST ANALYSIS RESERVED
					try
					{	
						// execute after analyze relative methods
						this.ruleService.AfterAnalyze();
						
						// notify plugins that analysis is complete
						this.pluginService.AfterAnalyze();			
						
						// increase progress monitor value
						if( this.progressMonitor != null )
						{
							this.progressMonitor.TotalWorked();						
							this.progressMonitor.BeginProgress("Preparing report...", 1);
						}

						// Reverses the setting made at the start, so that messages go back to
						// their usual placement after analysis.
						propertyService.SetProperty( "PlaceMessagesToOutputWindow", false.ToString() );
					    
						SolutionParserService solutionParserService2	= (SolutionParserService) ServiceManager.Services.GetService(typeof(SolutionParserService));
						solutionParserService2.DisposeClassBaseClasses();

						// The memory reservation is held only while the violations are handed to
						// the grid; an exception thrown here falls into the catch below.
						using( MemoryFailPoint memPoint	= MemoryReservation.Reserve( 10 ) )
						{
							#region ADD RULES FOR REPORTING
						
							if( this.violations != null )
							{
								if( this.ShouldShowViolations() == true && gridService != null && this.progressMonitor != null )
								{
									#region NOTIFY

									// name
									String rulesOpened = "Preparing violation report...";
							
									// set status
									if( this.violationCount > 1 )
									{
										// The status text depends on the count: above 1 it uses
										// the formatted plural, exactly 1 uses the singular text,
										// and 0 keeps "Preparing violation report...".
										rulesOpened = string.Format( CultureInfo.InvariantCulture, "Loading Report of {0} violations...", this.violationCount.ToString() );
									}
									else if( this.violationCount == 1 )
									{
										rulesOpened = "Loading Report of 1 violation...";
									}	
						
									this.progressMonitor.Worked( rulesOpened, 1 );	
									#endregion

									#region ADD RULES FOR REPORTING

									// detach current data of the solution view
									if( gridService.SolutionView() != null )
									{
										// The summary is detached before the grid receives the new
										// rules, so that the view does not show old data while the
										// grid reloads.
										gridService.SolutionView().UpdateSummary( null, false );
									}
								
									gridService.SetRules( this.violations );
									gridService.NotifySolutionChanged();
									gridService.ClearCurrentView();
								
									if( isBatchMode == false )
									{
										this.InvokeCommandHandler();
									}
								
									#endregion
								
								}
							}					
							#endregion
						}

						// Starts from the raw accumulated count. Interactive runs replace it with
						// the number of rules the grid now holds, and batch runs replace it with
						// the filtered count.
						int currentTotalViolations		= this.violationCount;
						if( isBatchMode == false )
						{
							if( this.ShouldShowViolations() == true && gridService != null && gridService.CurrentSolutionRules() != null )
							{
								currentTotalViolations	= gridService.CurrentSolutionRules().Count;
							}
						}					
					
						if( isBatchMode == true )
						{
							#region PREPARE BATCH MODE DATA

							// Applies the batch exclusions and the severity threshold. For
							// example, 40 violations with 5 excluded give 35, which becomes both
							// the reported total and the returned collection.
							RulesCollection batchRules = 
								ExclusionFilter.FilterRules(
								this.violations, parameters.ExcludeViolations, parameters.ExcludeRules, parameters.ExcludeFiles, parameters.ExcludeProjects,
								parameters.SeverityThresholdValue );

							// adjust total violations
							if( batchRules != null )
							{
								currentTotalViolations = batchRules.Count;

								// adjust rules also
								this.violations = batchRules;
							}
							#endregion
						}
					
						// post analysis
						this.ReportSummary(this.violationCount, 
							currentTotalViolations, 
							this.pendingCount, this.pendingCount);				
					
						// Only interactive runs fill the error list, with the same collection that
						// was handed to the grid.
						if( this.violations != null && isBatchMode == false )
						{
							this.DisplayViolationsInErrorList( this.violations );
						}
						
					} // main finally
					catch( Exception exc )
					{
						UnhandledExceptionManager.LogExceptionHandler( exc );

						// Batch callers get the exception. Interactive runs only log it so that
						// the progress form and monitor can still be closed below.
						if( isBatchMode == true )
						{
							// propogate exception for batch mode
							throw exc;
						}
					}

					if( isBatchMode == false && analyzePanel != null )
					{
						analyzePanel.ReleaseProgressForm( true );
					}
				
					if(this.progressMonitor != null)
					{
						this.progressMonitor.Done();
						this.progressMonitor.TotalDone();
					}
					#endregion
				}
				#endregion
			}
			finally
			{
				// Turns the retry, abort and skip exception dialog back on, which was suppressed
				// for the length of the analysis.
				UnhandledExceptionManager.DontShowExceptionCheckBoxVisible = false;

				IStatisticsService statisticsService = (IStatisticsService) ServiceManager.Services.GetService( typeof(IStatisticsService) );
				if( statisticsService != null )
				{
					statisticsService.SendStatistics();
				}

				// Clearing the count and the flag here allows the next RunAnalysis call to start
				// fresh, whatever way this run ended.
				this.violationCount		= 0;
				this.isAnalyzing		= false;
				this.ReleaseAnalysis();

				UnhandledExceptionManager.LogHandler(
					"Analyzed solution \"" + solution.Name + "\", #Lines: " + this.totalLines.ToString()
					);
			}
			
			// this is general call: reset activity
			if( isBatchMode == false)
			{
				// This is reached only when the try finished without returning early, so a
				// cancelled parse leaves the grid's pending rules in place.
				gridService.ClearPendingRules();
				
				gridService.DumpRulesToLog();
			}
			
			// Returns the violations field, which in batch mode has already been replaced by the
			// filtered collection.
			return this.violations;
		}
						
		#endregion

	}
	
	#endregion
}
