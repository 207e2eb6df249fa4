using System;
using System.Runtime.InteropServices;

using EnvDTE;
using EnvDTE80;

using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using VSLangProj;
using TalreLio.Core.Win32;
using System.IO;
using TalreLio.Core.Extensions;
using TalreLio.CodeObjectModel.Reflection;


namespace TalreLio.Core.Services
{
	/// <summary>
	/// This service defines the main functionalities of the AddIn which are going to be available
	/// for the other services by simply asking for this service.
	/// This service provides access to all regions of a project file through IRegion objects,
	/// to the corresponding text/document objects, to addin configuration properties, etc.
	/// This class represents a service which serves all the functionality of the ambience
	/// addin to the other services through the provided service interface IAmbienceAddInService.
	/// This service makes the bridge between the core project data and the VS.NET objects.
	/// </summary>
	[Serializable]
	public sealed class AmbienceAddInService : AbstractService, IAmbienceAddInService
	{
		/// <summary>
		/// Shared across all instances and not read or written anywhere in this class.
		/// </summary>
		public static bool LineChanged = false;

		#region Constructors
		public AmbienceAddInService()
		{
		}

		public AmbienceAddInService(object appObject, object addInInst)
		{
			this._applicationObject = appObject as DTE2;
			this._addInInstance = addInInst as AddIn;
		}
		#endregion

		#region Members
		private DTE2 _applicationObject;

		private AddIn _addInInstance;

		private string _defaultKeyboardSchema = String.Empty;
		#endregion

		#region Properties
		[DllImport( "User32.dll" )]
		public static extern bool LockWindowUpdate( IntPtr hWndLock );

		public DTE2 ApplicationObject 
		{
			get { 
				// Created lazily from IPackageService when the constructor received no DTE2; stays
				// null while that service is unavailable, so callers must check for null.
				if ( this._applicationObject == null )
				{
					IPackageService packageService = ( IPackageService )ServiceManager.Services.GetService( typeof( IPackageService ) );
					if ( packageService != null )
					{
						this._applicationObject = packageService.GetService( typeof( _DTE ) ) as DTE2;
					}
				}
                return this._applicationObject; 
            }
		}


		public string DefaultKeyboardSchema 
		{
			get { return this._defaultKeyboardSchema; }
			set { this._defaultKeyboardSchema = value; }
		}


		public AddIn AddInInstance 
		{
			get { return this._addInInstance; }
		}
		#endregion
		
		#region Public Methods
		/// <summary>
		/// Gets the tab size from the CSharp Extender Properties.
		/// </summary>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public int GetCSharpTabSize(int defaultValue)
		{
			// Reads the backing field directly and so never triggers the lazy lookup through
			// IPackageService that ApplicationObject performs. The property value arrives as a
			// boxed short and must be unboxed as short before widening.
			if ( this._applicationObject != null )
			{
				try
				{
					Properties properties = this._applicationObject.get_Properties("TextEditor", "CSharp");
					Property propSelected = properties.Item("TabSize");
					if (propSelected != null)
					{
						return (short)propSelected.Value;
					}
				}
				catch (Exception)
				{}
			}
			return defaultValue;
		}

