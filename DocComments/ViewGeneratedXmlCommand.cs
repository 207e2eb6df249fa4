/*
 * Implements an editor command that builds a preview of the XML documentation comment for the code
 * element at the cursor and shows it in the comment preview tool window. CommandFlags enables the
 * command only when a document window with a readable active document exists, and Execute hands
 * off to ViewGeneratedXml. That method resolves the object under the cursor and its project file,
 * then parses the active document into a compilation unit through GetCompilationUnit. It narrows
 * the target with SelectTypeAtCursor and GetTypeDeclaration, then asks the assembler service for
 * the preview text. JavaScript projects without a parsed unit take a separate path that builds
 * help from the project file directly.
 */
using System;
using EnvDTE;
using EnvDTE80;
using System.Windows.Forms;
using System.ComponentModel;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;

namespace DocComments {
/// <summary>
/// The methods share and rewrite currentObjectUnderCursor, which TryGetObjectUnderCursor fills and
/// which the type-selection helpers narrow before the preview is generated.
/// </summary>
class ViewGeneratedXmlCommand : CursorCodeResolver {
	/// <summary>Initializes a new instance of the ViewGeneratedXmlCommand class.</summary>
	public ViewGeneratedXmlCommand() {
		CommandId = 8221u;
	}

	[global::System.Runtime.CompilerServices
	.SpecialName] public
	override Microsoft.VisualStudio.OLE.Interop
	.OLECMDF CommandFlags() {
		// Each check falls back to OLECMDF_SUPPORTED alone, which leaves the command visible but
		// disabled; only a document window with a non-null active document reaches the enabled
		// result at the end.
		if (GetDte() == 
		null)
		{
			return Microsoft.VisualStudio.OLE.Interop
			.OLECMDF.
			OLECMDF_SUPPORTED;
		}

		if (GetDte().ActiveWindow.Type != vsWindowType.
		vsWindowTypeDocument)
		{
			return Microsoft.VisualStudio.OLE.Interop
			.OLECMDF.
			OLECMDF_SUPPORTED;
		}

		// Reading ActiveDocument can throw, and any exception is treated the same as having no
		// document.
		try {
			if (GetDte().ActiveDocument == null) {
				return Microsoft.VisualStudio.OLE.Interop
				.OLECMDF.
				OLECMDF_SUPPORTED;
			}
		} catch (System.Exception) {
			return Microsoft.VisualStudio.OLE.Interop
			.OLECMDF.
			OLECMDF_SUPPORTED;
		}

		return Microsoft.VisualStudio.OLE.Interop
		.OLECMDF.
		OLECMDF_SUPPORTED | Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_ENABLED;
	}

	public override void Execute(nint variantIn, nint variantOut) {

		// The menu invocation always runs with silent off and preview on.
		ViewGeneratedXml(GetDte(), false, true);
	}

