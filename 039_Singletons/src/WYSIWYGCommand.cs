/*
 * Opens a visual comment editor for the code element under the cursor in the active Visual Studio
 * document. QueryStatus enables the command only when a document window with an active document is
 * current. Exec calls Run, which checks solution loading and licensing, vets the element against
 * the project and document language, parses the file through GetCompilationUnit, generates the XML
 * documentation text and shows it in a modal WysiwygForm. The form is kept in _wysiwygForm and
 * refilled on later runs unless the DontCacheCommentEditor property is true.
 * FixCurrentObjectUnderCursor and GetTypeDeclaration narrow a compilation unit or class to the
 * type declaration that belongs to the current project file.
 */
using System;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using Microsoft.Win32;
using System.IO;
using System.Xml.Serialization;
using EnvDTE;
using TalreLio.GhostDoc;
using TalreLio.Parser.Services;
using TalreLio.Core.Services;
using Microsoft.VisualStudio.OLE.Interop;
using System.Security.Principal;
using System.ComponentModel;
using System.Web.Services.Description;
using TalreLio.Core.ExceptionHandling;
using System.Reflection;
using EnvDTE80;
using TalreLio.Core.Wrappers;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using TalreLio.Core;

namespace Singletons
{
	/// <summary>
	/// Keeps a single WysiwygForm between invocations, so a later run can refill it through
	/// SetFields instead of constructing a new one.
	/// </summary>
	class WysiwygCommand: CommandBase
	{
		/// <summary>
		/// Index passed to SetWindowLongPtr to replace a window's owner; it makes the IDE main
		/// window the owner of the editor form.
		/// </summary>
		private const int GWL_HWNDPARENT = -8;

		/// <summary>
		/// Null until the first run that reaches the form; closed and reset to null at the start of
		/// a run when DontCacheCommentEditor is true.
		/// </summary>
		private WysiwygForm _wysiwygForm;
        public WysiwygCommand()
		{
			// Identifier under which this command is queried and executed.
			CommandId = 8243;
		}
        /// <summary>
        /// Reports the command as supported but disabled unless a DTE exists, the active window is
        /// a document window and an active document can be read; an exception while reading the
        /// document also leaves it disabled.
        /// </summary>
        [SpecialName]
        public override OLECMDF QueryStatus()
		{
			if(GetDte() == null)
			{
				return OLECMDF.OLECMDF_SUPPORTED;
			}
			if(TalreLio.Core.Wrappers.DTEWrapper.GetActiveWindow(GetDte()).Type != vsWindowType.vsWindowTypeDocument)
			{
				return OLECMDF.OLECMDF_SUPPORTED;
			}
			try
			{
				Document activeDocument = TalreLio.Core.Wrappers.DTEWrapper.GetActiveDocument(GetDte());

				if(activeDocument == null)
				{
					return OLECMDF.OLECMDF_SUPPORTED;
				}
			}
			catch(Exception)
			{
				return OLECMDF.OLECMDF_SUPPORTED;
			}
			return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
		}

		/// <summary>
		/// The interop arguments are ignored; the run is not quiet, documents the selected object
		/// and does not import a file.
		/// </summary>
		public override void Exec(System.IntPtr pvaIn, System.IntPtr pvaOut)
		{
			Run(GetDte(), false, true, false);
		}