		/// <summary>
		/// Retrieve the tab size for the language
		/// </summary>
		/// <param name="defaultValue"></param>
		/// <param name="language"></param>
		/// <returns></returns>
		public int GetTabSize(int defaultValue, string language)
		{
			if ( this._applicationObject != null )
			{
				Properties properties = null;
				try
				{
					properties = this._applicationObject.get_Properties("TextEditor", language);
				}
				catch ( Exception )
				{
				}
				// When the language has no TextEditor page, falls back to the AllLanguages page;
				// that second call is not guarded and can throw to the caller.
				if ( properties == null )
				{
					properties = this._applicationObject.get_Properties("TextEditor", "AllLanguages");
				}
				try
				{
					foreach ( Property propSelected in properties )
					{
						if ( "TabSize" == propSelected.Name ) 
						{
							// Unboxes as short first because a boxed short cannot be unboxed
							// directly to int.
							return ( int )( short )propSelected.Value;
						}
					}
				}
				catch ( Exception )
				{
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// Gets the existing and already opened TextDocument object for the file-object or opens
		/// the document if the object has not been opened yet.
		/// </summary>
		/// <param name="projectFile"></param>
		/// <returns></returns>
		public TextDocument GetOpenedTextDocument(IProjectFile projectFile)
		{
			// Looks up an already open document first and only opens the file when none is found;
			// the lookup is then repeated because InternalOpenDocument's return value is not used.
			// The result may still be null if the file could not be opened.
			TextDocument textDoc = GetTextDocument(projectFile);
			if (textDoc == null)
			{
				Document document = this.InternalOpenDocument(projectFile.FullName);
				textDoc = GetTextDocument(projectFile);
			}
			//file is not write accessable (readonly or source control status)
			if (!QueryEditProjectFile(projectFile.FullName))
				throw new SaveCanceledException(projectFile.FullName);			
			return textDoc;
		}

		/// <summary>
		/// Gets the existing and already opened TextDocument object for the file or opens
		/// the document if the object has not been opened yet.
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public TextDocument GetOpenedTextDocument(string fileName)
		{
			// Same order as the IProjectFile overload: look up, open on a miss, look up again,
			// then query edit permission.
			TextDocument textDoc = GetTextDocument(fileName);
			if (textDoc == null)
			{
				Document document = this.InternalOpenDocument(fileName);
				textDoc = GetTextDocument(fileName);
			}
			//file is not write accessable (readonly or source control status)
			if (!QueryEditProjectFile(fileName))
				throw new SaveCanceledException(fileName);			
			return textDoc;
		}

		/// <summary>
		/// Gets the existing TextDocument for the given file-object or returns null
		/// if the document is not opened yet.
		/// </summary>
		/// <param name="projectFile"></param>
		/// <returns></returns>
		public TextDocument GetTextDocument(IProjectFile projectFile)
		{
			if (projectFile != null)
			{
				if (this.ApplicationObject != null)
				{
					Solution solutionEnv = null; 
					ProjectItem prItem = null;
					Document document = null;
					try
					{
						solutionEnv = this.ApplicationObject.Solution;
						try
						{
							prItem = solutionEnv.FindProjectItem(projectFile.FullName);
						}
						catch (Exception)
						{
						}

						if (prItem != null)
						{
							try
							{
								document = prItem.Document;
							}
							catch (Exception)
							{
							}
						}

						// Fallback for files in the miscellaneous-files project, which
						// FindProjectItem does not resolve; the IDE's active document is taken as
						// the file's document, which assumes the file is the one currently shown.
						if (document == null)
						{
							IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
							ISolution solution = projectService.CurrentOpenSolution;
							if (solution != null)
							{
								if (solution.MiscFilesProject != null)
								{
									if (solution.MiscFilesProject == projectFile.Project)
									{
										try
										{
											document = ApplicationObject.ActiveDocument;
										}
										catch
										{}
									}
								}
							}
						}

						if (document != null)
						{
							return document.Object(@"TextDocument") as TextDocument;
						}
					}	
					catch ( COMException )
					{
					}
					finally
					{
						TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<Document>(ref document);
						TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<ProjectItem>(ref prItem);
						TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<Solution>(ref solutionEnv);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the existing TextDocument for the given file or returns null
		/// if the document is not opened yet.
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		public TextDocument GetTextDocument(string filePath)
		{
			if (filePath != null)
			{
				if (this.ApplicationObject != null)
				{
					Solution solutionEnv = null; 
					ProjectItem prItem = null;
					Document document = null;
					try
					{
						solutionEnv = this.ApplicationObject.Solution;
						try
						{
							prItem = solutionEnv.FindProjectItem(filePath);
						}
						catch (Exception)
						{
						}

						if (prItem != null)
						{
							try
							{
								document = prItem.Document;
							}
							catch (Exception)
							{
							}
						}

						if (document != null)
						{
							return document.Object(@"TextDocument") as TextDocument;
						}
					}	
					catch ( COMException )
					{
					}
					finally
					{
						TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<Document>(ref document);
						TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<ProjectItem>(ref prItem);
						TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<Solution>(ref solutionEnv);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the file name of the given IDE project if it is of the expected project kind.
		/// </summary>
		/// <param name="projectIDE"></param>
		/// <returns></returns>
		public string GetIDEProjectFileName(Project projectIDE)
		{
			string ideProjectFileName = null;
			try
			{
				if (projectIDE != null)
				{
					//check the project kind
					if (projectIDE.Kind == "{67294A52-A4F0-11D2-AA88-00C04F688DDE}")
					{
						ideProjectFileName = projectIDE.FileName;
					}
				}
			}
			catch (Exception)
			{}
			return ideProjectFileName;
		}
		
		/// <summary>
		/// Opens the given file in the IDE by calling OpenFile, returns the document of the opened window regardless of its type.
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		public Document OpenFileInActiveDocument(string filePath)
		{
			Window window = null;
			try
			{
				window = ApplicationObject.ItemOperations.OpenFile(filePath, "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}");
				if (window != null)
				{
                    return window.Document;
				}
			}
			catch (Exception exc)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.LogExceptionHandler(exc);
			}
			finally
			{
				TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<Window>(ref window);
			}
			return null;
		}
		
		/// <summary>
		/// Gets the fullName without the global namespace part at the beginning.
		/// </summary>
		/// <param name="fullName"></param>
		/// <returns></returns>
		public string GetFullNameWithoutGlobal(string fullName)
		{
			if (fullName != null)
			{
				IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
				//return empty name for global namespace
				if (fullName == parserService.GlobalNamespace)
					return String.Empty;
				// IndexOf finds the global namespace anywhere in the name, yet Substring strips a
				// prefix of its length plus one separator character; for "global.A.B" with global
				// namespace "global" the result is "A.B".
				if (fullName.IndexOf(parserService.GlobalNamespace) < 0)
					return fullName;
				return fullName.Substring(parserService.GlobalNamespace.Length + 1);
			}
			return null;
		}

		/// <summary>
		/// Formats the given region for the given code file (the file which holds the region) wheras the file object itself is not opened at the time.
		/// </summary>
		/// <param name="projectFile"></param>
		/// <param name="region"></param>
		public void FormatProjectFileRegion(IProjectFile projectFile, IRegion region)
		{
			if ( projectFile != null )
			{
				if ( region != null )
				{
					EditPoint startPoint = null;
					EditPoint endPoint = null;
					TextDocument textDoc = null;
					try
					{
						textDoc = GetTextDocument( projectFile );
						if ( textDoc != null )
						{
							startPoint = textDoc.StartPoint.CreateEditPoint();
							// Both points start at the document start and are moved separately, so
							// start and end line and column are 1-based IDE positions.
							endPoint = textDoc.StartPoint.CreateEditPoint();
							startPoint.MoveToLineAndOffset( region.StartLine, region.StartColumn );
							endPoint.MoveToLineAndOffset( region.EndLine, region.EndColumn );
							//do not step back anymore, because MoveToLineAndOffset is fixed in IDE
							FormatRegionInTextDocument(startPoint, endPoint);
						}
					}
					finally
					{
						TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EditPoint>(ref startPoint);
						TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EditPoint>(ref endPoint);
						TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<TextDocument>(ref textDoc);
					}
				}
			}
		}

		/// <summary>
		/// Formats the given region for the given TextDocument which is opened in the IDE.
		/// </summary>
		/// <param name="textDocument"></param>
		/// <param name="startLine"></param>
		/// <param name="startColumn"></param>
		/// <param name="endLine"></param>
		/// <param name="endColumn"></param>
		public void FormatTextDocumentRegion(TextDocument textDocument, int startLine, int startColumn, int endLine, int endColumn)
		{
			if ( textDocument != null )
			{
				EditPoint startPoint = null;
				EditPoint endPoint = null;
				try
				{
					startPoint = textDocument.StartPoint.CreateEditPoint();
					endPoint = textDocument.StartPoint.CreateEditPoint();
					startPoint.MoveToLineAndOffset( startLine, startColumn );
					endPoint.MoveToLineAndOffset( endLine, endColumn );
					//do not step back anymore, because MoveToLineAndOffset is fixed in IDE
					FormatRegionInTextDocument(startPoint, endPoint);
				}
				finally
				{
					TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EditPoint>(ref startPoint);
					TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EditPoint>(ref endPoint);
				}
			}
		}

		/// <summary>
		/// Formats a full ProjectFile
		/// </summary>
		/// <param name="projectFile"></param>
		public void FormatProjectFile(IProjectFile projectFile)
		{
			EditPoint startPoint = null;
			EditPoint endPoint = null;
			TextDocument textDoc = null;
			try
			{
				textDoc = GetTextDocument(projectFile);
				if ( textDoc != null )
				{
					startPoint = textDoc.StartPoint.CreateEditPoint();
					endPoint = textDoc.StartPoint.CreateEditPoint();
					startPoint.StartOfDocument();
					endPoint.EndOfDocument();
					FormatRegionInTextDocument(startPoint, endPoint);
				}
			}
			finally
			{
				TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EditPoint>(ref startPoint);
				TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EditPoint>(ref endPoint);
				TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<TextDocument>(ref textDoc);
			}
		}

		/// <summary>
		/// Formats the given text-range (the editpoints define the range not the offset position!)
		/// </summary>
		/// <param name="startPoint"></param>
		/// <param name="endPoint"></param>
		public void FormatRegionInTextDocument(EditPoint startPoint, EditPoint endPoint)
		{
			if ( startPoint != null )
			{
				if ( endPoint != null )
				{
					try
					{
						startPoint.SmartFormat(endPoint);
					}
					catch (COMException)
					{
						// A COM failure during an edit is turned into SaveCanceledException only
						// when the document's file has the ReadOnly attribute; any other COM error
						// is rethrown unchanged. The same rule applies to Delete, Replace and
						// Insert below.
						if (FileUtilityService.HasAttribute(startPoint.Parent.Parent.FullName, FileAttributes.ReadOnly))
							throw new SaveCanceledException();
						else
							throw;
					}
				}
			}
		}

		/// <summary>
		/// Deletes the given text-range (the editpoints define the range not the offset position!)
		/// </summary>
		/// <param name="startPoint"></param>
		/// <param name="endPoint"></param>
		public void DeleteRegionInTextDocument(EditPoint startPoint, EditPoint endPoint)
		{
			if ( startPoint != null )
			{
				if ( endPoint != null )
				{
					try
					{
						startPoint.Delete(endPoint);
					}
					catch (COMException)
					{
						if (FileUtilityService.HasAttribute(startPoint.Parent.Parent.FullName, FileAttributes.ReadOnly))
							throw new SaveCanceledException();
						else
							throw;
					}
				}
			}
		}

		/// <summary>
		/// Formats the given text replacing the given text-range (the editpoints define the range not the offset position!)
		/// </summary>
		/// <param name="startPoint"></param>
		/// <param name="endPoint"></param>
		public void ReplaceRegionInTextDocument(EditPoint startPoint, EditPoint endPoint, string insertedText)
		{
			if ( startPoint != null )
			{
				if ( endPoint != null )
				{
					try
					{
						startPoint.ReplaceText(endPoint, insertedText, (int)vsEPReplaceTextOptions.vsEPReplaceTextAutoformat);
					}
					catch (COMException)
					{
						if (FileUtilityService.HasAttribute(startPoint.Parent.Parent.FullName, FileAttributes.ReadOnly))
							throw new SaveCanceledException();
						else
							throw;
					}
				}
			}
		}

		/// <summary>
		/// Inserts the given text at the given point without replacing
		/// </summary>
		/// <param name="startPoint"></param>
		/// <param name="insertedText"></param>
		public void InsertTextInTextDocument(EditPoint startPoint, string insertedText)
		{
			if ( startPoint != null )
			{
				try
				{
					startPoint.Insert(insertedText);
				}
				catch (COMException)
				{
					if (FileUtilityService.HasAttribute(startPoint.Parent.Parent.FullName, FileAttributes.ReadOnly))
						throw new SaveCanceledException();
					else
						throw;
				}
			}
		}

		/// <summary>
		/// Adds the project item from the file with the given filename.
		/// </summary>
		/// <param name="currentProjectDTE"></param>
		/// <param name="filePath"></param>
		/// <returns></returns>
		public ProjectItem AddProjectItemFromFile(Project currentProjectDTE, string filePath)
		{
			ProjectItem projItem = null;
			if (currentProjectDTE != null)
			{
				try
				{
					projItem = currentProjectDTE.ProjectItems.AddFromFile(filePath);
				}
				catch (COMException)
				{
					string fileName = null;
					try
					{
						fileName = currentProjectDTE.FileName;
					}
					catch (Exception)
					{
						return null;
					}
					// When the project file name is null the COM exception is swallowed and null
					// is returned, so callers can get null both for a failed add and a missing
					// project.
					if (fileName != null)
					{
						if (FileUtilityService.HasAttribute(fileName, FileAttributes.ReadOnly))
							throw new SaveCanceledException();
						else
							throw;
					}
				}
			}
			return projItem;
		}
		
		/// <summary>
		/// Saves the given TextDocument if it is not write-protected. Returns true if the document has been saved. 
		/// </summary>
		/// <param name="textDocument"></param>
		/// <returns> true if the document has been saved or false if it is write-protected</returns>
		public bool SaveAndCloseDocument(TextDocument textDocument)
		{
			Document document = null;
			bool isReadOnly = false;
			if (textDocument != null)
			{
				// The file is only closed with saving when it is not read-only; a read-only file
				// stays open unchanged and false is returned. If textDocument is null, true is
				// returned although nothing was saved.
				try
				{
					document = textDocument.Parent;
					if (document != null)
					{
						string fileName = document.FullName;
						isReadOnly = FileUtilityService.HasAttribute(fileName, FileAttributes.ReadOnly);
						if (!isReadOnly)
							document.Close(vsSaveChanges.vsSaveChangesYes);
					}
				}
				finally
				{
					TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<Document>(ref document);
				}
			}
			return !isReadOnly;
		}

		/// <summary>
		/// Opens the given document at the given line (starting at 1).
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="line"></param>
		public void NavigateToProjectFileLine(string fileName, int line)
		{
			if (fileName != null)
			{
				if (fileName.Length > 0)
				{
					//open document - if not already opened
					Window window = ApplicationObject.ItemOperations.OpenFile(fileName, "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}");
					Document activeDocument = null;
					try
					{
						activeDocument = ApplicationObject.ActiveDocument;
					}
					catch { }
					
					if (activeDocument != null)
					{
						TextSelection textSelection = (TextSelection)activeDocument.Selection;
						//move the cursor to the selected file and line
						textSelection.MoveToLineAndOffset(line, 1, false);
						//select the line
						textSelection.SelectLine();
					}
				}
			}
		}

		/// <summary>
		/// Creates an EditPoint in the TextDocument of the given projectFile at the given line and column.
		/// </summary>
		/// <param name="projectFile"></param>
		/// <param name="line"></param>
		/// <param name="column"></param>
		/// <returns></returns>
		public object CreateEditPoint(IProjectFile projectFile, int line, int column)
		{
			if (projectFile != null)
			{
				EditPoint editPoint = null;
				EditPoint lineEndPoint = null;
				TextDocument textDoc = null;
				try
				{
					textDoc = GetTextDocument( projectFile );
					if ( textDoc != null )
					{
						editPoint = textDoc.StartPoint.CreateEditPoint();
						lineEndPoint = textDoc.StartPoint.CreateEditPoint();
						lineEndPoint.MoveToLineAndOffset(line, 1);
						lineEndPoint.EndOfLine();
						// Clamps the column to the line end: for a line whose end offset is 20,
						// column 35 gives offset 20, while column 12 gives 12. Equality also takes
						// the end point.
						if (lineEndPoint.LineCharOffset > column)
						{
							editPoint.MoveToLineAndOffset(line, column);
						}
						else
						{
							editPoint.MoveToPoint(lineEndPoint);
						}
						// The returned EditPoint is not released here, so the caller owns it; only
						// the temporary line-end point and the document are released.
						return editPoint;
					}
				}
				finally
				{
					TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<TextDocument>(ref textDoc);
					TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EditPoint>(ref lineEndPoint);
				}
			}
			return null;
		}
		
		/// <summary>
		/// Retrieves the line number from the given edit point.
		/// </summary>
		/// <param name="editPointObj"></param>
		/// <returns></returns>
		public int GetLineFromEditPoint(object editPointObj)
		{
			if (editPointObj != null)
			{
				EditPoint editPoint = editPointObj as EditPoint;
				if (editPoint != null)
				{
					return editPoint.Line;
				}
			}
			// -1 marks a null argument or an object that is not an EditPoint, since valid lines
			// start at 1.
			return -1;
		}

		/// <summary>
		/// Retrieves the line-char-column from the given edit point.
		/// </summary>
		/// <param name="editPointObj"></param>
		/// <returns></returns>
		public int GetColumnFromEditPoint(object editPointObj)
		{
			if ( editPointObj != null )
			{
				EditPoint editPoint = editPointObj as EditPoint;
				if ( editPoint != null )
				{
					return editPoint.LineCharOffset;
				}
			}
			return -1;
		}
		#endregion

		#region Overrides
		public override void UnloadService()
		{
		}
		#endregion

		#region Private Members
		/// <summary>
		/// Opens the file in the code view while the current document is kept active, and returns
		/// the opened Document or null when opening throws. The window lock and the reactivation in
		/// finally are both tied to a non-null active document, so with no active document neither
		/// happens.
		/// </summary>
		private Document InternalOpenDocument(string filePath)
		{
			Document activeDocument = null;
			try
			{
				activeDocument = ApplicationObject.ActiveDocument;
			}
			catch {}
			if (activeDocument != null)
			{
				try
				{
					// Freezes painting of the main window so opening and then reactivating does
					// not flicker; the matching unlock with IntPtr.Zero is in finally and only
					// runs when the lock was attempted.
					LockWindowUpdate(new IntPtr(ApplicationObject.MainWindow.HWnd));
				}
				catch (Exception)
				{}
			}

			Window window = null;
			try
			{
				window = ApplicationObject.ItemOperations.OpenFile(filePath, "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}");
				// Pumps pending messages so the new window finishes loading before its Document is
				// read.
				System.Windows.Forms.Application.DoEvents();
				return window.Document;
			}
			catch ( System.IO.FileLoadException )
			{
				//Should not be handled - VS handles this in an own way by adiing the messagebox
			}
			catch (Exception exc)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.LogExceptionHandler(exc);
			}
			finally
			{
				try
				{
					if (activeDocument != null)
					{
						// Brings the previously active document back to the front, so opening a
						// file for editing does not change which document the user sees.
						activeDocument.Activate();
						System.Windows.Forms.Application.DoEvents();
					}
				}
				catch (COMException)
				{}
				if (activeDocument != null)
				{
					try
					{
						LockWindowUpdate(IntPtr.Zero);
					}
					catch (Exception)
					{}
				}
				TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<Window>(ref window);
				TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<Document>(ref activeDocument);
			}
			return null;
		}

		/// <summary>
		/// Returns true unless the file is both reported non-editable with status bit 256 set and,
		/// after a QueryEditFiles call that neither returns 0 nor yields QER_EditOK, result flag 32
		/// is set and the file still carries the ReadOnly attribute. Every other path, including a
		/// missing text manager or a nonzero status result, allows the edit.
		/// </summary>
		private static bool QueryEditProjectFile(string filePath)
		{
			IPackageService packageService = ( IPackageService )ServiceManager.Services.GetService( typeof( IPackageService ) );
			IVsTextManager txtManager = packageService.GetService( typeof ( SVsTextManager ) ) as IVsTextManager;
			int nonEditable, statusFlags;
			if ( txtManager != null )
			{
				int result;														
				result = txtManager.GetBufferSccStatus2(filePath, out nonEditable, out statusFlags);
				if (result == 0)
				{
					// Only this combination leads to a QueryEditFiles call; a buffer with
					// nonEditable set but without bit 256 falls through to true without asking.
					if (nonEditable != 0 && (statusFlags & 256) == 256)
					{
						IVsQueryEditQuerySave2 queryEditQuerySave = (IVsQueryEditQuerySave2)packageService.GetService(typeof(SVsQueryEditQuerySave));
						string[] files = new string[] {filePath};
						uint editVerdict;
						uint editResultFlags;						
						// Passes 64 as the query flags and a single file; the verdict is checked
						// against QER_EditOK, and when it is not OK only result flag 32 together
						// with a ReadOnly attribute on disk turns the answer into false.
						result = queryEditQuerySave.QueryEditFiles(64u, 1, files, 
							null, null, out editVerdict, out editResultFlags);
						//Was user OK with edit?
						if ((result == 0) && (editVerdict == (uint)tagVSQueryEditResult.QER_EditOK))
						{
							//User allowed the Edit
							return true;
						}
						else if ((editResultFlags & 32u) == 32u)
						{
							//File is under source control and checkout failed - error status not circumstance
							if ((File.GetAttributes(filePath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
							{
								// A failed or refused edit on a file that is no longer read-only
								// still returns true at the end of the method.
								return false;
							}
						}
					}
				}
			}
			return true;
		}
		#endregion
	}
}