	public void ViewGeneratedXml(EnvDTE._DTE dte, bool silent, bool preview) {
		IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
		IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
		bool applyFormatting = true;
		
		LoadNewSolutionReferences();
		try {
			string sourceLanguage;
			bool foundObject = TryGetObjectUnderCursor(false, out sourceLanguage);

			// A missing object is only logged, not fatal, because SelectTypeAtCursor can still
			// pick a type from the parsed unit later.
			if (currentObjectUnderCursor == null) {
				LogEntryWriter.Write("ViewGeneratedXmlCommand->Execute, _currentObjectUnderCursor is null.", new object[0]);
			}

			// Without a project file and its project there is nothing to build help from, so the
			// command stops before any dialog is shown.
			if (projectFile == null) {
				LogEntryWriter.Write("ViewGeneratedXmlCommand->Execute, _projectFile is Null", new object[0]);
				return;
			}

			if (projectFile.Project == null) {
				LogEntryWriter.Write("ViewGeneratedXmlCommand->Execute, project is Null", new object[0]);
				return;
			}

			//global types cannot have their documentation preview'ed
			//so we'll make them go to their types
			if (currentObjectUnderCursor is IClassBase) {
				// The replacement can be null when the class has no declarations, and a null
				// object is later routed to SelectTypeAtCursor.
				currentObjectUnderCursor = GetTypeDeclaration((IClassBase)currentObjectUnderCursor);
			}

			string result;
			// For JavaScript projects the code-model lookup must succeed, otherwise the command
			// returns here.
			if(projectFile.Project.Language == ProjectLanguage.JavaScript) {
				result = string.Empty;
				if (!TryGetCodeModelObject(false, CodeLanguage.CPlusPlus, ref result)) {
					LogEntryWriter.Write("ViewGeneratedXmlCommand->Execute, GetObjectUnderCursorUsingCodeDom is Null", new object[0]);
					return;
				}
			}

			IDoubleProgressMonitor mon = null;
			SolutionParserService solutionParserService = (SolutionParserService) ServiceManager
				.Services.GetService(typeof(TalreLio.Parser.Services.ParserService));
			AssemblerService assemblerService = 
				(AssemblerService) ServiceManager.Services.GetService(
				typeof(AssemblerService));

			bool setMonitor = false;
			// A missing help directory brings up a wait dialog. setMonitor records this so that
			// the finally block calls StartProgressTimer on every exit from the inner try,
			// including the early returns.
			if (assemblerService.GetHelpDirectory() == null) {
				assemblerService.ShowWaitDialog(
					GetOwnerWindow());
				setMonitor = true;
			}
			
			try {
				CodeLanguage cookie = CodeLanguage.Unknown;
				// The active document's language string selects the CodeLanguage; any language
				// other than C#, C++, Basic or a script language ends the command quietly.
				string documentLanguage = GetDte().ActiveDocument.Language;
				if (documentLanguage == CSharpLanguage) {
					cookie = CodeLanguage.CSharp;
				} else if (documentLanguage == CppLanguage) {
					cookie = CodeLanguage.CPlusPlus;
				} else if (documentLanguage == BasicLanguage) {
					cookie = CodeLanguage.Basic;
				} else if (IsScriptLanguage(GetDte().ActiveDocument, GetDte().ActiveDocument.Language)) {
					cookie = CodeLanguage.Javascript;
				} else {
					return;
				}

				// Script functions and variables, and constructors with an empty name and no
				// parameters, cannot be previewed, so the user gets a warning and the command
				// ends.
				if (cookie == CodeLanguage.Javascript) {
					bool funcVarNotAllowed = false;
					if (currentObjectUnderCursor is TalreLio.CodeObjectModel.Reflection.IScriptFunction ||
						currentObjectUnderCursor is TalreLio.CodeObjectModel.Reflection.IScriptVariable) {
						funcVarNotAllowed = true;
					}

					if (currentObjectUnderCursor is IMethod) {
						IMethod method = (IMethod)currentObjectUnderCursor;
						if (method.IsConstructor && 
							method.Name == string.Empty &&
							(method.Parameters == null || method.Parameters.Count == 0)){
								funcVarNotAllowed = true;
						}
					}

					if (funcVarNotAllowed) {
						TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("ViewGeneratedXmlCommand->Run: Javascript is not supported");
						NotificationService log = (NotificationService) 
							ServiceManager.Services.GetService(typeof(NotificationService));
						log.ShowWarningMessage("Preview is not supported for Javascript.");
						return;
					}
				}
				
				// GetCompilationUnit returns null on any failed lookup, and then control falls
				// through to the JavaScript path or the final log entry.
				ICompilationUnit unit = 
					GetCompilationUnit(mon);
				
				if (mon != null) {
					mon.TotalWorked();
					Application.DoEvents();
				}

				if (unit != null) {
					if (unit.Project != null) {
						// When no specific element was resolved, or the resolver stopped at the
						// whole unit, the type containing the cursor is chosen instead.
						if (currentObjectUnderCursor == null ||
							currentObjectUnderCursor is ICompilationUnit) {
							SelectTypeAtCursor (unit);
						}

						string commentHelp = assemblerService.GeneratePreview(dte, 
							currentObjectUnderCursor, unit, preview, applyFormatting, false, false, null);

						// Null or whitespace-only text means there is nothing to show, so the
						// command returns without opening the tool window.
						if (commentHelp == null || commentHelp.Trim().Length == 0) {
							if (mon != null) {
								mon.Done();
								mon.TotalDone();
							}
							
							if (setMonitor) {
								assemblerService.StartProgressTimer();
							}

							return;
						}
						
						if (mon != null) {
							mon.TotalWorked();
							mon.BeginProgress("Preparing preview...", 1);
						}

						if (mon != null) {
							mon.Done();
							mon.TotalDone();
						}

						IPackageService packageService = 
							(IPackageService)ServiceManager
							.Services.GetService(typeof(IPackageService));
						if (packageService != null) {
							Microsoft.VisualStudio.Shell.Package package = 
								(Microsoft.VisualStudio.Shell.Package)
								packageService.ServiceProvider;
							// Passing true for create makes the tool window on first use; instance
							// 0 is the single preview window.
							CommentPreviewToolWindow toolWin = package.FindToolWindow(
								typeof(CommentPreviewToolWindow), 0, true) as 
								CommentPreviewToolWindow;
							
							if (toolWin != null) {
								Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame windowFrame = 
									toolWin.Frame 
									as Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame;
								// ThrowOnFailure turns a failed Show HRESULT into an exception.
								// The outer catch logs it, and SetProject is skipped in that case.
								int hresult = 
									Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(windowFrame.Show());
								toolWin.SetProject(unit.Project.Language, commentHelp);
							}
						}
						
						return;
					}
				}

				// Reached only when no usable compilation unit was parsed; JavaScript projects
				// then build the help from projectFile instead.
				if (projectFile.Project != null) {
					if (projectFile.Project.Language == ProjectLanguage.JavaScript) {
						string xmlDoc = 
							assemblerService.BuildHelpCore(dte, 
							currentObjectUnderCursor, 
							projectFile, mon, preview, false, applyFormatting);

						if (xmlDoc == null || xmlDoc.Trim().Length == 0) {
							if (mon != null) {
								mon.Done();
								mon.TotalDone();
							}

							if (setMonitor) {
								assemblerService.StartProgressTimer();
							}

							return;
						}

						if (mon != null) {
							mon.TotalWorked();
							mon.BeginProgress("Preparing preview...", 1);
						}

						if (mon != null) {
							mon.Done();
							mon.TotalDone();
						}

						IPackageService packageService = (IPackageService)
							ServiceManager.Services.GetService(
							typeof(IPackageService));
						if (packageService != null) {
							Microsoft.VisualStudio.Shell.Package package = (Microsoft.VisualStudio.Shell.Package)
								packageService.ServiceProvider;
							CommentPreviewToolWindow toolWin = package.FindToolWindow(typeof(CommentPreviewToolWindow), 0, true) as
								CommentPreviewToolWindow;
							
							if (toolWin != null) {
								Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame windowFrame = toolWin.Frame as
									Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame;
								int hresult =
									Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(windowFrame.Show());
							
								toolWin.SetProject(ProjectLanguage.JavaScript, xmlDoc);
							}
						}

						return;
					}
				}


				// Any other language without a compilation unit ends here with only a log entry.
				LogEntryWriter.Write("ViewGeneratedXmlCommand->Execute, unit is Null.", new object[0]);
			} finally {
				if (setMonitor) {
					assemblerService.StartProgressTimer();
				}
			}
		}catch(System.ComponentModel.WarningException){
		}catch(System.Exception ex){
			// WarningException is swallowed silently; every other exception is logged through the
			// handled-exception service rather than rethrown.
			exceptionService.LogExceptionHandler(ex);
		}
	}