		/// <summary>
		/// Ends with a message while the solution is still loading. Every later check returns at
		/// its first failure, and each exit taken after the wait cursor is shown hides or ends the
		/// cursor first, with the finally block as the last guard.
		/// </summary>
		public void Run(EnvDTE._DTE dte, bool quiet, bool documentSelectedObject, bool importFile)
		{
			IMessageService2 messageService = (IMessageService2) ServiceManager.Services.GetService(typeof (IMessageService2));

			if(SolutionStateService.GetInstance().IsSolutionLoading())
			{
				UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run: solution loading...");
				messageService.ShowMessage("The action cannot be performed at this time - Visual Studio still loading the project.");
				return;
			}
			IPropertyService propertyService = (IPropertyService) ServiceManager.Services.GetService(typeof (IPropertyService));
			IHandledExceptionService exceptionService = (IHandledExceptionService) ServiceManager.Services.GetService(typeof (IHandledExceptionService));
			// flag1 stays true if initialization throws anything other than FileNotFoundException,
			// because that catch only reports the error and the run continues; only IsLicensed can
			// set it false.
			bool flag1 = true;
			
			try
			{
				AddInStartup.EnsureInitialized();
				flag1 = AddInStartup.IsLicensed();
			}
			catch(System.IO.FileNotFoundException)
			{
				// A missing file during initialization shows ErrorDialog owned by the IDE window
				// and ends the run; the finally disposes the dialog even if ShowDialog throws.
				ErrorDialog dialog = new ErrorDialog();

				try
				{
					DialogResult dialogResult = dialog.ShowDialog(GetOwnerWindow());
				}
				finally
				{
					if(dialog != null)
					{
						dialog.Dispose();
					}
				}
				return;
			}
			catch(Exception exception)
			{
				ErrorReporter.Report("WYSIWYGCommand", exception);
			}

			// Set true once the wait cursor is shown and back to false wherever it is hidden or
			// ended, so the cursor is closed once across the early returns and the finally block.
			bool isProgressFinished = false;
            IWaitCursor waitCursor = (IWaitCursor) ServiceManager.Services.GetService(typeof (IWaitCursor));

			try
			{
                string reasonThatThereIsNoObjectUnderCursor;
                bool canDocument = CanDocument(false, out reasonThatThereIsNoObjectUnderCursor);

                // With no element under the cursor, a non C++ project continues only when it is C#
                // or Visual Basic, the version constant is at least 15 and CanWysiwyg accepts the
                // matching CodeLanguage. C++ projects fall through to the CodeDom lookup further
                // down.
                if (_currentObjectUnderCursor == null)
                {
                    if (_projectFile.Project.Language != ProjectLanguage.CPlusPlus)
                    {
                        bool canWysiwyg = false;
                        if (_projectFile.Project.Language == ProjectLanguage.CSharp ||
                            _projectFile.Project.Language == ProjectLanguage.VisualBasic)
                        {
                            if (TalreLio.Core.Constants.VersionAsInt >= 15)
                            {
                                if (CanWysiwyg(false, (_projectFile.Project.Language == ProjectLanguage.CSharp ?
                                    CodeLanguage.CSharp : CodeLanguage.VisualBasic)))
                                {
                                    canWysiwyg = true;
                                }
                            }
                        }
                        if (!canWysiwyg)
                        {
                            messageService.ShowMessage("There is no code element under cursor.");
                            Logger.Write("WYSIWYGCommand->Execute, _currentObjectUnderCursor is null.");
                            return;
                        }
                    }
                }

                // These checks end the run with a message and a log entry before any wait cursor
                // or parsing is started.
                if (_projectFile == null)
				{
					messageService.ShowMessage("There is no project file available.");

					Logger.Write("WYSIWYGCommand->Execute, _projectFile is Null");
					return;
				}

				if(_projectFile.Project == null)
				{
					messageService.ShowMessage("There is no project available.");

					Logger.Write("WYSIWYGCommand->Execute, project is Null");
					return;
				}

				// Namespaces are refused directly; the nested check below also refuses script
				// module and script namespace objects that derive from the resolved token type.
				if(_currentObjectUnderCursor is INamespaceDeclaration)
				{
					messageService.ShowMessage("Visual Editing is not available for the namespace, please select a member or a type.");

					Logger.Write("WYSIWYGCommand->Execute, _currentObjectUnderCursor is INamespaceDeclaration.");
					return;
				}


				// Every provider result is checked for null first, so when a type cannot be
				// resolved this check is skipped instead of failing.
				if(_currentObjectUnderCursor!= null)
				{
					if(NamespaceTypeProvider.GetNamespaceType() != null)
					{
						if(TypeTokenProvider.Resolve() != null)
						{
							if(_currentObjectUnderCursor.GetType().IsSubclassOf(TypeTokenProvider.Resolve()))
							{
								if(_currentObjectUnderCursor.GetType() == ScriptModuleTypeProvider.Resolve()
									|| _currentObjectUnderCursor.GetType() == ScriptNamespaceTypeProvider.Resolve())
								{
									messageService.ShowMessage("Visual Editing is not available for the namespace, please select a member or a type.");

									Logger.Write("WYSIWYGCommand->Execute, _currentObjectUnderCursor is INamespaceDeclaration.");
									return;
								}
							}
						}
					}
				}

				// A class is swapped for its declaration in the current project file, which can be
				// null and then ends the run at the null check below.
				if(_currentObjectUnderCursor is IClassBase)
				{
					_currentObjectUnderCursor = GetTypeDeclaration((IClassBase) _currentObjectUnderCursor);
				}

                // For C++ projects the element is looked up through CodeDom; if that lookup fails
                // the run ends with a log entry and no message.
                if (_projectFile.Project.Language == ProjectLanguage.CPlusPlus)
				{
					string filePath = String.Empty;
					if(!GetObjectUnderCursorUsingCodeDom(false, CodeLanguage.CPlusPlus, ref filePath)) 
					{
						Logger.Write("WYSIWYGCommand->Execute, GetObjectUnderCursorUsingCodeDom is Null");
						return;
					}
				}
				if (_currentObjectUnderCursor == null)
				{
					return;
				}

				IDoubleProgressMonitor progressmMonitor = null;
                IParserServiceHost parserServiceHost = (IParserServiceHost)ServiceManager.Services.GetService(typeof (ParserService));

                // Shows the wait cursor and pumps the message loop so the cursor is drawn before
                // the slower work begins.
                waitCursor.Show(GetOwnerWindow());
				isProgressFinished = true;
				Application.DoEvents();

				EnvDTE.Document activeDocument2 = DteHelper.GetActiveDocument(GetDte());

				CodeLanguage codeLanguage1 = CodeLanguage.Invalid;
				
				// Maps the document's language name to a CodeLanguage; an unrecognized language
				// that is not JavaScript ends the run without a message, and the finally block
				// ends the wait cursor.
				switch(activeDocument2.Language)
				{
					case CSharpLanguageName:
					{
						codeLanguage1 = CodeLanguage.CSharp;
						break;
					}
					case CPlusPlusLanguageName:
					{
						codeLanguage1 = CodeLanguage.CPlusPlus;
						break;
					}
					case BasicLanguageName:
					{
						codeLanguage1 = CodeLanguage.VisualBasic;
						break;
					}
					case WebPagesRazorLanguageName:
					{
						codeLanguage1 = CodeLanguage.CsHtml;
						break;
					}
					default:
					{
						if(IsJavaScriptDocument(activeDocument2, activeDocument2.Language))
						{
							codeLanguage1=CodeLanguage.Javascript;
						}
						else
						{
							return;
						}
                            break;
                    }
                }

						// JavaScript is refused for script functions, script variables and
						// parameterless constructors; CsHtml is refused in every case. The wait
						// cursor is hidden before the message appears.
						if (codeLanguage1 == CodeLanguage.Javascript || codeLanguage1 == CodeLanguage.CsHtml)
						{
							bool isNotSupported = false;
							
							if(_currentObjectUnderCursor is IScriptFunction || _currentObjectUnderCursor is IScriptVariable)
							{
								isNotSupported = true;
							}
							// A constructor counts only when its name equals
							// ScriptNames.GetConstructorName() and its Parameters are null or
							// empty.
							if(_currentObjectUnderCursor is IMethod)
							{
								IMethod method = (IMethod) _currentObjectUnderCursor;
								if(method.IsConstructor)
								{
									if(Equals(method.Name,ScriptNames.GetConstructorName()))
									{
										if(method.Parameters == null || method.Parameters.Count == 0)
										{
											isNotSupported = true;
										}
									}
								}
							}
							if(codeLanguage1 == CodeLanguage.CsHtml) 
							{
								isNotSupported = true;
							}
							if(isNotSupported)
							{
								if(isProgressFinished)
								{
									waitCursor.Hide();
									isProgressFinished = false;	
								}
								UnhandledExceptionManager.LogHandler("WYSIWYGCommand->Run: TypeScript/Javascript is not supported");
								messageService.ShowMessage("Comment Editor is not supported for TypeScript/Javascript.");
								return;
							}
						}
						// C++ documents always stop here with a message, so GetCompilationUnit is
						// reached only for C#, Visual Basic and JavaScript.
						if(codeLanguage1 == CodeLanguage.CPlusPlus)
						{
							if(isProgressFinished)
							{
								waitCursor.Hide();
								isProgressFinished = false;	
							}
							messageService.ShowMessage(TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName 
								+ " cannot run Comment Editor for C++ project.");
						return;
					}

				// Null means the document has no text, project item, resolvable project or project
				// file, parsing failed, or there is no selection.
				ICompilationUnit compilationUnit = GetCompilationUnit(codeLanguage1, progressmMonitor);

				// A null unit is still tolerated when the object under the cursor derives from the
				// resolved token type; for anything else the run ends with a message.
				if(compilationUnit == null && codeLanguage1 != CodeLanguage.CPlusPlus)
				{
					bool isCShtml = false;
					if(_currentObjectUnderCursor!= null)
					{
						if(NamespaceTypeProvider.GetNamespaceType() != null)
						{
							if(TypeTokenProvider.Resolve() != null)
							{
								if(_currentObjectUnderCursor.GetType().IsSubclassOf(TypeTokenProvider.Resolve()))
								{
									isCShtml = true;
								}
							}
						}
					}
					if(!isCShtml)
					{
						if(isProgressFinished)
						{
							waitCursor.Hide();
							isProgressFinished = false;	
						}
						messageService.ShowMessage(String.Format("Can't open Comment Editor - this file is not part of a project/solution or is excluded in {0} options.",
							TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName));
						return;
					}
				}

				if(progressmMonitor != null)
				{
					progressmMonitor.TotalWorked();
					Application.DoEvents();
				}
				// If the unit is null or has no project, control falls through to the end of the
				// try, where the cursor is ended and the case is logged.
				if(compilationUnit!=null)
				{
					if(compilationUnit.Project != null)
					{


						// When only the whole file is known, FixCurrentObjectUnderCursor narrows
						// it to a type declaration around the cursor.
						if(_currentObjectUnderCursor == null || _currentObjectUnderCursor is ICompilationUnit)
						{
							FixCurrentObjectUnderCursor(compilationUnit);
						}

                        // The documentation text is produced before any form is shown; a null or
                        // whitespace-only result ends the run without opening the editor.
                        String newXmlDocumentation = waitCursor.GenerateDocumentation(dte, _currentObjectUnderCursor, compilationUnit, documentSelectedObject, flag1, false, true, null,
                            new ICodeModelService.CodeElementContext(_currentObjectUnderCursor, _currentProjectFolder));

						if ((newXmlDocumentation == null) || ((newXmlDocumentation.Trim().Length) == 0))
						{
							if(progressmMonitor != null)
							{
								progressmMonitor.Done();
								progressmMonitor.TotalDone();
							}

							if(isProgressFinished)
							{
								waitCursor.End();
								isProgressFinished = false;	
							}
							return;
						}

						if(progressmMonitor != null)
						{
							progressmMonitor.Done();
							progressmMonitor.TotalDone();
						}

						// The wait cursor is ended before the modal form appears so it does not
						// remain over the editor.
						if(isProgressFinished)
						{
							waitCursor.End();
							isProgressFinished = false;	
						}

						// When the property is true, any cached form is closed, with errors from
						// Close ignored, and dropped, so a fresh form is built below.
						if(propertyService.GetProperty("DontCacheCommentEditor",true))
						{
                            if ( (_wysiwygForm != null) )
							{
								UnhandledExceptionManager.LogHandler("WYSIWYGCommand.Exeecute->reset the WysiwygForm");
								try
								{
									_wysiwygForm.Close();
								}
								catch (Exception )
								{
								}
								_wysiwygForm = null;
							}
						}
						DialogResult result = System.Windows.Forms.DialogResult.None;

						// A new form receives its data through the constructor, while a cached one
						// gets the same arguments through SetFields; both paths then center it,
						// set its owner and show it modally.
						if(_wysiwygForm == null)
						{
							_wysiwygForm = new WysiwygForm(newXmlDocumentation, dte, activeDocument2, _currentObjectUnderCursor, compilationUnit, 
								flag1,
								waitCursor.GetSettings(), importFile);


							_wysiwygForm.StartPosition = FormStartPosition.CenterParent;

							AmbienceAddInService ambience = (AmbienceAddInService) ServiceManager.Services.GetService(typeof (AmbienceAddInService));

							if (ambience != null) 
							{
								if(ambience.ApplicationObject != null)
								{
									// Makes the IDE main window the owner of the form, provided
									// the ambience service and its application object exist.
									IntPtr ptrHwnd = NativeHelper.SetWindowLongPtr(
										_wysiwygForm.Handle,
										GWL_HWNDPARENT,
										WindowWrapper.GetHWnd(ambience.ApplicationObject.MainWindow));
								}
							}
							UnhandledExceptionManager.LogHandler("WYSIWYGCommand.Exeecute->show the WysiwygForm");
							result = _wysiwygForm.ShowDialog(GetOwnerWindow());

						}
						else
						{
							_wysiwygForm.SetFields(newXmlDocumentation, dte, activeDocument2, _currentObjectUnderCursor, compilationUnit, 
								flag1,
								waitCursor.GetSettings(), importFile);

							_wysiwygForm.StartPosition = FormStartPosition.CenterParent;

							AmbienceAddInService ambience = (AmbienceAddInService) ServiceManager.Services.GetService(typeof (AmbienceAddInService));

							if (ambience != null) 
							{
								if(ambience.ApplicationObject != null)
								{
									IntPtr ptrHwnd = NativeHelper.SetWindowLongPtr(
										_wysiwygForm.Handle,
										GWL_HWNDPARENT,
										WindowWrapper.GetHWnd(ambience.ApplicationObject.MainWindow));
								}
							}
							UnhandledExceptionManager.LogHandler("WYSIWYGCommand.Exeecute->ShowDialog second time");
							result = _wysiwygForm.ShowDialog(GetOwnerWindow());
						}

						// On OK the path returned by the form becomes the PreparedText of a doc
						// comment element built for the object. An empty path, a missing editor
						// operations service, command 8194 not being a DocumentCommandBase, or a
						// null object ends the run first.
						if (result == DialogResult.OK)
						{
							string filePath = _wysiwygForm.GetPath();

							if(String.IsNullOrEmpty(filePath))
							{
								return;
							}

							IEditorOperationsService editorOperations =
								(IEditorOperationsService) ServiceManager.Services.GetService(typeof(IEditorOperationsService));

							if(editorOperations ==null)
							{
								return;
							}

							int commandId = 8194;
							if(!(editorOperations.GetCommand((uint) commandId) is DocumentCommandBase) || _currentObjectUnderCursor == null)
							{
								return;
							}

							try
							{
								// Failures here are logged, not rethrown: BadImageFormatException
								// goes to the generic handler and any other exception to the log
								// handler.
								DocCommentBase docComment = CodeModelFactory.CreateCodeElement(
									new CodeModelContext(_projectFile),
									_currentObjectUnderCursor, _currentProjectFolder,
									codeLanguage1,
									true, false);

								docComment.PreparedText = filePath;

								string newXmlDoc = docComment.GetTypeComment(true);
							}
							catch (BadImageFormatException ee)
							{
								UnhandledExceptionManager.GenericExceptionHandler("DocumentMember: ", ee);
							}
							catch (Exception exception1)
							{
								UnhandledExceptionManager.LogExceptionHandler("DocumentMember: ", exception1);
							}
						}
						return;
					}
				}

				// Reached only when there is no compilation unit or the unit has no project.
				if(isProgressFinished)
				{
					waitCursor.End();
					isProgressFinished = false;	
				}
				Logger.Write("WYSIWYGCommand->Execute, unit is Null.");
					return;

			}
            catch (WarningException)
            {
                //no exception in this case, just return
                return;
            }
			catch(Exception ex)
			{
				// Other exceptions are logged through the handled-exception service and the run
				// ends quietly; a WarningException is swallowed without logging.
				exceptionService.LogExceptionHandler(ex);
				return;
			}
            finally
            {
                // Ends the wait cursor on every path, including an exception thrown after it was
                // shown.
                if (isProgressFinished)
                {
					waitCursor.End();
					isProgressFinished = false;	
				}
			}
		}

