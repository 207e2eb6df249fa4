namespace DocumentationMaintenance {
	using ICSharpCode.SharpZipLib.Zip;
	using Infragistics.Win.UltraWinTabControl;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Editor;
	using Microsoft.VisualStudio.OLE.Interop;
	using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.VisualStudio.Text;
	using TalreLio.CodeObjectModel;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core;
	using TalreLio.Core.ExceptionHandling;
	using TalreLio.Core.Services;
	using TalreLio.Core.Wrappers;
	using TalreLio.GhostDoc;
	using TalreLio.GhostDoc.Platform;
	using TalreLio.Parser;
	using TalreLio.Parser.Services;
	using TalreLio.Util;
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using System.Xml.Serialization;

	// ViewGeneratedXmlCommand
	internal class ViewGeneratedXmlCommand : ActiveCodeDocument {

		/// <summary>
		/// Initializes a new instance of the <see cref="T:ViewGeneratedXmlCommand"/> class.
		/// </summary>
		public ViewGeneratedXmlCommand() : base() {
			this.commandId = 8221;
		}

		/// <summary>
		/// Gets the command status.
		/// </summary>
		/// <returns>Returns the command status.
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public override OLECMDF CommandFlags() {
			// check if DTE is present
			if (this.ApplicationObject == null) {
				// no DTE; don't allow to execute
				return OLECMDF.OLECMDF_SUPPORTED;
			}

			// check type of active window
			if (DTEWrapper.GetActiveWindow((EnvDTE._DTE)this.ApplicationObject).Type != EnvDTE.vsWindowType.vsWindowTypeDocument) {
				// no code window active; don't allow to execute
				return OLECMDF.OLECMDF_SUPPORTED;
			}

			// check if active document is available
			try {
				// Getting the active document can throw; any exception leaves the command visible
				// but disabled.
				if (DTEWrapper.GetActiveDocument((EnvDTE._DTE)this.ApplicationObject) == null) {
					// disable if the current document is not available
					return OLECMDF.OLECMDF_SUPPORTED;
				}
			} catch (Exception) {
				// The Current Document Is Not Available
				return OLECMDF.OLECMDF_SUPPORTED;
			}

			// default
			return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
		}

		/// <summary>
		/// Execute command
		/// </summary>
		/// <param name="in">In param.
		/// </param>
		/// <param name="out">Out param.
		/// </param>
		public override void HandleCommand(IntPtr @in, IntPtr @out) {
			// handled is false here, so the namespace warning is shown to the user.
			this.RunPreview(this.ApplicationObject, false, true);
		}

		/// <summary>
		/// Runs the specified handled.
		/// </summary>
		/// <param name="dte">The DTE.
		/// </param>
		/// <param name="handled">if set to <c>true</c> [handled].
		/// </param>
		/// <param name="asPreview">if set to <c>true</c> [as preview].
		/// </param>
		public void RunPreview(EnvDTE._DTE dte, bool handled, bool asPreview) {
			// Get ServiceManager
			IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
			// Fetched before the try so the outer catch can log through it.
			IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

			// Stays true if the lookup tables fail with anything other than a missing file, and
			// the command then carries on.
			bool _CanAutoComment = true;

			try {
				LookupTables.IsReady();
				_CanAutoComment = LookupTables.GetActive();
			} catch (FileNotFoundException) {
				// A missing file shows the dialog and ends the command without a preview.
				using (AboutDialog notFoundForm = new AboutDialog()) {
					DialogResult _Result = notFoundForm.ShowDialog(this.GetWinWrapper());
				}
				return;
			}
			catch (Exception ex) {
				UnhandledExceptionManager.LogExceptionHandler("ViewGeneratedXmlCommand", ex);
			}

			try {
				string selectedText;
				bool objectFound = this.GetObjectUnderCursor(false, out selectedText);

				// preview command
				if (ObjectUnderCursor == null)
				{
					// C++ projects resolve the object through the code model further down, so a
					// null object is traced only for other languages.
					if (CurrentProjectFile != null && CurrentProjectFile.Project != null && CurrentProjectFile.Project.Language != ProjectLanguage.CPlusPlus)
						UnhandledExceptionManager.LogHandler("ViewGeneratedXmlCommand->Execute, _currentObjectUnderCursor is null.");
				}

				// _projectFile is only set within GetObjectUnderCursor
				if (CurrentProjectFile == null) {
					UnhandledExceptionManager.LogHandler("ViewGeneratedXmlCommand->Execute, _projectFile is Null");
					return;
				}

				// also not sure how this can happen
				if (CurrentProjectFile.Project == null) {
					UnhandledExceptionManager.LogHandler("ViewGeneratedXmlCommand->Execute, project is Null");
					return;
				}

				// namespace
				if (ObjectUnderCursor is INamespaceDeclaration) {
					// Callers that pass handled as true get no warning, only the trace.
					if (!handled) {
						GrowlMessageService messageService =
								(GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService));
						messageService.ShowWarningMessage("Comment Preview is not available for the namespace, please select a member or a type.");
					}
					UnhandledExceptionManager.LogHandler("ViewGeneratedXmlCommand->Execute, _currentObjectUnderCursor is INamespaceDeclaration.");
					return;
				}

				// The rest of the command works on the declaration in the current project file
				// rather than on the merged type.
				if (ObjectUnderCursor is IClassBase) {
					// get class declaration
					ObjectUnderCursor = this.GetClassDeclaration((IClassBase)ObjectUnderCursor);
				}

				if (CurrentProjectFile.Project.Language == ProjectLanguage.CPlusPlus) {
					string currentClass = string.Empty;
					// C++ needs a second lookup through the code model; if it fails, nothing is
					// previewed.
					if (!this.GetCodeElementUnderCursor(false, CodeLanguage.CPlusPlus, ref currentClass)) {
						UnhandledExceptionManager.LogHandler("ViewGeneratedXmlCommand->Execute, GetObjectUnderCursorUsingCodeDom is Null");
						return;
					}
				}

				// initialize progress monitor
				IDoubleProgressMonitor progressMonitor = null;

				SolutionLoader parserService = (SolutionLoader)ServiceManager.Services.GetService(typeof(ParserService));
				HelpDocumentationBuilder documentationBuilder = (HelpDocumentationBuilder)ServiceManager.Services.GetService(typeof(HelpDocumentationBuilder));

				bool waitDialogShown = false;
				// The wait dialog is shown only when there is no output path yet; waitDialogShown
				// makes the finally block and the early exits touch it only in that case.
				if (documentationBuilder.GetOutputPath() == null) {
					documentationBuilder.ShowWaitDialog(this.GetWinWrapper());
					waitDialogShown = true;
				}

				try {
					// generate XML comment
					EnvDTE.Document activeDocument = DocumentLocator.FindPeekDocument((EnvDTE._DTE)this.ApplicationObject);
					CodeLanguage language = CodeLanguage.CSharp;
					string documentLanguage = activeDocument.Language;
					if (documentLanguage == CSharpLanguageName) {
						language = CodeLanguage.CSharp;
					} else if (documentLanguage == CppLanguageName) {
						language = CodeLanguage.CPlusPlus;
					} else if (documentLanguage == BasicLanguageName) {
						language = CodeLanguage.Basic;
					} else if (documentLanguage == TypeScriptLanguageName) {
						language = CodeLanguage.TypeScript;
					} else if (this.IsScriptLanguage(activeDocument, activeDocument.Language)) {
						language = CodeLanguage.Javascript;
					} else {
						// Not a supported language - nothing to do
						return;
					}

					#region More Script checks
					// Script and only a couple of proper checks to not generate there
					if (language == CodeLanguage.Javascript) {
						bool javascriptFuncCheck = false;

						if (ObjectUnderCursor is IScriptFunction) {
							javascriptFuncCheck = true;
						} else if (ObjectUnderCursor is IScriptVariable) {
							javascriptFuncCheck = true;
						}

						if (ObjectUnderCursor is IMethod) {
							IMethod method = (IMethod)ObjectUnderCursor;
							// A nameless constructor with no parameters stands for plain script
							// rather than a real function, so it is rejected too.
							if (method.IsConstructor && method.Name == "" && (method.Parameters == null || method.Parameters.Count == 0)) {
								javascriptFuncCheck = true;
							}
						}

						if (javascriptFuncCheck) {
							// Not a valid script function just javascript so exit now that we have actually tried to determine it...
							UnhandledExceptionManager.LogHandler("ViewGeneratedXmlCommand->Run: Javascript is not supported");

							GrowlMessageService messageService =
									(GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService));
							messageService.ShowWarningMessage("Preview is not supported for Javascript.");
							return;
						}
					}
					#endregion

					#region C++
					if (language == CodeLanguage.CPlusPlus) {
						// dont support this for C++ unmanaged projects yet
						if (CurrentProjectFile == null || CurrentProjectFile.Project == null || !CurrentProjectFile.Project.IsManaged) {
							// Close the wait dialog before the warning so the message is not
							// hidden behind it.
							if (waitDialogShown) {
								documentationBuilder.CloseWaitDialog();
							}

							GrowlMessageService messageService =
									(GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService));
							messageService.ShowWarningMessage(TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName + " cannot generate preview for C++ project.");
							return;
						}
					}
					#endregion

					// For C++ this may be null without being an error; the C++ branch below
					// handles that case.
					ICompilationUnit currentCompilationUnit = GetCompilationUnit(progressMonitor);
					// If we don't have any meta data for this file and its not cpp thats an issue...
					if (currentCompilationUnit == null && language != CodeLanguage.CPlusPlus) {
						if (waitDialogShown) {
							documentationBuilder.CloseWaitDialog();
						}

						GrowlMessageService messageService =
									(GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService));
						messageService.ShowWarningMessage(TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName + " cannot generate preview for this file as it wasn’t open as part of a project/solution.");
						return;
					}

					if (currentCompilationUnit != null) {
						if (currentCompilationUnit.Project != null) {
							// A null object or the whole compilation unit means no member was
							// resolved yet, so the type is resolved from the cursor position.
							if (ObjectUnderCursor == null || ObjectUnderCursor is ICompilationUnit) {
								// get method/class under cursor (from TypesTable)
								this.GetCurrentMember(currentCompilationUnit);
							}

							// The enum is what gets serialized, so an enum member is replaced by
							// its parent enum's declaration for the member's own file.
							if (ObjectUnderCursor is IEnumMember) {
								// get the enum as that's what's serialized...
								ObjectUnderCursor = ((IEnum)((IEnumMember)ObjectUnderCursor).Parent).TypeDeclarations[((IEnumMember)ObjectUnderCursor).Unit.ProjectFile.FullName];
							}

							string xml = documentationBuilder.BuildDocumentation(dte, ObjectUnderCursor, currentCompilationUnit, asPreview, _CanAutoComment, false, false, (string)null,
							                                                      new ApiTopicWriter.MemberSource(ObjectUnderCursor, LastSelectionResult));

							// An empty result shows nothing and leaves the preview window
							// unchanged.
							if (xml == null || xml.Trim().Length == 0) {
								if (waitDialogShown) {
									documentationBuilder.StartProgressTimer();
								}
								return;
							}

							IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
							if (packageService == null) {
								return;
							}

							// Instance 0 with create set to true returns the single preview window
							// and creates it if it is not open yet.
							CommentPreviewToolWindow cptw = ((VsPackage)packageService.Package).FindToolWindow(typeof(CommentPreviewToolWindow), 0, true) as CommentPreviewToolWindow;
							if (cptw == null) {
								return;
							}

							IVsWindowFrame frame = cptw.Frame as IVsWindowFrame;
							// A failed HRESULT becomes an exception and is logged by the outer
							// catch.
							ErrorHandler.ThrowOnFailure(frame.Show());
							cptw.ShowComment(currentCompilationUnit.Project.Language, xml);
							return;
						}
					}

					// Reached when there is no compilation unit, which is allowed only for C++, or
					// when the unit has no project; the C++ preview is built from the project file
					// instead.
					if (CurrentProjectFile.Project != null) {
						if (CurrentProjectFile.Project.Language == ProjectLanguage.CPlusPlus) {
							string xml = documentationBuilder.BuildHelpFile(dte, ObjectUnderCursor, CurrentProjectFile, progressMonitor, asPreview,
							                                                 false, _CanAutoComment, new ApiTopicWriter.MemberSource(ObjectUnderCursor, LastSelectionResult));

							if (xml == null || xml.Trim().Length == 0) {
								if (waitDialogShown) {
									documentationBuilder.StartProgressTimer();
								}
								return;
							}

							IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
							if (packageService == null) {
								return;
							}

							CommentPreviewToolWindow cptw = ((VsPackage)packageService.Package).FindToolWindow(typeof(CommentPreviewToolWindow), 0, true) as CommentPreviewToolWindow;
							if (cptw == null) {
								return;
							}

							IVsWindowFrame frame = cptw.Frame as IVsWindowFrame;
							ErrorHandler.ThrowOnFailure(frame.Show());
							cptw.ShowComment(ProjectLanguage.CPlusPlus, xml);
							return;
						}
					}

					// Reached only when neither a compilation unit with a project nor a C++
					// project was available.
					UnhandledExceptionManager.LogHandler("ViewGeneratedXmlCommand->Execute, unit is Null.");
				} finally {
					if (waitDialogShown) {
						documentationBuilder.StartProgressTimer();
					}
				}
			} catch (WarningException) {
				// Ignore warning
			} catch (Exception ex) {
				handledExceptionService.LogExceptionHandler(ex);
			}
		}

		internal static ICompilationUnit GetCompilationUnit(IDoubleProgressMonitor monitor)
		{
			EnvDTE.ProjectItem projectItem = null;
			EnvDTE.Project project = null;
			EnvDTE.TextSelection textSelection = null;
			EnvDTE.TextDocument textDocument = null;
			EnvDTE.Document doc = null;

			EnvDTE80.DTE2 apl = ((AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService))).ApplicationObject;
			EnvDTE.Window activeWindow = DTEWrapper.GetActiveWindow(apl);

			// Get document data
			doc = DocumentLocator.FindPeekDocument(apl);
			if (doc == null) {
				return null;
			}

			textDocument = doc.Object("TextDocument") as EnvDTE.TextDocument;
			if (textDocument == null) {
				return null;
			}

			// Get project
			try {
				// Documents outside a project can throw here instead of returning null.
				projectItem = doc.ProjectItem;
			} catch (ArgumentException) {
				return null;
			}
			if (projectItem == null) {
				return null;
			}

			try {
				project = projectItem.ContainingProject;
			} catch (COMException) {
				return null;
			}
			if (project == null) {
				return null;
			}

			IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
			IProject actualProject = null;
			// The solution's projects are looked up by the DTE project's file (the solution keys them by it).
			if (projectService.CurrentOpenSolution != null) {
				actualProject = projectService.CurrentOpenSolution.Projects[project.FullName];
			}

			IProjectFile actualProjectFile = null;
			if (actualProject == null) {
				// Support C++ projects.
				if (String.Compare(project.Kind, @"{d954291e-2a0b-460d-934e-dc6b0785db48}", StringComparison.InvariantCultureIgnoreCase) == 0) {
					if (String.Compare(projectItem.Kind, @"{6bb5f8ee-4483-11d3-8bcf-00c04f8ec28c}", StringComparison.InvariantCultureIgnoreCase) == 0) {
						// Let's dig this a bit...
						string fileName = FileUtilityService.GetProjectItemFilePath(projectItem);
						if (fileName != null) {
							if (FileUtilityService.IsValidFileName(fileName)) {
								// Need the ProjectFile seeing as the current project couldn't get found...
								ProjectFileCollection projectFilesFromFileName = projectService.GetProjectFilesByFileName(fileName);
								if (projectFilesFromFileName != null) {
									for (int index = 0; index < projectFilesFromFileName.Count; index++) {
										// Find first value
										if (projectFilesFromFileName[index] != null) {
											// The first non-null project file that matches the
											// path wins.
											actualProjectFile = projectFilesFromFileName[index];

											// Need the correct project so that the type of project is correctly determined when creating the comment XML.
											actualProject = actualProjectFile.Project;
											break;
										}
									}
								}
							}
						}
					}
				}
			}

			if (actualProject == null) {
				return null;
			}

			// A project with no files cannot hold the document.
			if (actualProject.ProjectFiles.Count == 0) {
				return null;
			}

			// Detect active ProjectFile in project
			if (actualProjectFile == null) {
				// Project files are keyed by the document's full path; a document not in the
				// project yields null.
				actualProjectFile = actualProject.ProjectFiles[doc.FullName];
				if(actualProjectFile == null) {
					return null;
				}
			}

			//create snapshot to avoid deadlock in case of file change
			bool caseSensitiveProject = actualProjectFile.Project.CaseSensitive;

			// Get namespace
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			IParseInformation parserInformation = null;
			try {
				if (monitor != null) {
					monitor.BeginProgress("Parsing...", 1);
					monitor.Worked("Processing \"" + WindowHelper2.ShortenPath(actualProjectFile.FullName + "\"", 50), 1);
					monitor.TotalWorked();
				}

				UnhandledExceptionManager.IsLogToOutputWindow = true;

				// If parsing throws, the exception is logged and parserInformation stays null, so
				// null is returned below.
				parserInformation = parserService.ParseFile(actualProjectFile, Languages.All);

				if (monitor != null) {
					monitor.Done();
				}
			} catch (Exception ex) {
				((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
			}

			if (parserInformation == null || parserInformation.CompilationUnit == null) {
				// no parse result
				return null;
			}

			// get insert position
			AmbienceAddInService.LineChanged = false;
			try {
				// Reading the selection can throw; without a selection null is returned even
				// though parsing succeeded.
				textSelection = textDocument.Selection;
			} catch (COMException) {
			}
			if (textSelection == null) {
				return null;
			}

			// return result
			ICompilationUnit unit = parserInformation.CompilationUnit;
			parserInformation = null;
			return unit;
		}

		/// <summary>
		/// Gets the current member.
		/// </summary>
		/// <param name="currentCompilationUnit">The current compilation unit.</param>
		private void GetCurrentMember(ICompilationUnit currentCompilationUnit) {
			object defaultResult = null;

			// The compilation unit itself is the fallback when no type matches or the cursor
			// position is negative.
			ObjectUnderCursor = currentCompilationUnit;
			if ((CursorLine >= 0) && (CursorColumn >= 0)) {
				ClassBaseCollection ctrl = currentCompilationUnit.TypesTable;
				if (ctrl != null) {
					int iCnt = ctrl.Count;
					for (int i = 0; i < iCnt; i++) {
						IClassBase item = ctrl[i];
						ITypeDeclaration classDeclaration = this.GetClassDeclaration(item);
						if (classDeclaration != null) {
							if (classDeclaration.Region != null) {
								// A non-negative result counts as inside the type, and the first
								// such type in TypesTable order wins. Every negative result
								// overwrites the fallback, so it ends as the last type with a
								// region; with three types and the cursor in none, the third is
								// chosen.
								int classRelation = classDeclaration.Region.IsInsideRegion(CursorColumn, CursorLine);
								if (classRelation >= 0) {
									ObjectUnderCursor = classDeclaration;
									return;
								} else if (classRelation < 0) {
									defaultResult = classDeclaration;
								}
							}
						}
					}

					if (defaultResult != null) {
						ObjectUnderCursor = defaultResult;
					}
				}
			}
		}

		/// <summary>
		/// Gets the class declaration.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns>
		/// Returns the class declaration for the parameter <paramref name="type"/>; or <c>null</c>
		/// if a class declartion cannot be found.
		/// </returns>
		private ITypeDeclaration GetClassDeclaration(IClassBase type) {
			if (type != null) {
				if (type.TypeDeclarations != null) {
					if (type.TypeDeclarations.Count > 0) {
						// Picks the declaration that belongs to the current project file, since a
						// type can have declarations in several files.
						return (ITypeDeclaration)type.TypeDeclarations[CurrentProjectFile.FullName];
					}
				}
			}

			return null;
		}
	}
}