	/// <summary>
	/// Walks from the active document to its DTE project item and project, maps these to the
	/// solution's project and file, and parses that file. Every missing link returns null instead
	/// of throwing.
	/// </summary>
	internal static ICompilationUnit GetCompilationUnit(IDoubleProgressMonitor mon) {
		EnvDTE.ProjectItem cData = null;
		EnvDTE.Project aData = null;
		EnvDTE.TextSelection obj = null;
		EnvDTE.TextDocument textArea = null;
		EnvDTE.Document activeDocument = null;
		ICompilationUnit compilationUnit = null;

		AmbienceAddInService ambienceService = (AmbienceAddInService)ServiceManager
			.Services.GetService(typeof(AmbienceAddInService));
		DTE2 application = ambienceService.ApplicationObject;
		EnvDTE.Window activeWindow = application.ActiveWindow;

		// Reading ActiveDocument can throw, and any exception counts as having no document.
		try {
			activeDocument = application.ActiveDocument;
		}catch{
		}

		if (activeDocument == null) {
			return null;
		}

		textArea = activeDocument.Object("TextDocument") as
			EnvDTE.TextDocument;

		if (textArea == null) {
			return null;
		}

		// ProjectItem and ContainingProject can throw these exceptions; they are treated as
		// missing values and the method returns null.
		try {
			cData = activeDocument.ProjectItem;
		} catch (ArgumentException) {
		}

		if (cData == null) {
			return null;
		}

		try {
			aData = cData.ContainingProject;
		} catch (System.Runtime.InteropServices.COMException) {
		}

		if (aData == null) {
			return null;
		}

		IProjectService projectService = (IProjectService)ServiceManager
			.Services.GetService(typeof(IProjectService));
		IProject project = null;
		if (projectService.CurrentOpenSolution != null) {
			// The solution's project is looked up by the DTE project's file (the solution keys its projects by file name).
			project = projectService.CurrentOpenSolution.Projects[aData.FullName];
		}

		IProjectFile currentFile = null;

		// When the solution has no project under that file name, the DTE project has this kind and
		// the item is a physical file on disk, the project is recovered from the first non-null
		// project file registered for the item's path.
		if (project == null) {
			if (string.Compare(
				aData.Kind, "{d954291e-2a0b-460d-934e-dc6b0785db48}",
				StringComparison.InvariantCultureIgnoreCase) == 0) {

					if (string.Compare(
					cData.Kind, EnvDTE.Constants.vsProjectItemKindPhysicalFile,
					StringComparison.InvariantCultureIgnoreCase) == 0) {
						
						string itemPath = FileUtilityService.GetProjectItemFilePath(cData);
						if (itemPath != null) {
							if (System.IO.File.Exists(itemPath)) {
								ProjectFileCollection resultFiles =
									projectService.GetProjectFilesByFileName(
									itemPath);
								
								if (resultFiles != null) {
									int fileCount = resultFiles.Count;
									for (int tmp = 0; tmp < fileCount; ++tmp) {
										if (resultFiles[tmp] != null) {
											currentFile = resultFiles[tmp];
											project = currentFile.Project;
											break;
										}
									}
								}
							}
						}
					}
			}
		}

		if (project == null) {
			return null;
		}

		// A project with no files cannot contain the active document.
		if (project.ProjectFiles.Count == 0) {
			return null;
		}

		// If the fallback did not already supply the file, it is looked up by the document's full
		// path.
		if (currentFile == null) {
			currentFile = project.ProjectFiles[activeDocument.FullName];

			if (currentFile == null) {
				return null;
			}
		}

		bool source =
			currentFile.Project.CaseSensitive;

		IParserService parserService = (IParserService)ServiceManager
			.Services.GetService(typeof(IParserService));
		IParseInformation parseInfo = null;

		// A parse failure is logged and leaves parseInfo null, which makes the method return null
		// below.
		try {
			if (mon != null) {
				mon.BeginProgress("Parsing...", 1);
			   	mon.Worked(string.Concat("Processing \"", PopupPlacement
					.Shorten(string.Concat(currentFile.FullName, "\""),
						50)), 1);
				mon.TotalWorked();
			}

			parseInfo = parserService.ParseFile(
				currentFile, TalreLio.CodeObjectModel.Reflection.Languages.CSharp);

			if (mon != null) {
				mon.Done();
			}
		}catch (System.Exception ex) {
			IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager
				.Services.GetService(typeof(IHandledExceptionService));
			exceptionService.LogExceptionHandler(ex);
		}

		if (parseInfo == null) {
			return null;
		}

		if (parseInfo.CompilationUnit == null) {
			return null;
		}

		// LineChanged is reset only after a compilation unit has been parsed successfully.
		AmbienceAddInService.LineChanged = false;

		// A document whose selection cannot be read yields no unit, even though parsing succeeded.
		try {
			obj = textArea.Selection;
		} catch (System.Runtime.InteropServices.COMException) {
		}

		if (obj == null) {
		
			return null;
		}

		compilationUnit = parseInfo.CompilationUnit;
		parseInfo = null;
		return compilationUnit;
	}