		/// <summary>
		/// Resolves the active document to a project file and parses it. An ArgumentException from
		/// ProjectItem and a COMException from ContainingProject or Selection are swallowed and
		/// lead to null, and a parse exception is logged and also gives null.
		/// </summary>
		internal ICompilationUnit GetCompilationUnit(CodeLanguage codeLanguage, IDoubleProgressMonitor progressMonitor)
		{
			ProjectItem projectItem = null;
			TextSelection textSelection = null;
			Project project = null;
			TextDocument dteDocument = null;
			Document activeDocument1 = null;

			EnvDTE80.DTE2 applicationObject = ((AmbienceAddInService) ServiceManager.Services.GetService(typeof (AmbienceAddInService))).ApplicationObject;
			EnvDTE.Window window = DTEWrapper.GetActiveWindow(applicationObject);
			activeDocument1 = DteHelper.GetActiveDocument(applicationObject);
			if (activeDocument1 == null)
			{
				return null;
			}
			dteDocument = activeDocument1.Object("TextDocument") as TextDocument;
			if (dteDocument == null)
			{
				return null;
			}
			try
			{
				projectItem = activeDocument1.ProjectItem;
			}
			catch(ArgumentException)
			{
			}
			if (projectItem == null)
			{
				return null;
			}
			try
			{
				project = projectItem.ContainingProject;
			}
			catch(COMException)
			{
			}
			if (project == null)
			{
				return null;
			}

			IProjectService projectService = 
				(IProjectService) ServiceManager.Services.GetService(
				typeof (IProjectService));

			IProject currentProject = null;
			// The DTE project is looked up in the open solution by its full name.
			if (projectService.CurrentOpenSolution != null)
			{
				currentProject = projectService.CurrentOpenSolution.Projects[project.FullName];
			}
			IProjectFile projectFile = null;
			// If that lookup fails, a project of the first GUID's kind whose item has the second
			// GUID's kind is searched by file path, and the first non-null project file found is
			// taken.
			if (currentProject == null)
			{
				if (string.Compare(project.Kind, "{d954291e-2a0b-460d-934e-dc6b0785db48}", StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					if (string.Compare(projectItem.Kind, "{6bb5f8ee-4483-11d3-8bcf-00c04f8ec28c}", StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						string filepath = FileUtilityService.GetProjectItemFilePath(projectItem);
						if (filepath!= null)
						{
							if (File.Exists(filepath))
							{
								ProjectFileCollection fileCollection = 
									projectService.GetProjectFilesByFileName(filepath);
								if (fileCollection!=null)
								{
									// k holds the count; the loop stops at the first non-null
									// entry.
									for (int k = fileCollection.Count, i=0;i<k;i++)
									{
										if (fileCollection[i]!=null)
										{
											projectFile = fileCollection[i];
											currentProject = _projectFile.Project;
											break;
										}
									}
								}
							}
						}
					}
				}					
			}

			if (currentProject == null)
			{
				return null;
			}
			if (currentProject.ProjectFiles.Count == 0)
			{
				return null;
			}
			// Otherwise the project file is looked up by the active document's full name.
			if (projectFile == null)
			{
				projectFile = currentProject.ProjectFiles[activeDocument1.FullName];
				if (projectFile== null)
				{
					return null;
				}
			}
			bool flag = projectFile.Project.CaseSensitive;
			IParserService parserService = 
				(IParserService) ServiceManager.Services.GetService(
				typeof (IParserService));
			IParseInformation parseInformation = null;
			try
			{
				if (progressMonitor!=null)
				{
					progressMonitor.BeginProgress("Parsing...", 1);
					progressMonitor.Worked("Processing \"" + NativeHelper.Truncate(projectFile.FullName + "\"", 50), 1);
						progressMonitor.TotalWorked();
				}
				UnhandledExceptionManager.IsLogToOutputWindow = true;
				parseInformation = parserService.ParseFile(projectFile, Languages.CSharp);
				if (progressMonitor != null)
				{
					progressMonitor.Done();
				}
			}
			catch(Exception ex)
			{
				((IHandledExceptionService) ServiceManager.Services.GetService(typeof (IHandledExceptionService))).LogExceptionHandler(ex);
			}
			if (parseInformation == null || parseInformation.CompilationUnit == null)
			{
				return null;
			}
			// Cleared only after parsing produced a compilation unit.
			AmbienceAddInService.LineChanged = false;
			try
			{
				textSelection = dteDocument.Selection;
			}
			catch(COMException )
			{
			}
			// A document without a readable selection gives null even though parsing succeeded.
			if(textSelection == null)
			{
				return null;
			}
			ICompilationUnit compilationUnit = parseInformation.CompilationUnit;
			parseInformation = null;
			return compilationUnit;
		}

        /// <summary>
        /// Starts from the whole unit and, when line and column are both non-negative, walks the
        /// unit's types. The first declaration whose region reports 0 or more from IsInsideRegion
        /// wins and the method returns. Otherwise the last declaration with a region is used, and
        /// with none the unit itself remains. For example, with types A and B where only B contains
        /// the cursor, A is stored as fallback, then B matches and is returned.
        /// </summary>
        private void FixCurrentObjectUnderCursor(ICompilationUnit unit)
		{
			ITypeDeclaration fallback = null;

			_currentObjectUnderCursor = unit;
			if (_cursorColumn>=0)
			{
				if (_cursorLine>=0)
				{
					ClassBaseCollection classBaseCollection = unit.TypesTable;
					if (classBaseCollection != null)
					{
						for (int i = classBaseCollection.Count, j = 0;j<i; j++)
						{
							IClassBase classbase = classBaseCollection[j];
							ITypeDeclaration typeDecleration = GetTypeDeclaration(classbase);
							if (typeDecleration != null)
							{
								if (typeDecleration.Region != null)
								{
									int num3 = typeDecleration.Region.IsInsideRegion(_cursorLine, _cursorColumn);
									if (num3 >= 0)
									{
										_currentObjectUnderCursor = typeDecleration;
										return;
									}
									if (num3 < 0)
									{
										fallback = typeDecleration;
									}
								}
							}
						}
						if (fallback != null)
						{
							_currentObjectUnderCursor = fallback;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the class's declaration looked up by the current project file's full name, or
		/// null when the class is null or has no declarations.
		/// </summary>
		private ITypeDeclaration GetTypeDeclaration(IClassBase classbase)
		{

			if (classbase != null)
			{
				if (classbase.TypeDeclarations != null)
				{
					if (classbase.TypeDeclarations.Count > 0)
					{
						return classbase.TypeDeclarations[_projectFile.FullName];
					}
				}
			}
			return null;
		}

	}
}
