/*
 * Generates XML documentation comments for every file of the selected project as one IDE command.
 * QueryStatus enables the command only when a solution is open and GetSelectedProject can resolve
 * a project. That project comes from the active text document or, when there is no active
 * document, from the selection in a hierarchy window. Exec checks its preconditions, asks for
 * confirmation, opens an undo context and then walks the files from CollectAllProjectFilesDoc.
 * Each file takes one of two routes: a resolver that returns ordered documentable objects, or the
 * parser's compilation unit, where DocumentType gathers members into a sorted scope dictionary.
 * Every element passes through DocumentElement from last to first, then the file header, while the
 * cancel form's event sets myTaskCanceled, which the loops poll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.VisualStudio.OLE.Interop;
using EnvDTE;
using EnvDTE80;
using System.IO;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.Gui;
using Window = EnvDTE.Window;
using TalreLio.Core.Wrappers;

namespace Singletons
{
	/// <summary>
	/// The cancel form and the cancel flag are instance fields that are reset at the start of each
	/// run, so every Exec run on an instance works with the same two fields.
	/// </summary>
	internal class DocumentProjectCommand : DocumentTypeCommand
	{
		#region Fields
		
		/// <summary>
		/// Filled with the project name for Exec's confirmation question; {0} is its only
		/// placeholder.
		/// </summary>
		private const string	SG_QuestionMessageMessageFormat	= "You are about to start generating XML Comments for the \"{0}\" project members.\n\n" +
																  "Do you want to proceed?";
		/// <summary>
		/// Asked through CancelDocProject once a cancel press has been recorded and the current
		/// file has returned; a yes answer ends the run.
		/// </summary>
		private const string	SG_CancelQuestion				= "You are about to stop XML Comment generation for the project. Do you want to stop it?";
		/// <summary>
		/// Shown by FinishTask after a run that finishes or is stopped by the user, unless the user
		/// has turned the dialog off with its checkbox.
		/// </summary>
		private const string	SG_UndoInformationMessage		= "If necessary you can undo the generated comments using the Edit -> Undo command in Visual Studio.";

		/// <summary>
		/// Created anew by DisplayProgressForm on each run; disposed and set to null by
		/// CancelDocProject only when the user confirms stopping.
		/// </summary>
		private AnalysisProgressForm myCancelForm = null;
		/// <summary>
		/// Set by OnAbort, polled after every element in both DocumentFileAtCodeDOMLevel overloads
		/// and after every file in Exec, and cleared at run start and whenever the user declines to
		/// stop.
		/// </summary>
		private bool myTaskCanceled = false;
		#endregion

		public DocumentProjectCommand()
		{
			CommandId = 8247u;
		}

		#region Enabling
		/// <summary>
		/// Reports the command as supported but disabled unless the project service exists, a
		/// solution is open and GetSelectedProject finds a project. In the enabled case it also
		/// updates the shown text; a project named Foo gives "Document 'Foo' Project".
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public override OLECMDF QueryStatus()
		{
			IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
			if (projectService != null)
			{
				if (projectService.CurrentOpenSolution != null)
				{
					IProject currentProject = GetSelectedProject();
					if (currentProject != null)
					{
						ChangeValue(Value, string.Format("Document '{0}' Project", currentProject.Name));
						return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
					}
				}
			}
			return OLECMDF.OLECMDF_SUPPORTED;
		}
		#endregion

		#region Execution
		/// <summary>
		/// Runs the whole documentation pass. The early returns before the main try happen before
		/// any undo context or progress form exists. The finally block closes the undo context this
		/// run opened, refreshes every collected file and makes the matching EnableWindow call.
		/// </summary>
		public override void Exec( IntPtr dwCmdID, IntPtr pvaIn)
		{
			IMessageService2 messageService = (IMessageService2)ServiceManager.Services.GetService(typeof(IMessageService2));
			UnhandledExceptionManager.LogHandler(@"DocumentProjectCommandImplementation->Run...");
			// The run is refused while the solution is still loading, and this check comes before
			// any dialog is shown.
			if (Loader.IsSolutionLoading())
			{
				UnhandledExceptionManager.LogHandler("DocumentProjectCommandImplementation->Run: solution loading...");
				messageService.ShowError("The action cannot be performed at this time - Visual Studio still loading the project.");
				return;
			}

			if (Application == null) 
			{
				UnhandledExceptionManager.LogHandler(@"DocumentProjectCommandImplementation->Run: Application is null");
				messageService.ShowError( "Environment Integration error - Application object is not accessible.");
				return;
			}

			// The selection may have changed since QueryStatus, so the project is resolved again;
			// a null here aborts with an error message.
			IProject project = GetSelectedProject();
			if (project == null) 
			{
				UnhandledExceptionManager.LogHandler(@"DocumentProjectCommandImplementation->Run: Project is null");
				messageService.ShowError( "Environment Integration error - Project is not selected.");
				return;	
			}

			try
			{
				// A FileNotFoundException from this call shows the missing-dependency dialog and
				// stops the command; any other exception is only logged, and the run goes on.
				StartupCheck.RemoveAssemblyDirFromAssemblyLoadingProbes();
			}
			catch (FileNotFoundException)
			{
				using (var errorDialog = new MissingDependencyDialog())
				{
					DialogResult result = errorDialog.ShowDialog(GetApplicationWindow());
				}
				return;
			}
			catch(Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("DocumentProjectCommandImplementation", ex);
			}

			// A no answer returns before the undo context, the progress form or the settings
			// change, so nothing needs restoring.
			if (!messageService.AskQuestion(GetApplicationWindow(), string.Format(SG_QuestionMessageMessageFormat, project.Name), TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName))
			{
				UnhandledExceptionManager.LogHandler(@"DocumentProjectCommandImplementation->Run: Documenting was cancelled by user.");
				return;
			}
			
			ParserTrigger();

			List<IProjectFile> projectFiles = null;
			bool useProgressBar = false;

			IHelpFileSettings registryStrategy = (IHelpFileSettings)ServiceManager.Services.GetService(typeof(IHelpFileSettings));
			// Read with a default of false; when true, each file is saved right after it has been
			// documented.
			bool saveDocumentProjectFile = registryStrategy.GetProperty(@"DisableUndoAndSaveDocumentProject", false);

			// True when an undo context is already open before this run. In that case this method
			// neither opens nor closes one, so the context that is already open receives the
			// changes.
			bool undoAndSaveHasBeenDisabled = (DTEWrapper.GetUndoContext(Application) != null) ? DTEWrapper.GetUndoContext(Application).IsOpen : false;

			try
			{
				// useProgressBar records that EnableWindow was called on the main window, so the
				// finally block makes the matching call with 0.
				if (Application.MainWindow != null)
				{
					IntPtr hWND = WindowWrapper.GetHWnd(Application.MainWindow);
					bool result = Win32.EnableWindow(hWND);
					useProgressBar = true;
				}

				if (!undoAndSaveHasBeenDisabled)
				{
					//Start undo context
					if (DTEWrapper.GetUndoContext(Application) != null)
					{
						// Closed in the outer finally, so all edits of the run can be undone as
						// one action, as the final message tells the user.
						DTEWrapper.GetUndoContext(Application).Open("GhostDoc Action: Document Project", false);
					}
				}

				// CollectAllProjectFilesDoc always returns a list, so this branch is always taken.
				// An empty list still shows the progress form and reaches FinishTask.
				projectFiles = CollectAllProjectFilesDoc();

				if (projectFiles != null)
				{
					IDoubleProgressMonitor tlm = null;
					// The status bar's progress monitor serves both for overall progress over
					// files and, inside the per-file methods, for progress over elements.
					IStatusBarService statusBarService = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
					if (statusBarService != null)	
					{
						tlm = statusBarService.ProgressMonitor;
					}
					// Cleared before the form is created, so a cancel left over from an earlier
					// run cannot stop this one.
					this.myTaskCanceled = false;
					// Shows the cancel form with the IDE window as parent and with its cancel
					// button enabled.
					this.DisplayProgressForm(this.GetApplicationWindow(), true, true);
					this.myCancelForm.ShowMemory = false;

					if (tlm != null)
					{
						// The outer progress counts files; TotalWorked advances it once at the
						// start of each file.
						tlm.TotalBeginProgress(projectFiles.Count);
					}

					//Disable the existing file header warning while processing the files and restore its value afterwards
					bool showExistingFileHeaderWarningMessage = registryStrategy.GetProperty(@"ShowExisingFileHeaderWarningMessage", true);
					registryStrategy.SetProperty(@"ShowExisingFileHeaderWarningMessage", false);
					try
					{
						ProjectPreparer parserTriggerService = (ProjectPreparer)ServiceManager.Services.GetService(typeof(ProjectPreparer));
						IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
						IObjectResolver documentService = (IObjectResolver)ServiceManager.Services.GetService(typeof(IObjectResolver));

						// The preparer call happens once before the loop, only for C# or Visual
						// Basic projects when VersionAsInt is at least 15. The same condition
						// decides below whether each file is parsed up front.
						ProjectLanguage currentLanguage = project.Language;
						if (currentLanguage == ProjectLanguage.CSharp || currentLanguage == ProjectLanguage.VisualBasic)
						{
							if (TalreLio.Core.Constants.VersionAsInt >= 15)
							{
								if (parserTriggerService != null)
								{
									parserTriggerService.SetFinalDesitionAboutLanguageService();
								}
							}
						}

						// Files whose up-front parse reports compile errors go through the
						// resolver route; all other files go through the parser-based overload.
						foreach (IProjectFile file in projectFiles)
						{
							if (tlm != null)
							{
								tlm.TotalWorked();
							}
							tlm.BeginProgress(String.Format("Documenting file \"{0}\"...", file.Name.AbbreviateString(30)), 1000);

							// Pumps pending window messages, so the cancel form can raise
							// CancelPressed and set myTaskCanceled while the run is busy.
							System.Windows.Forms.Application.DoEvents();

							// isThrownException marks a file whose parse reported errors during
							// compile. It is set only when the language and version check passes
							// and both the parse result and its compilation unit are non-null.
							bool isThrownException = false;
							if (currentLanguage == ProjectLanguage.CSharp || currentLanguage == ProjectLanguage.VisualBasic)
							{
								if (TalreLio.Core.Constants.VersionAsInt >= 15)
								{
									IParseInformation parseInformation = parserService.ParseFile(file, Languages.CSharp);
									if (parseInformation != null)
									{
										if (parseInformation.CompilationUnit != null)
										{
											if (parseInformation.CompilationUnit.ErrorsDuringCompile)
											{
												isThrownException = true;
											}
										}
									}
								}
							}

							// A script file is sent to the parser-based overload even when errors
							// were reported, because that overload documents a script's functions
							// and variables.
							if (isThrownException)
							{
								if (file.Script != null)
								{
									//Script modules are not documented through the code model
									isThrownException = false;
								}
							}
							 
							if (isThrownException)
							{
								if (currentLanguage == ProjectLanguage.CSharp || currentLanguage == ProjectLanguage.VisualBasic)
								{
									if (file != null)
									{
										UnhandledExceptionManager.LogHandler(string.Format("Run->using Roslyn for DocumentProject: \"{0}\" file", file.FullName));

										object documentReference;
										// The resolver returns the documentable objects together
										// with a reference object. The reference goes into
										// DocumentState.LastDocumentReference, which
										// DocumentElement passes to CodeModelFactory for each
										// element.
										List<object> documentables = documentService.GetDocumentables(file, out documentReference);

										// Sorted with the resolver's comparer; the overload then
										// walks the list from last to first.
										documentables.Sort(new IObjectResolver.CodeItemOrderComparer());
										DocumentState.LastDocumentReference = documentReference;

										DocumentFileAtCodeDOMLevel(file, documentables, tlm);
										if (saveDocumentProjectFile)
										{
											FileUtilityService.SaveProjectFile(file);
										}
										if (myTaskCanceled)
										{
											if (this.CancelDocProject(SG_CancelQuestion))
											{
												FinishTask();
												return;
											}
										}
										// continue skips the parser-based overload, so a file on
										// the resolver route is not documented a second time.
										continue;
									}
								}
							}

							// Reached by files without parse errors, by script files, and by files
							// of any language other than C# and Visual Basic.
							DocumentFileAtCodeDOMLevel(file, tlm);
							if (saveDocumentProjectFile)
							{
								FileUtilityService.SaveProjectFile(file);
							}

							// A cancel raised inside a file makes the per-file method return
							// early, skipping that file's header. The question is asked only once
							// the file has been saved. Answering no clears the flag and the
							// loop goes on with the next file.
							if (myTaskCanceled)
							{
								if (this.CancelDocProject(SG_CancelQuestion))
								{
									FinishTask();
									return;
								}
							}
						}

						if (tlm != null)
						{
							tlm.TotalDone();
						}
					}
					finally
					{
						registryStrategy.SetProperty(@"ShowExisingFileHeaderWarningMessage", showExistingFileHeaderWarningMessage);
					}
					// Runs only after the loop finishes; the cancel route calls FinishTask itself
					// before returning.
					FinishTask();
				}
			}
			catch (CorruptedConfigurationException ex)
			{
				// Shows the configuration error together with recovery steps that name the
				// application data folder. The run stops, and the finally block still closes the
				// undo context and refreshes the files.
				messageService.ShowError(ex.Message + string.Format(@"

Please exit all instances of Visual Studio and create a backup
copy of the file ""Configuration.gdc"" in the directory
""{0}"".

Then delete the "".gdc"" file and start Visual Studio again
(a new "".gdc"" file will now be created automatically).

After that, you can compare the new file and your backup,
copy changes over the new file by importing the backup, etc.", Win32.GetApplicationDataFolder()));
			}
			catch( DocCommentFormatException e )
			{
				// When there is an inner exception, its message is appended after a colon on a new
				// line.
				string errText = e.Message;
				if( e.InnerException != null)
					errText += ":" + Environment.NewLine + e.InnerException.Message;

				messageService.ShowError( errText);
			}
			catch(System.IO.FileNotFoundException e)
			{
				// Substitutes an empty string for a null file name or fusion log; the first
				// placeholder is always filled with an empty string.
				messageService.ShowException( e, string.Format(
					"Error documenting {0}:\n{1}\n\nStack trace:{2}\n\nFile Name:{3}\n\nFusionLog:{4}\n", string.Empty, e.Message, e.StackTrace, ((e.FileName == null)?"":e.FileName), ((e.FusionLog == null)?"":e.FusionLog)));
			}
			catch (Exception e) 
			{
				messageService.ShowException( e, string.Format(
								"Error documenting {0}:\n{1}\n\nStack trace:{2}", String.Empty, e.Message, e.StackTrace));
			}
			finally
			{
				// The undo context is closed only if this run opened it, the same condition used
				// when it was opened.
				if (!undoAndSaveHasBeenDisabled)
				{
					if (DTEWrapper.GetUndoContext(Application) != null)
					{
						DTEWrapper.GetUndoContext(Application).Close();
					}
				}

				// Every collected file is refreshed, including files never reached after a stop or
				// an exception.
				if (projectFiles != null)
				{
					foreach (IProjectFile cpf in projectFiles)
					{
						RefreshProjectFile(null, cpf);
					}
				}  

				if (useProgressBar)
				{
					bool result = Win32.EnableWindow(0);
				}
			}

			// Not reached on the stop route, which returns from inside the loop after the finally
			// block has run.
			UnhandledExceptionManager.LogHandler(@"DocumentProjectCommandImplementation->Finish...");
		}

		/// <summary>
		/// Builds a new cancel form on each call and subscribes OnAbort to its CancelPressed event.
		/// Any failure is logged through the handled-exception service and is not rethrown.
		/// </summary>
		private void DisplayProgressForm(System.Windows.Forms.IWin32Window parent, bool isVisible, bool allowMinimize)
		{
			try
			{
				this.myCancelForm = new AnalysisProgressForm(VsPackage._400);
				this.myCancelForm.CancelPressed += new CancelEventHandler(this.OnAbort);
				if (parent != null)
				{
					// Done only when a parent window is supplied; the parent's handle is passed to
					// the native call together with the form.
					SafeCodeDOMMethods.MethodSetParentHandle(this.myCancelForm, -8, WinWrapper.GetHWnd(parent));
				}

				// allowMinimize only decides whether cancel is enabled here; Exec passes true, so
				// cancel is enabled on every run.
				if (allowMinimize)
				{
					this.myCancelForm.EnableCancel = true;
				}

				System.Windows.Forms.Application.DoEvents();

				if (isVisible)
				{
					// Activate brings the form to the front after pending messages have been
					// pumped.
					this.myCancelForm.Activate();
					bool visible = this.myCancelForm.Visible;
				}
			}
			catch (Exception ex)
			{
				((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Asks the question with the cancel form as owner. A yes answer unhooks OnAbort, disposes
		/// the form, clears the field and returns true. A no answer clears myTaskCanceled and
		/// leaves the form open, so work resumes until the next press.
		/// </summary>
		private bool CancelDocProject(String cancelQuestion)
		{
			IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
			if (messageService.AskQuestion(this.myCancelForm, cancelQuestion, TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName))
			{
				if (this.myCancelForm != null)
				{
					this.myCancelForm.CancelPressed -= new CancelEventHandler(this.OnAbort);
					this.myCancelForm.Dispose();
					this.myCancelForm = null;
				}

				// Lets the disposed form's window messages be processed before Exec calls
				// FinishTask and shows its dialog.
				System.Windows.Forms.Application.DoEvents();
				
				return true;
			}
			else
			{
				this.myTaskCanceled = false;
				return false;
			}
		}

		/// <summary>
		/// Only sets the flag; the actual stop happens at the next poll, after the current element
		/// has finished.
		/// </summary>
		private void OnAbort(object sender, CancelEventArgs e)
		{
			this.myTaskCanceled = true;
		}		
		
		/// <summary>
		/// Prefers the active document. With no active document, it falls back to the project
		/// selected in the hierarchy window, looked up first by file name and then by name. With an
		/// active document, the document must be a text document whose project item has a
		/// containing project, and that project is looked up by name in the open solution. Every
		/// other case returns null.
		/// </summary>
		private IProject GetSelectedProject()
		{
			DTE2 dte2 = ((AmbienceAddInService)ServiceManager.Services.GetService(typeof (AmbienceAddInService))).ApplicationObject;			
			IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
			Window activeWindow = DTEWrapper.GetActiveWindow(dte2);

			Document document = DTEWrapper.GetActiveDocument(dte2);
			if (document == null) 
			{
				Project solutionProject = GetSolutionProject(dte2);
				if (solutionProject != null)
				{
					IProject project = projectService.GetProjectByName(SolutionProjectWrapper.GetFileName(solutionProject));

					if (project == null)
					{
						project = projectService.GetProjectByName(ProjectWrapper.GetName(solutionProject));
					}
					return project;
				}
				else
				{
					return null;
				}
			}
			// A document that is not a text document yields null rather than falling back to the
			// hierarchy selection.
			if (!(DocumentWrapper.GetObject(document, "TextDocument") is EnvDTE.TextDocument)) 
			{
				return null;
			}
			ProjectItem projectItem = null;
			try
			{
				// An ArgumentException from the project item lookup is treated as no project item.
				projectItem = DocumentWrapper.GetProjectItem(document);
			}
			catch (ArgumentException) {}

			if (projectItem == null)
			{
				return null;
			}

			Project project1 = null;
			try
			{
				// Any exception while finding the containing project leaves project1 null, and the
				// method then returns null.
				project1 = ProjectItemWrapper.GetContainingProject(projectItem);
			}
			catch (Exception) {}

			if (project1 == null)
			{
				return null;
			}

			if (projectService.CurrentOpenSolution != null)
			{
				return projectService.CurrentOpenSolution.Projects[ProjectWrapper.GetName(project1)];
			}
			else
			{
				return null;
			}
		}

		
		/// <summary>
		/// Resolves the selected project again instead of using Exec's project, and copies its file
		/// dictionary into a list by index. Returns an empty list, not null, when no project is
		/// selected or the project has no file dictionary.
		/// </summary>
		private List<IProjectFile> CollectAllProjectFilesDoc()
		{
			List<IProjectFile> projectFiles = new List<IProjectFile>();
			IProject project = GetSelectedProject();
			if (project != null) 
			{
				ProjectFileListDictionary projectFileListDictionary = project.ProjectFiles;
				if (projectFileListDictionary != null) 
				{
					for (int i = 0; i < projectFileListDictionary.Count; i++) 
					{
						IProjectFile projectFile = projectFileListDictionary[i];
						projectFiles.Add(projectFile);
					}
				}
			}
			return projectFiles;
		}

		/// <summary>
		/// Resolver route: documents the given documentables from last to first and then the file
		/// header. The language is C# for a C# project and Visual Basic for every other project. A
		/// null file does nothing, and a null list skips straight to the header.
		/// </summary>
		private void DocumentFileAtCodeDOMLevel(IProjectFile projectFile, List<object> documentables, IDoubleProgressMonitor tlm)
		{
			TextSelection textSelection = null;
			CodeLanguage language = CodeLanguage.NotSupported;
			if (projectFile != null) 
			{
				language = (projectFile.Project.Language == ProjectLanguage.CSharp) ? CodeLanguage.CSharp 
					: CodeLanguage.VBNet;

				string progressBar = String.Format("Documenting file \"{0}\"...", projectFile.Name.AbbreviateString(30));
				if (tlm != null)
				{
					tlm.Worked("Parsing...", 1);
				}
				IStatusBarService statusBarService = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
				// workCounter starts at 1 for the parsing step and grows once per element. With 3
				// elements the total is 5, the element steps report 2, 3 and 4, and the header
				// step reports 4 again.
				int workCounter = 1;
			
				DocumentContext docGenerator = new DocumentContext(projectFile);

				if (documentables != null)
				{
					if (tlm != null)
					{
						tlm.BeginProgress(progressBar, documentables.Count+2);
						tlm.Worked("Parsing...", 1);
					
						System.Windows.Forms.Application.DoEvents();
					}
					// Walks from the end of the sorted list towards its start.
					for (int index = documentables.Count - 1; index >= 0; index--)
					{
						statusBarService.Message = progressBar;

						DocumentElement(docGenerator, textSelection, documentables[index], language, false);

						System.Windows.Forms.Application.DoEvents();

						// A cancel returns before the header step and before tlm.Done, leaving
						// Exec to ask whether to stop.
						if (myTaskCanceled)
						{
							return;
						}
						++workCounter;
						if (tlm != null)
						{
							string curTask = @"Generating XML comments...";
							tlm.Worked(curTask, workCounter);
						}
					}
				}

				// The header is documented only when a progress monitor exists, because the whole
				// header step sits inside this check.
				if (tlm != null)
				{	
					tlm.Worked("Generating XML comments for file header...", workCounter);

					System.Windows.Forms.Application.DoEvents();
					//Last step is to document file header
					DocumentMember(docGenerator, textSelection, language);
					// Refreshes DocumentState.ProjectFile, the file held in shared document state,
					// and not the projectFile argument.
					RefreshProjectFile(textSelection, DocumentState.ProjectFile);
					tlm.Done();
				}
			}
		}
		
		/// <summary>
		/// Parser route: parses the file, maps the compilation unit's language to a code language
		/// and returns early for .xaml files. It gathers types through DocumentType and non-global
		/// namespaces into one sorted scope dictionary and documents them from last to first. A
		/// script file also gets its functions, nested ones included, and its variables documented,
		/// and the header comes last.
		/// </summary>
		private void DocumentFileAtCodeDOMLevel(IProjectFile projectFile, IDoubleProgressMonitor tlm)
		{		
			// projectFile.Name is read before the null check further down, so callers must pass a
			// non-null file.
			string progressBar = String.Format("Documenting file \"{0}\"...", projectFile.Name.AbbreviateString(30));
			if (tlm != null)
			{
				tlm.Worked("Parsing...", 1);
			}
			IStatusBarService statusBarService = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
			int workCounter = 1;

			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			ICompilationUnit compilationUnit = null;
			TextSelection textSelection = null;
			CodeLanguage language = CodeLanguage.NotSupported;
			if (projectFile != null)
			{
				// The logging flag is set before parsing and is not reset in this method.
				UnhandledExceptionManager.IsLogToOutputWindow = true;
				IParseInformation parseInformation = parserService.ParseFile(projectFile);
				compilationUnit = parserService.GetCompilationUnitFromProjectFile(projectFile);
								
				if (compilationUnit == null)
					UnhandledExceptionManager.LogHandler("DocumentFile->unit=null for file: "+ projectFile.FullName);

				if (compilationUnit != null)
				{
					// Languages not listed keep NotSupported, which is still passed on to
					// DocumentElement.
					switch (compilationUnit.Language)
					{
						case ProjectLanguage.CSharp:
							language = CodeLanguage.CSharp;
							break;

						case ProjectLanguage.VisualBasic:
							language = CodeLanguage.VBNet;
							break;

						case ProjectLanguage.JavaScript:
							language = CodeLanguage.JavaScript;
							break;

						case ProjectLanguage.Xaml:
							language = CodeLanguage.XAML;
							break;
					}
				}
			}

			// XAML files return after parsing but before any documentation, header included. The
			// comparison ignores case, so .XAML matches too.
			string fn = Path.GetExtension(projectFile.FullName);
			if(!String.IsNullOrEmpty(fn))
			{
				if (String.Compare(fn, ".xaml", StringComparison.CurrentCultureIgnoreCase) == 0)
				{
					return;
				}
			}
			DocumentContext docGenerator = new DocumentContext(projectFile);

			if (compilationUnit != null)
			{
				if (compilationUnit.Project != null)
				{
					// Ordered by the base class comparer. The ContainsKey checks here and in
					// DocumentType keep each scope once, even when it is reached more than once.
					SortedDictionary<IScope, IScope> typeScopes = new SortedDictionary<IScope, IScope>(new DocumentTypeCommand.MemberComparer<IScope>());

					//DocumentClasses
					ClassBaseCollection classes = compilationUnit.TypesTable;
					if (classes != null)
					{
						//Last class should be documented first and then we are going toward the start
						for (int i = classes.Count - 1; i >= 0; i--)
						{
							// Each type recurses through its nested types and adds the parts
							// declared in this file into typeScopes.
							IClassBase ctr = classes[i];

							DocumentType(projectFile, ctr, typeScopes, language);
						}
					}
					
					//Namespaces
					IParserService ps = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
					NamespaceDeclarationCollection namespaces = compilationUnit.NamespaceDeclarations;
					if (namespaces != null)
					{
						//Last namespace should be documented first and then we are going toward the start
						for (int i = namespaces.Count - 1; i >= 0; i--)
						{
							INamespaceDeclaration currentNS = namespaces[i];
							//Exclude the global namespace
							if (String.Equals(currentNS.FullyQualifiedName, ps.GlobalNamespace))
							{
								continue;
							}
							// A namespace that the comparer treats as already present is not added
							// again.
							if (!typeScopes.ContainsKey(currentNS))
							{
								typeScopes.Add(currentNS, currentNS);
							}
						}
					}

					// The values are copied in comparer order so they can be walked by index from
					// the end.
					List<IScope> scopeList = new List<IScope>();
					foreach (IScope value in typeScopes.Values)
					{
						scopeList.Add(value);
					}

					if (tlm != null)
					{
						// Same progress scheme as the resolver route: a total of Count+2, one step
						// for parsing and one step per scope.
						tlm.BeginProgress(progressBar, scopeList.Count+2);
						tlm.Worked("Parsing...", 1);
					
						System.Windows.Forms.Application.DoEvents();
					}
					for (int index = scopeList.Count - 1; index >= 0; index--)
					{
						statusBarService.Message = progressBar;

						// Every scope goes through the overridden DocumentElement with a null text
						// selection and interactive set to false.
						DocumentElement(docGenerator, textSelection, scopeList[index], language, false);

						System.Windows.Forms.Application.DoEvents();

						if (myTaskCanceled)
						{
							return;
						}
						++workCounter;
						if (tlm != null)
						{
							string curTask = @"Generating XML comments for ""{0}""...";
							// The label uses the member's own name for class contents, the
							// parent's name for type declarations, and the fixed text "code
							// element" for everything else.
							if(scopeList[index] is IClassContent)
								tlm.Worked(String.Format(curTask, ((IClassContent)scopeList[index]).Name.AbbreviateString(30)), workCounter);
							else if(scopeList[index] is ITypeDeclaration)
								tlm.Worked(String.Format(curTask, ((IClassContent)((ITypeDeclaration)scopeList[index]).Parent).Name.AbbreviateString(30)), workCounter);
							else
								tlm.Worked(String.Format(curTask, "code element".AbbreviateString(30)), workCounter);
						}
					}
				}
			}

			//DocumentClasses in jsriptFile
			if (projectFile != null)
			{
				// Script functions and variables get their own dictionary and a new progress
				// range, while workCounter keeps counting on from the earlier loop.
				if (projectFile.Script != null)
				{
					SortedDictionary<IScope, IScope> scriptFunctions = new SortedDictionary<IScope, IScope>(new DocumentTypeCommand.MemberComparer<IScope>());
					ScriptAddFunctions(scriptFunctions, projectFile.Script.Functions);

					ScriptVariableCollection scriptVariableCollection = projectFile.Script.Variables;
					if (scriptVariableCollection != null) 
					{
						for (int i = 0; i < scriptVariableCollection.Count; i++) 
						{
							IScriptVariable scriptVariable = scriptVariableCollection[i];
							// Add throws ArgumentException when an equal key is already present.
							// Nothing in this method catches it, so it reaches Exec's general
							// handler.
							scriptFunctions.Add(scriptVariable, scriptVariable);
						}
					}

					List<IScope> scopeList = new List<IScope>();
					
					foreach (IScope value in scriptFunctions.Values)
					{
						scopeList.Add(value);
					}

					if (tlm != null)
					{
						tlm.BeginProgress(progressBar, scopeList.Count+2);
						tlm.Worked("Parsing...", 1);
					
						System.Windows.Forms.Application.DoEvents();
					}
					for (int index = scopeList.Count - 1; index >= 0; index--)
					{
						statusBarService.Message = progressBar;

						DocumentElement(docGenerator, textSelection, scopeList[index], language, false);

						System.Windows.Forms.Application.DoEvents();

						if (myTaskCanceled)
						{
							return;
						}
						++workCounter;
						if (tlm != null)
						{
							string curTask = @"Generating XML comments for ""{0}""...";
							if(scopeList[index] is IClassContent)
								tlm.Worked(String.Format(curTask, ((IClassContent)scopeList[index]).Name.AbbreviateString(30)), workCounter);
							else if(scopeList[index] is ITypeDeclaration)
								tlm.Worked(String.Format(curTask, ((IClassContent)((ITypeDeclaration)scopeList[index]).Parent).Name.AbbreviateString(30)), workCounter);
							else
								tlm.Worked(String.Format(curTask, "code element".AbbreviateString(30)), workCounter);
						}
					}
				}
			}

			// The header step runs only when a monitor exists, after all scopes and script items.
			if (tlm != null)
			{	
				tlm.Worked("Generating XML comments for file header...", workCounter);

				System.Windows.Forms.Application.DoEvents();

				//Last step is to document file header
				DocumentMember(docGenerator, textSelection, language);

				RefreshProjectFile(textSelection, DocumentState.ProjectFile);

				tlm.Done();
			}
		}

		/// <summary>
		/// Documents the file header by passing the project file itself as the element. For
		/// JavaScript, only files with a .js extension get a header.
		/// </summary>
		private void DocumentMember(DocumentContext docGenerator, TextSelection textSelection, CodeLanguage language)
		{
			if (language == CodeLanguage.JavaScript)
			{
				string fileExtension = Path.GetExtension(docGenerator.ProjectFile.FullName);
				if (String.Compare(fileExtension, @".js", StringComparison.InvariantCultureIgnoreCase) != 0)
				{
					return;
				}
			}
			DocumentElement(docGenerator, textSelection, docGenerator.ProjectFile, language, false);
		}
				
		/// <summary>
		/// Adds each function and then, recursively, its inner functions, so nested functions of
		/// any depth end up in the same flat dictionary. Add throws if a key is already present.
		/// </summary>
		private void ScriptAddFunctions(SortedDictionary<IScope, IScope> scriptFunctions, ScriptFunctionCollection  functions)
		{
			if (functions != null) 
			{
				int count = functions.Count;
				for (int i = 0; i < count; i++) 
				{
					IScriptFunction function = functions[i];
					scriptFunctions.Add(function, function);
					if (function.InnerFunctions != null)
					{
						if (function.InnerFunctions.Count > 0)
						{
							ScriptAddFunctions(scriptFunctions, function.InnerFunctions);
						}
					}
				}
			}

		}

		/// <summary>
		/// Adds to scopes the parts of a type that belong to this file. For a class or interface,
		/// these are visible non-override members declared in this file and nested types declared
		/// here, handled recursively; for an enum, they are its members. Outside JavaScript the
		/// type's declaration for this path is added as well. Nothing is added when the type has no
		/// declaration keyed by this file's path.
		/// </summary>
		protected internal void DocumentType(IProjectFile projectFile, IClassBase type, SortedDictionary<IScope, IScope> scopes, CodeLanguage language)
		{
			IHelpFileSettings registryStrategy = (IHelpFileSettings)ServiceManager.Services.GetService(typeof(IHelpFileSettings));
	
			// The three visibility settings default to true, so with no stored value no member is
			// dropped for its access.
			bool documentFileInternal    = registryStrategy.GetProperty(@"HelpFileDocumentFileInternals", true);
			bool documentFileProtected   = registryStrategy.GetProperty(@"HelpFileDocumentFileProtected", true);
			bool documentFilePrivates    = registryStrategy.GetProperty(@"HelpFileDocumentFilePrivates", true);

			//If class has multiple partial declarations, only the declaration from the same file should be taken
			ITypeDeclaration typeDeclaration = null;
			if (type.TypeDeclarations != null)
			{
				if (type.TypeDeclarations.Count>0)
				{
					if (type.TypeDeclarations.Contains(projectFile.FullName))
					{
						typeDeclaration = type.TypeDeclarations[projectFile.FullName];
					}
				}
			}
			
			if (typeDeclaration != null)
			{
				IClassInterface ci = type as IClassInterface;
				if (ci != null)
				{
					MemberCollection mc = FilterGetByFileName(projectFile, ci.InnerMembers);
					if (mc != null)
					{
						if (mc.Count > 0)
						{
							for (int i = 0; i < mc.Count;i++)
							{
								IMember innerMember = mc[i];
								// Override members are skipped whatever the visibility settings
								// say.
								if ((innerMember.Modifiers & MemberModifiers.Override) != MemberModifiers.Override)
								{
									// Members that pass the filter are added unless the language
									// is JavaScript and the member is a constructor method.
									if (FilterIsVisible(innerMember, documentFileInternal, documentFileProtected, documentFilePrivates))
									{
										//For empty constructors do not create a comment
										if (language != CodeLanguage.JavaScript || innerMember is IMethod == false || ((IMethod)innerMember).IsConstructor == false)
										{
											if (!scopes.ContainsKey(innerMember))
											{
												scopes.Add(innerMember, innerMember);
											}
										}
									}
								}
							}
						}
					}
					ClassBaseCollection classBaseCollection = ci.InnerTypeMembers;
					if (classBaseCollection != null)
					{
						classBaseCollection = FilterGetByFileName(projectFile, classBaseCollection);
						
						// Nested types are first filtered by file, and each one then recurses into
						// DocumentType with the same dictionary.
						for (int i = classBaseCollection.Count, j=0; j < i; j++)
						{
							IClassBase scopeBaseIn = classBaseCollection[j];
							if (scopeBaseIn.TypeDeclarations != null)
							{
								if (scopeBaseIn.TypeDeclarations.Count > 0)
								{
									if (scopeBaseIn.TypeDeclarations.Contains(projectFile.FullName))
									{
										DocumentType(projectFile, scopeBaseIn, scopes, language);
									}
								}
							}
						}
					}
				}
				else
				{
					// Enum members are added without the file and visibility filters applied to
					// class members.
					IEnum e = type as IEnum;
					if (e != null)
					{
						if (e.Members != null)
						{
							if (e.Members.Count > 0)
							{
								for (int i = 0; i < e.Members.Count;i++)
								{
									IMember member = e.Members[i];
									if (!scopes.ContainsKey(member))
									{
										scopes.Add(e.Members[i], member);
									}
								}
							}
						}
					}
				}
				// The type's own declaration for this file is added for every language except
				// JavaScript.
				if (language != CodeLanguage.JavaScript)
				{
					//Enum member donot see filename
					if (!scopes.ContainsKey(typeDeclaration))
					{
						scopes.Add(typeDeclaration, typeDeclaration);
					}
				}
			}
		}

		/// <summary>
		/// Reads the modifiers from an IMember or, for any other object, from a reflected Access
		/// property converted from vsCMAccess; a reflection failure leaves None, and None always
		/// returns true. Internal and protected internal are dropped when internals are off,
		/// protected and protected internal when protected is off, and private when privates are
		/// off. A protected internal member with internals on but protected off returns false.
		/// </summary>
		private bool FilterIsVisible(object obj, bool documentFileInternal, bool documentFileProtected, bool documentFilePrivates)
		{
			MemberModifiers mm = MemberModifiers.None;
			IMember member = obj as IMember;
			if (member != null)
			{
				mm = member.Modifiers;
			}
			else
			{
				try
				{
					object memberAcces = ReflectionUtility.GetProperty("Access", obj);
					if (memberAcces != null)
					{
						mm = CodeModelHelper.GetMemberModifierFromAccess((vsCMAccess)memberAcces);
					}
				}
				catch (Exception) {}
			}

			if (mm != MemberModifiers.None)
			{
				if (documentFileInternal == false)
				{
					if ((mm & MemberModifiers.Internal) == MemberModifiers.Internal
						|| (mm & (MemberModifiers.Protected | MemberModifiers.Internal)) == ((MemberModifiers.Protected | MemberModifiers.Internal)))
						return false;
				}
				if (documentFileProtected == false)
				{
					if ((mm & MemberModifiers.Protected) == MemberModifiers.Protected
						|| (mm & (MemberModifiers.Protected | MemberModifiers.Internal)) == ((MemberModifiers.Protected | MemberModifiers.Internal)))
						return false;
				}
				if (documentFilePrivates == false)
				{
					if ((mm & MemberModifiers.Private) == MemberModifiers.Private)
						return false;
				}
				return true;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Keeps the members whose project file path equals this file's path, compared
		/// case-insensitively with the current culture. Members with no project file are dropped.
		/// </summary>
		private MemberCollection FilterGetByFileName(IProjectFile projectFile, MemberCollection memberCollection)
		{
			MemberCollection filteredMemberCollection = new MemberCollection();
			for (int i = memberCollection.Count - 1; i >= 0; i--)
			{
				IMember member = memberCollection[i];
				if (member.ProjectFile != null)
				{
					if (String.Compare((member.ProjectFile.FullName), projectFile.FullName, StringComparison.CurrentCultureIgnoreCase) == 0)
					{
						filteredMemberCollection.Add(member);
					}
				}
			}
			return filteredMemberCollection;
		}

		/// <summary>
		/// Keeps the nested types that have a declaration keyed by this file's full path; types
		/// without declarations are dropped.
		/// </summary>
		private ClassBaseCollection FilterGetByFileName(IProjectFile projectFile, ClassBaseCollection classBaseCollection)
		{
			ClassBaseCollection filteredClassBaseCollection = new ClassBaseCollection();
			for (int i = classBaseCollection.Count - 1; i >= 0; i--)
			{
				IClassBase scopeBaseCollection = classBaseCollection[i];
				if (scopeBaseCollection.TypeDeclarations != null)
				{
					if (scopeBaseCollection.TypeDeclarations.Count > 0)
					{
						if (scopeBaseCollection.TypeDeclarations.Contains(projectFile.FullName))
						{
							filteredClassBaseCollection.Add(scopeBaseCollection);
						}
					}
				}
			}
			return filteredClassBaseCollection;
		}

		/// <summary>
		/// Builds a comment object for the element through CodeModelFactory using the last document
		/// reference. It sets the object's prepared text to the default comment with three fixed
		/// strings removed, then calls GetTypeComment. A null comment object means there is nothing
		/// to document. Exceptions are logged and never rethrown, so one failing element does not
		/// stop the file.
		/// </summary>
		protected internal override void DocumentElement(DocumentContext docGenerator, TextSelection textSelection, object element, CodeLanguage language, bool interactive)
		{
			// For a project file element in JavaScript, only .js files are documented; the
			// extension comes from DocumentState.ProjectFile and not from the element.
			if (element is IProjectFile)
			{
				if (language == CodeLanguage.JavaScript)
				{
					if (String.Compare(Path.GetExtension(DocumentState.ProjectFile.FullName), @".js", StringComparison.InvariantCultureIgnoreCase) != 0)
					{
						return;
					}
				}
			}

			DocCommentBase docComment = null;
			try
			{
				docComment = CodeModelFactory.CreateCodeElement(docGenerator, element, DocumentState.LastDocumentReference, language, false, false);
				if (docComment == null)
				{
					return;
				}
				docComment.IsComplete = true;
				string comment = docComment.GetDefaultComment();
				if (!String.IsNullOrEmpty(comment))
				{
					comment = comment.Replace("{CC2D43FA-BBC4-448A-9D0B-7B57ADF2655C}", string.Empty);
					comment = comment.Replace("{35A90EBF-F421-44A3-BE3A-47C72AFE47FE}", string.Empty);
					comment = comment.Replace("{D255958A-8513-4226-94B9-080D98F904A1}", string.Empty);
				}
				docComment.PreparedText = comment;
				docComment.GetTypeComment(false);
			}
			catch (BadImageFormatException ex)
			{
				UnhandledExceptionManager.GenericExceptionHandler("DocumentProjectCommandImplementation.DocumentMember: ", ex);
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("DocumentProjectCommandImplementation.DocumentMember: ", ex);
			}
		}

		/// <summary>
		/// Walks the selected items of the hierarchy window fetched by a fixed window id. It
		/// returns the first item that is a project, or the containing project of the first project
		/// item that has one. A failure on one item is ignored and the search continues, a failure
		/// to reach the window is logged, and null is returned when nothing matches.
		/// </summary>
		private Project GetSolutionProject(DTE2 dte2)
		{
			Project projectItem = null;
			try
			{
				UIHierarchy uiHierarchy = (UIHierarchy)(DTEWrapper.GetWindows(dte2).Item("{3AE79031-E1BC-11D0-8F78-00A0C9110057}").Object);
				if (uiHierarchy != null)
				{
					IEnumerator en = ((IEnumerable)uiHierarchy.SelectedItems).GetEnumerator();
					while (en.MoveNext())
					{
						UIHierarchyItem item = (UIHierarchyItem)en.Current;
						if (item != null)
						{
							try
							{
								Project tmpProjectItem = item.Object as Project;
								if (tmpProjectItem != null)
								{
									return tmpProjectItem;
								}
								ProjectItem pi = item.Object as ProjectItem;
								if (pi != null)
								{
									if (ProjectItemWrapper.GetContainingProject(pi) != null)
									{
										return ProjectItemWrapper.GetContainingProject(pi);
									}
								}
							}
							catch (Exception) {}
						}
					}
				}
			}
			catch (Exception ex)
			{
				((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
			}

			return (projectItem);
		}

		#region Task Finish
		/// <summary>
		/// Called after a run finishes or is stopped. The property defaults to true. Clearing the
		/// dialog's checkbox stores false so later runs skip the dialog, while a checked box stores
		/// nothing and leaves the stored value as it is.
		/// </summary>
		private void FinishTask()
		{
			IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

			// Show final message
			bool showFinalMessage = propertyService.GetProperty("ShowDocumentProjectFinalMessage", true);
			if (showFinalMessage)
			{
				System.Drawing.Icon icon = VsPackage._400;

				using (CustomMessageBoxWithCheckBox messageBox = new CustomMessageBoxWithCheckBox(SG_UndoInformationMessage, 
						TalreLio.Core.Constants.ApplicationShortName, MessageBoxIcon.Asterisk, icon, ControlScale.DPI(50), MessageBoxButtons.OK))
				{
					DialogResult messageBoxResult = messageBox.ShowDialog(GetApplicationWindow());
					showFinalMessage = messageBox.ShowDialogAgain;
					if(showFinalMessage == false)
					{
						propertyService.SetProperty("ShowDocumentProjectFinalMessage", showFinalMessage);
					}
				}
			}
		}

		#endregion
		#endregion
	}
}