	///<summary>Selects the type declaration of the <paramref name="unit"/>
	///that contains the cursor.</summary>
	private void SelectTypeAtCursor(ICompilationUnit unit) {
		// typeOutOfBlock holds the latest declaration whose region does not contain the cursor and
		// serves as the fallback.
		object typeOutOfBlock = null;

		// The unit itself is the default result, and it is kept when the cursor position is
		// negative or the unit has no type table.
		currentObjectUnderCursor = unit;

		if (cursorLine < 0 ||
			cursorColumn < 0) {
			return ;
		}

		if (unit.TypesTable == null) {
			return ;
		}

		int count = unit.TypesTable.Count;

		for (int i = 0; i < count; ++i) {
			IClassBase type = unit.TypesTable[i];

			if (type != null) {
				ITypeDeclaration decl = GetTypeDeclaration(type);

				if (decl != null) {
					if (decl.Region != null) {
						int inside = decl.Region.IsInsideRegion(
							cursorColumn,
							cursorLine
						);

						// The first declaration whose region reports a non-negative value wins.
						// Example: if type A returns -1 and type B returns 0, B is chosen; if both
						// return -1, B becomes the fallback because later negatives overwrite
						// earlier ones.
						if (inside >= 0) {
							currentObjectUnderCursor = decl;
							return ;
						}else if (inside < 0){
							typeOutOfBlock = decl;
						}
					}
				}
			}
		}

		// With no containing type, the last out-of-region declaration replaces the unit. Types
		// without a declaration or region leave the unit in place.
		if (typeOutOfBlock != null) {
			currentObjectUnderCursor = typeOutOfBlock;
		}
	}

	/// <summary>
	/// Returns the declaration keyed by the current projectFile's full name, so it depends on that
	/// field being set. It returns null when the type is null or has no declarations.
	/// </summary>
	private ITypeDeclaration GetTypeDeclaration(IClassBase type) {
		if (type != null) {
			if (type.TypeDeclarations != null) {
				if (type.TypeDeclarations.Count > 0) {
					return type.TypeDeclarations[projectFile.FullName];
				}
			}
		}
		return null;
	}
}
}
