/*
 * Implements a Visual Studio command that writes XML documentation comments for a whole type in
 * the active editor: the type under the caret, its members and any nested types declared in the
 * same file. Exec checks the environment, works out the document's language and calls
 * IsSelectionValid, which stores the target in DocumentState.CurrentObjectUnderCursor. It then
 * branches on what that target is: a syntax node (walked by reflection in CollectNestedObjects), a
 * code-model IType (CollectMembers), a TypeScript type (CollectTypeScriptMembers) or an EnvDTE
 * code element (DocumentCodeElements). The collecting paths put members into a SortedDictionary
 * ordered by source region and then document them from the last one to the first. All the edits
 * run inside one undo context while the main window's repainting is locked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.Wrappers;
using TalreLio.GhostDoc;
using CodeLanguage = TalreLio.GhostDoc.CodeLanguage;

namespace Singletons
{
	internal class DocumentTypeCommand : DocumentCommandBase
	{
		private const string SelectTypeMessage = "To generate XML comment you must select a type.";

		private const int ProgressBarThreshold = 50;

		private const int ProgressUpdateInterval = 10;

		/// <summary>
		/// Static, so every instance and every call shares this buffer; it is handed only to the
		/// buffered context that documents the members of EnvDTE enums, interfaces, classes and
		/// structs in Exec, and its initial capacity is set large up front.
		/// </summary>
		protected internal static StringBuilder CommentBuffer = new StringBuilder(2097152);

		/// <summary>
		/// Orders collected members by source position, which is what makes a SortedDictionary
		/// built with it iterate from top to bottom of the file. Two members whose regions compare
		/// equal count as the same key, so the ContainsKey checks in the collectors keep only the
		/// first of them.
		/// </summary>
		protected internal class MemberComparer<T> : IComparer<T> where T : IScope
		{
			public MemberComparer()
			{
			}

			/// <summary>
			/// A null member, or a member with no region, is logged and sorted before the other
			/// argument (or after it, for the second argument) rather than throwing, so one broken
			/// element does not abort the sort.
			/// </summary>
			public int Compare(T member1, T member2)
			{
				if (member1 == null)
				{
					UnhandledExceptionManager.LogHandler("MemberComparer<T>->member1 is NULL");
					return -1;
				}
				if (member2 == null)
				{
					UnhandledExceptionManager.LogHandler("MemberComparer<T>->member2 is NULL");
					return 1;
				}
				// For a type declaration with a declaration identifier, the identifier's region is
				// used instead of the whole declaration's, so a type sorts by where its name
				// appears rather than by the start of its attributes or body.
				IRegion region = member1.Region;
				if ((object)member1 is ITypeDeclaration)
				{
					if (((IDeclarationIdentifier)(ITypeDeclaration)(object)member1).DeclarationIdentifier != null)
					{
						region = ((IScope)((IDeclarationIdentifier)(ITypeDeclaration)(object)member1).DeclarationIdentifier).Region;
					}
				}
				IRegion region2 = member2.Region;
				if ((object)member2 is ITypeDeclaration)
				{
					if (((IDeclarationIdentifier)(ITypeDeclaration)(object)member2).DeclarationIdentifier != null)
					{
						region2 = ((IScope)((IDeclarationIdentifier)(ITypeDeclaration)(object)member2).DeclarationIdentifier).Region;
					}
				}
				if (region == null)
				{
					UnhandledExceptionManager.LogHandler("MemberComparer<T>->region1 is NULL, " + member1.ToString());
					return -1;
				}
				if (region2 == null)
				{
					UnhandledExceptionManager.LogHandler("MemberComparer<T>->region2 is NULL, " + member2.ToString());
					return 1;
				}
				// Both regions are known to be non-null here, so ordering falls back entirely to
				// IRegion.CompareTo.
				return region.CompareTo(region2);
			}
		}

		public DocumentTypeCommand()
		{
			CommandId = 8208u;
		}

		/// <summary>
		/// Enables the command only when there is an application object, the active window is a
		/// document window, an active document can be read and its language is supported. Any
		/// failed check, or any exception while reading the document, leaves the command visible
		/// but disabled.
		/// </summary>
		public override OLECMDF QueryStatus()
		{
			if (GetApplication() == null)
			{
				return OLECMDF.OLECMDF_SUPPORTED;
			}
			if (DTEWrapper.GetActiveWindow(GetApplication()) == null || DTEWrapper.GetActiveWindow(GetApplication()).Type != vsWindowType.vsWindowTypeDocument)
			{
				return OLECMDF.OLECMDF_SUPPORTED;
			}
			try
			{
				if (DTEWrapper.GetActiveDocument(GetApplication()) == null)
				{
					return OLECMDF.OLECMDF_SUPPORTED;
				}
			}
			catch (Exception)
			{
				return OLECMDF.OLECMDF_SUPPORTED;
			}
			try
			{
				if (IsDocumentNotSupported(DTEWrapper.GetActiveDocument(GetApplication()), Holder542.GetLanguage(DTEWrapper.GetActiveDocument(GetApplication()))))
				{
					return OLECMDF.OLECMDF_SUPPORTED;
				}
			}
			catch (Exception)
			{
				return OLECMDF.OLECMDF_SUPPORTED;
			}
			return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
		}

		/// <summary>
		/// Each precondition failure logs a line, shows a message where there is one, and returns
		/// before anything is edited. The undo context and window lock are taken only after the
		/// selection has been validated.
		/// </summary>
		public override void Exec(IntPtr argIn, IntPtr argOut)
		{
			// Resets the cancel flag before each run so that a cancellation from an earlier run
			// does not stop this one.
			IsCancelled = false;
			UnhandledExceptionManager.LogHandler("DocumentTypeCommandImplementation->Run...");
			// While a solution is still loading, the command refuses to run at all rather than
			// working on a code model that is only partly built.
			if (SolutionLoadMonitor.GetInstance().IsLoading())
			{
				UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run: solution loading...");
				((IMessageService2)ServiceManager.Services.GetService(typeof(IMessageService2))).ShowMessage("The action cannot be performed at this time - Visual Studio still loading the project.");
				return;
			}
			if (GetApplication() == null)
			{
				UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run: Application is null");
				((IMessageService2)ServiceManager.Services.GetService(typeof(IMessageService2))).ShowMessage("Environment Integration error - Application object is not accessible.");
				return;
			}
			if (DTEWrapper.GetActiveWindow(GetApplication()) == null)
			{
				UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run: Application ActiveWindow is null");
				((IMessageService2)ServiceManager.Services.GetService(typeof(IMessageService2))).ShowMessage("Environment Integration error - ActiveWindow object is not accessible.");
				return;
			}
			if (DTEWrapper.GetActiveWindow(GetApplication()).Type != vsWindowType.vsWindowTypeDocument)
			{
				UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run: Application ActiveWindow type is not a document");
				((IMessageService2)ServiceManager.Services.GetService(typeof(IMessageService2))).ShowMessage("Environment Integration error - ActiveWindow type is not a document.");
				return;
			}
			if (!CheckPreconditions(GetApplication()))
			{
				return;
			}
			try
			{
				// A missing file during the startup check shows the dependency dialog and aborts
				// the run; any other exception from the check is only logged, and the command
				// carries on.
				StartupCheck.Verify();
			}
			catch (FileNotFoundException)
			{
				MissingDependencyDialog dialog;
				dialog = new MissingDependencyDialog();
				try
				{
					DialogResult dialogResult = dialog.ShowDialog(GetOwnerWindow());
				}
				finally
				{
					if (dialog != null)
					{
						dialog.Dispose();
					}
				}
				return;
			}
			catch (Exception exception2)
			{
				UnhandledExceptionManager.LogExceptionHandler("DocumentThisCommandImplementation", exception2);
			}
			// Maps the document's language string to a CodeLanguage by testing C#, C++, VB and
			// TypeScript in that order; any other language returns here, with a message only if
			// IsDocumentNotSupported confirms it.
			Document activeDocument = DocumentHelper.GetActiveDocument(GetApplication());
			CodeLanguage codeLanguage = CodeLanguage.Other;
			string text = Holder542.GetLanguage(activeDocument);
			if (ExtensionChecker.IsMatch(text, CSharpLanguage))
			{
				codeLanguage = CodeLanguage.CS;
			}
			else if (ExtensionChecker.IsMatch(text, CppLanguage))
			{
				codeLanguage = CodeLanguage.CPP;
			}
			else if (ExtensionChecker.IsMatch(text, VBLanguage))
			{
				codeLanguage = CodeLanguage.VBNET;
			}
			else if (ExtensionChecker.IsMatch(text, TypeScriptLanguage))
			{
				codeLanguage = CodeLanguage.TS;
			}
			else
			{
				if (IsDocumentNotSupported(activeDocument, Holder542.GetLanguage(activeDocument)))
				{
					((IMessageService2)ServiceManager.Services.GetService(typeof(IMessageService2))).ShowMessage("Environment Integration error - Document Type not supported in JavaScript.");
				}
				return;
			}
			if (codeLanguage == CodeLanguage.JS)
			{
				if (IsFileMinified())
				{
					IMessageService2 messageService = (IMessageService2)ServiceManager.Services.GetService(typeof(IMessageService2));
					if (messageService != null)
					{
						if (!messageService.AskQuestion("It looks like this file is minified - are you sure you want to continue and generate the XML Comment template?", TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName))
						{
							return;
						}
					}
				}
			}
			// The selection is read only after PrepareDocument, and a failure to get it is
			// reported as an empty selection.
			PrepareDocument();
			TextSelection textSelection = null;
			object[] possibleCodeParentColl = null;
			string str;
			try
			{
				textSelection = CodeModelHelper.GetActiveSelection();
			}
			catch (Exception ex3)
			{
				UnhandledExceptionManager.LogExceptionHandler("Error determining the selection in the active window", ex3);
				((IMessageService2)ServiceManager.Services.GetService(typeof(IMessageService2))).ShowMessage("Environment Integration error - Selection in the active window is empty.");
				return;
			}
			// Besides validating, this call replaces DocumentState.CurrentObjectUnderCursor with
			// the type to document. A specific error text from validation is shown in preference
			// to the generic no-element message.
			if (!IsSelectionValid(GetApplication(), textSelection, codeLanguage, out possibleCodeParentColl, out str, false))
			{
				if (str != null)
				{
					if (str.Length > 0)
					{
						((IMessageService2)ServiceManager.Services.GetService(typeof(IMessageService2))).ShowMessage(str);
						return;
					}
				}
				((IMessageService2)ServiceManager.Services.GetService(typeof(IMessageService2))).ShowMessage(NoElementSelectedMessage);
				return;
			}
			// Remembers whether an undo context was already open. If it was, this run joins it and
			// neither opens nor closes it; otherwise the whole run becomes one undo step named for
			// this action.
			bool flag = DTEWrapper.GetUndoContext(GetApplication()) != null ? DTEWrapper.GetUndoContext(GetApplication()).IsOpen : false;
			try
			{
				// Locks repainting of the main window while comments are inserted. The matching
				// unlock with 0 is in the finally block, so it also runs when documenting throws.
				IntPtr hwnd = WindowWrapper.GetHWnd(GetApplication().MainWindow);
				bool windowLocked = NativeMethods.LockWindowUpdate(hwnd.ToInt32());
				if (!flag)
				{
					if (DTEWrapper.GetUndoContext(GetApplication()) != null)
					{
						DTEWrapper.GetUndoContext(GetApplication()).Open("GhostDoc Action: Document Type", false);
					}
				}
				// Two contexts for the same file: the buffered one, backed by the static
				// CommentBuffer, is used for the members of EnvDTE types, and the plain one for
				// the type element itself.
				DocumentContext bufferedContext = new DocumentContext(DocumentState.ProjectFile, CommentBuffer);
				DocumentContext context = new DocumentContext(DocumentState.ProjectFile);
				// The order of these tests matters: a syntax node subclass is tried before the
				// code-model IType and the TypeScript type, and EnvDTE code elements are handled
				// only when none of those match.
				if (DocumentState.CurrentObjectUnderCursor != null && DocumentState.CurrentObjectUnderCursor.GetType().IsSubclassOf(TypeTokenProvider.GetNodeType()))
				{
					DocumentRoslynType(textSelection, DocumentState.CurrentObjectUnderCursor, codeLanguage);
				}
				else if (DocumentState.CurrentObjectUnderCursor is IType)
				{
					DocumentObjectMembers(textSelection, DocumentState.CurrentObjectUnderCursor, codeLanguage);
				}
				else if (DocumentState.CurrentObjectUnderCursor is ITypeScriptType)
				{
					DocumentTypeScriptType(textSelection, DocumentState.CurrentObjectUnderCursor);
				}
				else
				{
					IProgressService instance = (IProgressService)ServiceManager.Services.GetService(typeof(IProgressService));
					try
					{
						instance.Show(GetOwnerWindow());
						// For enums, interfaces, classes and structs the members are documented
						// first and the containing element last; a delegate has no members, so
						// only the delegate itself is documented. DoEvents lets the progress
						// dialog repaint between the two steps.
						if (DocumentState.CurrentObjectUnderCursor is EnvDTE.CodeEnum)
						{
							DocumentCodeElements(bufferedContext, textSelection, ((EnvDTE.CodeEnum)DocumentState.CurrentObjectUnderCursor).Members, codeLanguage);
							System.Windows.Forms.Application.DoEvents();
							DocumentCodeElement(context, textSelection, DocumentState.CurrentObjectUnderCursor, codeLanguage, true);
							System.Windows.Forms.Application.DoEvents();
						}
						else if (DocumentState.CurrentObjectUnderCursor is CodeInterface2)
						{
							DocumentCodeElements(bufferedContext, textSelection, ((CodeInterface2)DocumentState.CurrentObjectUnderCursor).Members, codeLanguage);
							System.Windows.Forms.Application.DoEvents();
							DocumentCodeElement(context, textSelection, DocumentState.CurrentObjectUnderCursor, codeLanguage, true);
							System.Windows.Forms.Application.DoEvents();
						}
						else if (DocumentState.CurrentObjectUnderCursor is CodeClass2)
						{
							DocumentCodeElements(bufferedContext, textSelection, ((CodeClass2)DocumentState.CurrentObjectUnderCursor).Members, codeLanguage);
							System.Windows.Forms.Application.DoEvents();
							DocumentCodeElement(context, textSelection, DocumentState.CurrentObjectUnderCursor, codeLanguage, true);
							System.Windows.Forms.Application.DoEvents();
						}
						else if (DocumentState.CurrentObjectUnderCursor is CodeStruct2)
						{
							DocumentCodeElements(bufferedContext, textSelection, ((CodeStruct2)DocumentState.CurrentObjectUnderCursor).Members, codeLanguage);
							System.Windows.Forms.Application.DoEvents();
							DocumentCodeElement(context, textSelection, DocumentState.CurrentObjectUnderCursor, codeLanguage, true);
							System.Windows.Forms.Application.DoEvents();
						}
						else if (DocumentState.CurrentObjectUnderCursor is CodeDelegate2)
						{
							DocumentCodeElement(context, textSelection, DocumentState.CurrentObjectUnderCursor, codeLanguage, true);
							System.Windows.Forms.Application.DoEvents();
						}
					}
					finally
					{
						instance.Close();
					}
				}
			}
			catch (CorruptedConfigurationException ex4)
			{
				((IMessageService2)ServiceManager.Services.GetService(typeof(IMessageService2))).ShowError(ex4.Message + string.Format("\r\n\r\nPlease exit all instances of Visual Studio and create a backup\r\ncopy of the file \"Configuration.gdc\" in the directory\r\n\"{0}\".\r\n\r\nThen delete the \".gdc\" file and start Visual Studio again\r\n(a new \".gdc\" file will now be created automatically).\r\n\r\nAfter that, you can compare the new file and your backup,\r\ncopy changes over the new file by importing the backup, etc.", StaticHolder0772.GetConfigurationDirectory()));
			}
			catch (DocCommentFormatException ex5)
			{
				// Joins the format error's message with its inner exception's message on a new
				// line, so the user sees both the outer failure and its cause.
				string text3 = ex5.Message;
				if (ex5.InnerException != null)
				{
					text3 = text3 + ":";
					text3 = text3 + Environment.NewLine;
					text3 = text3 + ex5.InnerException.Message;
				}
				((IMessageService2)ServiceManager.Services.GetService(typeof(IMessageService2))).ShowError(text3);
			}
			catch (FileNotFoundException ex6)
			{
				// The first placeholder is filled with an empty string. A null FileName or
				// FusionLog becomes an empty string so that the formatted report never shows the
				// word null.
				StaticHolder014.ReportError("Error documenting {0}:\n{1}\n\nStack trace:{2}\n\nFile Name:{3}\n\nFusionLog:{4}\n", new object[]
				{
					"",
					ex6.Message,
					ex6.StackTrace,
					(ex6.FileName == null) ? "" : ex6.FileName,
					(ex6.FusionLog == null) ? "" : ex6.FusionLog
				});
			}
			catch (Exception ex7)
			{
				StaticHolder014.ReportError("Error documenting {0}:\n{1}\n\nStack trace:{2}", new object[]
				{
					"",
					ex7.Message,
					ex7.StackTrace
				});
			}
			finally
			{
				// Closes the undo context only if this run opened it, matching the check made
				// before the try.
				if (!flag)
				{
					if (DTEWrapper.GetUndoContext(GetApplication()) != null)
					{
						DTEWrapper.GetUndoContext(GetApplication()).Close();
					}
				}
				bool windowUnlocked = NativeMethods.LockWindowUpdate(0);
			}
		}

		/// <summary>
		/// Returns true once DocumentState.CurrentObjectUnderCursor holds something documentable.
		/// It tries several ways in order: the parsed code model, then a syntax-tree lookup for C#
		/// and VB, then the DTE code model, and finally, if the caret is on one of the first three
		/// lines, the whole project file. The errorMessage out value can still hold text from a
		/// failed earlier step even when a later step succeeds and true is returned.
		/// </summary>
		protected internal override bool IsSelectionValid(_DTE app, TextSelection textSelection, CodeLanguage codeLanguage, out object[] possibleCodeParentColl, out string errorMessage, bool bIsForCurrentMethodOnly)
		{
			// flag means the code-model lookup failed and the fallbacks below must be tried.
			bool flag = false;
			possibleCodeParentColl = null;
			errorMessage = string.Empty;
			if (textSelection == null)
			{
				UnhandledExceptionManager.LogHandler("TextSelection is null.");
				SetErrorMessage(ref errorMessage, "Environment Integration error - Selection in the active window is empty.");
				return false;
			}
			int startLine;
			// The caret line is captured before any lookup runs, because the first-three-lines
			// fallback at the end depends on it.
			startLine = textSelection.CurrentLine;
			try
			{
				if (!DetermineObjectUnderCursor(false, out errorMessage))
				{
					flag = true;
				}
				else if (!flag && !(DocumentState.CurrentObjectUnderCursor is IType) && !(DocumentState.CurrentObjectUnderCursor is IMember) && !(DocumentState.CurrentObjectUnderCursor is ITypeScriptMember) && !(DocumentState.CurrentObjectUnderCursor is ITypeScriptType) && !(DocumentState.CurrentObjectUnderCursor is ICompilationUnit))
				{
					// The object was found but is none of the accepted kinds, so it is treated as
					// not selected and the no-element message is queued.
					UnhandledExceptionManager.LogHandler("IsValid->!(_currentObjectUnderCursor is IType || _currentObjectUnderCursor is IMember || _currentObjectUnderCursor is ICompilationUnit)" + DocumentState.ProjectFile.FullName);
					flag = true;
					SetErrorMessage(ref errorMessage, NoElementSelectedMessage);
				}
				if (!flag)
				{
					// For C# and VB when VersionAsInt is at least 15, a file that parses with
					// compile errors is not trusted for the code-model path, and the syntax-tree
					// lookup is used instead.
					if (codeLanguage == CodeLanguage.CS || codeLanguage == CodeLanguage.VBNET)
					{
						if (TalreLio.Core.Constants.VersionAsInt >= 15)
						{
							IParseInformation parseInformation = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).ParseFile(DocumentState.ProjectFile, Languages.DotNet);
							if (parseInformation != null && parseInformation.CompilationUnit != null && ((ICompilationUnitBase)parseInformation.CompilationUnit).ErrorsDuringCompile)
							{
								flag = true;
							}
						}
					}
				}
				// Selecting a member documents its whole type, so the member is swapped for its
				// parent here. A TypeScript member with no parent is left as it is.
				if (!flag && DocumentState.CurrentObjectUnderCursor is IMember)
				{
					DocumentState.CurrentObjectUnderCursor = ((IMember)DocumentState.CurrentObjectUnderCursor).Parent;
				}
				else if (!flag && DocumentState.CurrentObjectUnderCursor is ITypeScriptMember)
				{
					if (((ITypeScriptMember)DocumentState.CurrentObjectUnderCursor).Parent != null)
					{
						DocumentState.CurrentObjectUnderCursor = ((ITypeScriptMember)DocumentState.CurrentObjectUnderCursor).Parent;
					}
				}
				if (!flag)
				{
					return true;
				}
				// From here on the code-model path has failed. For C# and VB, a successful
				// syntax-tree lookup ends validation at once; otherwise the DTE code model is
				// tried next.
				if (TalreLio.Core.Constants.VersionAsInt >= 15)
				{
					if (codeLanguage == CodeLanguage.CS || codeLanguage == CodeLanguage.VBNET)
					{
						if (!GetObjectUnderCursorUsingRoslyn(true, codeLanguage))
						{
							string projectFileName;
							if (DocumentState.ProjectFile == null)
							{
								projectFileName = string.Empty;
							}
							else
							{
								projectFileName = DocumentState.ProjectFile.FullName;
							}
							UnhandledExceptionManager.LogHandler("IsValid->GetObjectUnderCursorUsingRoslyn == null, type: true: " + projectFileName);
							flag = true;
						}
						else
						{
							return true;
						}
					}
				}
				if (DetermineCodeElement(true, codeLanguage, ref errorMessage))
				{
					return true;
				}
				if (textSelection != null && startLine >= 1 && startLine <= 3)
				{
					string format;
					bool determined = DetermineObjectUnderCursor(false, out format);
					DocumentState.CurrentObjectUnderCursor = DocumentState.ProjectFile;
					return true;
				}
				// Reached only when every lookup failed without throwing; it falls through to
				// return false.
				Logger.Write("There is no code element selected in active window.", Array.Empty<object>());
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("Error determining the current code element", ex);
				SetErrorMessage(ref errorMessage, "Environment Integration error - Error occurred when determining selected code element: " + ex.Message);
			}
			return false;
		}

		/// <summary>
		/// Walks a DTE CodeElements collection from the last element to the first. Each namespace,
		/// interface, enum, class or struct is recursed into before the element itself is
		/// documented, so inner members always get their comments before their container. Nested
		/// calls share the same context and selection.
		/// </summary>
		protected internal void DocumentCodeElements(DocumentContext context, TextSelection textSelection, CodeElements classCodeElements, CodeLanguage codeLanguage)
		{
			IHelpFileSettings helpFileSettings = (IHelpFileSettings)ServiceManager.Services.GetService(typeof(IHelpFileSettings));
			// The three help-file settings default to true and decide whether internal, protected
			// and private elements are documented; IsAccessible applies them.
			bool property = helpFileSettings.GetProperty("HelpFileDocumentFileInternals", true);
			bool property2 = helpFileSettings.GetProperty("HelpFileDocumentFileProtected", true);
			bool property3 = helpFileSettings.GetProperty("HelpFileDocumentFilePrivates", true);
			if (classCodeElements != null)
			{
				List<CodeElement> codeElements;
				// The elements are fetched in the context of the project file, so the loop below
				// works on a snapshot list rather than the live collection.
				codeElements = CodeModelHelper.GetCodeElements(context.ProjectFile, classCodeElements);
				if (codeElements != null)
				{
					int num = codeElements.Count;
					IProgressService instance = (IProgressService)ServiceManager.Services.GetService(typeof(IProgressService));
					bool showProgressbar = true;
					try
					{
						if (showProgressbar)
						{
							instance.Show(GetOwnerWindow());
						}
						int num2 = 1;
						// Going from the bottom of the list upward means comment text inserted for
						// one element does not move the positions of elements above it that are
						// still waiting.
						for (int i = num - 1; i >= 0; i--)
						{
							CodeElement codeElement = codeElements[i];
							CodeNamespace codeNamespace;
							codeNamespace = (codeElement as CodeNamespace);
							if (codeNamespace != null)
							{
								this.DocumentCodeElements(context, textSelection, codeNamespace.Members, codeLanguage);
							}
							CodeInterface2 codeInterface;
							codeInterface = (codeElement as CodeInterface2);
							if (codeInterface != null)
							{
								this.DocumentCodeElements(context, textSelection, codeInterface.Members, codeLanguage);
							}
							EnvDTE.CodeEnum codeEnum;
							codeEnum = (codeElement as EnvDTE.CodeEnum);
							if (codeEnum != null)
							{
								this.DocumentCodeElements(context, textSelection, codeEnum.Members, codeLanguage);
							}
							CodeClass2 codeClass;
							codeClass = (codeElement as CodeClass2);
							if (codeClass != null)
							{
								this.DocumentCodeElements(context, textSelection, codeClass.Members, codeLanguage);
							}
							CodeStruct2 codeStruct;
							codeStruct = (codeElement as CodeStruct2);
							if (codeStruct != null)
							{
								this.DocumentCodeElements(context, textSelection, codeStruct.Members, codeLanguage);
							}
							// Elements filtered out by access level are still recursed into above;
							// only their own comment is skipped.
							if (this.IsAccessible(codeElement, property, property2, property3))
							{
								// A new context is made for each element. If no comment object can
								// be created, nothing is inserted and the counter does not move.
								DocCommentBase docComment = CodeModelFactory.CreateCodeElement(new DocumentContext(DocumentState.ProjectFile), codeElement, DocumentState.Configuration, codeLanguage, (Options & ToggleOptions.Enabled) == ToggleOptions.Enabled, false);
								if (docComment != null)
								{
									try
									{
										string typeComment;
										typeComment = docComment.GetTypeComment(false);
									}
									finally
									{
										try
										{
											docComment.InsertComment(textSelection);
										}
										catch (Exception)
										{
										}
									}
									// num2 counts only the elements documented at this level, for
									// example "Documenting 3 of 12 members", while Count includes
									// elements that were skipped.
									if (showProgressbar)
									{
										instance.SetText(string.Format("Documenting {0} of {1} members", num2, codeElements.Count));
									}
									num2++;
								}
							}
						}
					}
					finally
					{
						if (showProgressbar)
						{
							instance.Close();
						}
					}
				}
			}
		}

		/// <summary>
		/// Finds the class to document from a member (its parent), from a type declaration (its
		/// parent, which takes priority) or from the object itself. It gathers that class's members
		/// in file order and documents them from bottom to top, then restores the caret.
		/// </summary>
		protected internal void DocumentObjectMembers(TextSelection textSelection, object classCodeElements, CodeLanguage codeLanguage)
		{
			IClassBase classBase;
			classBase = null;
			if (classCodeElements is IMember)
			{
				classBase = (((IMember)classCodeElements).Parent as IClassBase);
			}
			ITypeDeclaration typeDeclaration;
			typeDeclaration = (classCodeElements as ITypeDeclaration);
			if (typeDeclaration != null)
			{
				classBase = (typeDeclaration.Parent as IClassBase);
			}
			if (classBase == null)
			{
				classBase = (classCodeElements as IClassBase);
			}
			if (classBase != null)
			{
				SortedDictionary<IScope, IScope> scopeCollection;
				// The SortedDictionary with MemberComparer both removes duplicates and sorts by
				// region; copying its values gives a list in ascending source order.
				scopeCollection = new SortedDictionary<IScope, IScope>(new MemberComparer<IScope>());
				this.CollectMembers(classBase, scopeCollection, codeLanguage);
				List<IScope> list;
				list = new List<IScope>();
				SortedDictionary<IScope, IScope>.ValueCollection.Enumerator enumerator;
				enumerator = scopeCollection.Values.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						IScope scope;
						scope = enumerator.Current;
						list.Add(scope);
					}
				}
				finally
				{
					enumerator.Dispose();
				}
				IProgressService instance;
				instance = (IProgressService)ServiceManager.Services.GetService(typeof(IProgressService));
				bool showProgressbar;
				// The progress dialog appears only for more than 50 members. When it does, its
				// text changes on every tenth member: with 120 members it updates at 10, 20 and so
				// on up to 120.
				showProgressbar = (list.Count > ProgressBarThreshold);
				try
				{
					if (showProgressbar)
					{
						instance.Show(GetOwnerWindow());
					}
					DocumentContext context;
					context = new DocumentContext(DocumentState.ProjectFile);
					int num;
					num = 1;
					// Iterates in reverse so that insertions lower in the file do not shift
					// members above them that are still waiting.
					for (int i = list.Count - 1; i >= 0; i--)
					{
						this.DocumentCodeElement(context, textSelection, list[i], codeLanguage, false);
						if (showProgressbar)
						{
							if (num % ProgressUpdateInterval == 0)
							{
								instance.SetText(string.Format("Documenting {0} of {1} members", num, list.Count));
							}
						}
						num++;
					}
					// Called only after every member has been documented, and skipped if
					// documenting throws.
					this.RestoreSelection(textSelection, DocumentState.ProjectFile);
				}
				finally
				{
					if (showProgressbar)
					{
						instance.Close();
					}
				}
			}
		}

		/// <summary>
		/// Adds to scopeCollection every documentable member of codeClass declared in the current
		/// file, then the type declaration itself, and recurses into nested types declared in the
		/// same file. Classes and interfaces, enums and everything else follow different rules.
		/// </summary>
		protected internal void CollectMembers(IClassBase codeClass, SortedDictionary<IScope, IScope> scopeCollection, CodeLanguage codeLanguage)
		{
			IHelpFileSettings helpFileSettings = (IHelpFileSettings)ServiceManager.Services.GetService(typeof(IHelpFileSettings));
			bool property = helpFileSettings.GetProperty("HelpFileDocumentFileInternals", true);
			bool property2 = helpFileSettings.GetProperty("HelpFileDocumentFileProtected", true);
			bool property3 = helpFileSettings.GetProperty("HelpFileDocumentFilePrivates", true);
			ITypeDeclaration typeDeclaration;
			typeDeclaration = null;
			// Only the type's declaration in the current file counts. A type with no declaration
			// in this file (for example, the other part of a partial type) contributes nothing,
			// not even itself.
			if (((IType)codeClass).TypeDeclarations != null)
			{
				if (((IType)codeClass).TypeDeclarations.Count > 0)
				{
					if (((IType)codeClass).TypeDeclarations.Contains(DocumentState.ProjectFile.FullName))
					{
						typeDeclaration = ((IType)codeClass).TypeDeclarations[DocumentState.ProjectFile.FullName];
					}
				}
			}
			if (typeDeclaration != null)
			{
				IClassInterface classInterface;
				classInterface = (codeClass as IClassInterface);
				if (classInterface != null)
				{
					MemberCollection memberCollection;
					// Keeps only members whose project file path equals the current file's,
					// ignoring case, so members declared in other files of a partial type are left
					// out.
					memberCollection = this.FilterMembersByFile(classInterface.InnerMembers);
					if (memberCollection != null)
					{
						if (memberCollection.Count > 0)
						{
							int num = 0;
							while (num < memberCollection.Count)
							{
								IMember member;
								member = memberCollection[num];
								// Members with the Generated modifier are never documented,
								// whatever their access level.
								if ((((IDecoration)member).Modifiers & MemberModifiers.Generated) != MemberModifiers.Generated)
								{
									if (this.IsAccessible(member, property, property2, property3))
									{
										// In JavaScript, constructor methods are excluded; methods
										// that are not constructors and non-method members still
										// pass.
										if (codeLanguage != CodeLanguage.JS || !(member is IMethod) || !((IMethod)member).IsConstructor)
										{
											if (!scopeCollection.ContainsKey(member))
											{
												scopeCollection.Add(member, member);
											}
										}
									}
								}
								num++;
							}
						}
					}
					ClassBaseCollection classBaseCollection;
					// Nested types are narrowed to those declared in this file, and each one is
					// recursed into with the same scopeCollection, so their members are sorted in
					// with the outer type's.
					classBaseCollection = ((IClassBase)classInterface).InnerTypeMembers;
					if (classBaseCollection != null)
					{
						classBaseCollection = this.FilterInnerTypes(classBaseCollection);
						int count;
						count = classBaseCollection.Count;
						for (int i = 0; i < count; i++)
						{
							IClassBase classBase;
							classBase = classBaseCollection[i];
							if (((IType)classBase).TypeDeclarations != null)
							{
								if (((IType)classBase).TypeDeclarations.Count > 0 && ((IType)classBase).TypeDeclarations.Contains(DocumentState.ProjectFile.FullName))
								{
									this.CollectMembers(classBase, scopeCollection, codeLanguage);
								}
							}
						}
					}
				}
				else
				{
					// Enum members are added without the generated-member or access-level filters
					// that apply to class members.
					IEnum @enum;
					@enum = (codeClass as IEnum);
					if (@enum != null)
					{
						if (@enum.Members != null)
						{
							if (@enum.Members.Count > 0)
							{
								for (int j = 0; j < @enum.Members.Count; j++)
								{
									IMember member2;
									member2 = @enum.Members[j];
									if (!scopeCollection.ContainsKey(member2))
									{
										scopeCollection.Add(@enum.Members[j], member2);
									}
								}
							}
						}
					}
				}
				// In JavaScript the type declaration itself is never added, so only its members
				// are documented.
				if (codeLanguage != CodeLanguage.JS)
				{
					if (!scopeCollection.ContainsKey(typeDeclaration))
					{
						scopeCollection.Add(typeDeclaration, typeDeclaration);
					}
				}
			}
		}

		/// <summary>
		/// Returns false only when the element has an access modifier that the matching setting
		/// disables. Elements with no detectable modifier, including those whose Access property
		/// cannot be read by reflection, count as accessible.
		/// </summary>
		private bool IsAccessible(object item, bool internalsAreEnabled, bool protectedsAreEnabled, bool privatesAreEnabled)
		{
			MemberModifiers memberModifiers;
			memberModifiers = MemberModifiers.None;
			IMember member;
			member = (item as IMember);
			ITypeScriptMember typeScriptMember;
			typeScriptMember = (item as ITypeScriptMember);
			// Modifiers come from the code-model member, then the TypeScript member, and otherwise
			// from a reflected Access property converted from vsCMAccess.
			if (member != null)
			{
				memberModifiers = ((IDecoration)member).Modifiers;
			}
			else if (typeScriptMember != null)
			{
				memberModifiers = typeScriptMember.Modifiers;
			}
			else
			{
				try
				{
					object property;
					property = ReflectionUtility.GetProperty("Access", item);
					if (property != null)
					{
						memberModifiers = CodeModelHelper.ToMemberModifiers((vsCMAccess)property);
					}
				}
				catch (Exception)
				{
				}
			}
			if (memberModifiers != MemberModifiers.None)
			{
				if (!internalsAreEnabled)
				{
					// ProtectedInternal is excluded when either internals or protected members are
					// disabled; for example, with internals on but protected off, a protected
					// internal member returns false.
					if ((memberModifiers & MemberModifiers.Internal) == MemberModifiers.Internal || (memberModifiers & MemberModifiers.ProtectedInternal) == MemberModifiers.ProtectedInternal)
					{
						return false;
					}
				}
				if (!protectedsAreEnabled)
				{
					if ((memberModifiers & MemberModifiers.Protected) == MemberModifiers.Protected || (memberModifiers & MemberModifiers.ProtectedInternal) == MemberModifiers.ProtectedInternal)
					{
						return false;
					}
				}
				if (!privatesAreEnabled && (memberModifiers & MemberModifiers.Private) == MemberModifiers.Private)
				{
					return false;
				}
				return true;
			}
			return true;
		}

		/// <summary>
		/// Works like DocumentObjectMembers but for a TypeScript type: the language is always TS
		/// and the members come from CollectTypeScriptMembers.
		/// </summary>
		private void DocumentTypeScriptType(TextSelection textSelection, object typeScriptEntity)
		{
			ITypeScriptType typeScriptType;
			typeScriptType = (typeScriptEntity as ITypeScriptType);
			if (typeScriptType != null)
			{
				SortedDictionary<IScope, IScope> scopeCollection;
				scopeCollection = new SortedDictionary<IScope, IScope>(new MemberComparer<IScope>());
				this.CollectTypeScriptMembers(typeScriptType, scopeCollection);
				List<IScope> list;
				list = new List<IScope>();
				SortedDictionary<IScope, IScope>.ValueCollection.Enumerator enumerator;
				enumerator = scopeCollection.Values.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						IScope scope;
						scope = enumerator.Current;
						list.Add(scope);
					}
				}
				finally
				{
					enumerator.Dispose();
				}
				IProgressService instance;
				instance = (IProgressService)ServiceManager.Services.GetService(typeof(IProgressService));
				bool showProgressbar;
				showProgressbar = (list.Count > ProgressBarThreshold);
				try
				{
					if (showProgressbar)
					{
						instance.Show(GetOwnerWindow());
					}
					DocumentContext context;
					context = new DocumentContext(DocumentState.ProjectFile);
					int num;
					num = 1;
					for (int i = list.Count - 1; i >= 0; i--)
					{
						this.DocumentCodeElement(context, textSelection, list[i], CodeLanguage.TS, false);
						if (showProgressbar)
						{
							if (num % ProgressUpdateInterval == 0)
							{
								instance.SetText(string.Format("Documenting {0} of {1} members", num, list.Count));
							}
						}
						num++;
					}
					this.RestoreSelection(textSelection, DocumentState.ProjectFile);
				}
				finally
				{
					if (showProgressbar)
					{
						instance.Close();
					}
				}
			}
		}

		/// <summary>
		/// Adds each accessible member of a TypeScript type, then the type itself. The root is
		/// added with Add and no key check, so a root whose region compares equal to one of its
		/// collected members would throw.
		/// </summary>
		protected internal void CollectTypeScriptMembers(ITypeScriptType typeScriptRootElem, SortedDictionary<IScope, IScope> scopeCollection)
		{
			IHelpFileSettings helpFileSettings = (IHelpFileSettings)ServiceManager.Services.GetService(typeof(IHelpFileSettings));
			bool property = helpFileSettings.GetProperty("HelpFileDocumentFileInternals", true);
			bool property2 = helpFileSettings.GetProperty("HelpFileDocumentFileProtected", true);
			bool property3 = helpFileSettings.GetProperty("HelpFileDocumentFilePrivates", true);
			TypeScriptMemberCollection members;
			members = typeScriptRootElem.Members;
			if (members != null)
			{
				if (members.Count > 0)
				{
					int num = 0;
					while (num < members.Count)
					{
						ITypeScriptMember typeScriptMember;
						typeScriptMember = members[num];
						if (num <= 0 || (typeScriptMember.DeclarationIdentifier == null || !(typeScriptMember is ITypeScriptMemberVariable) || typeScriptRootElem is ITypeScriptEnum || (!(members[num - 1] is ITypeScriptMemberVariable) || members[num - 1].DeclarationIdentifier == null || ((IScope)members[num - 1].DeclarationIdentifier).Region.EndLine != ((IScope)typeScriptMember.DeclarationIdentifier).Region.StartLine)))
						{
							if (this.IsAccessible(typeScriptMember, property, property2, property3))
							{
								if (!scopeCollection.ContainsKey(typeScriptMember))
								{
									scopeCollection.Add(typeScriptMember, typeScriptMember);
								}
							}
						}
						num++;
					}
				}
			}
			scopeCollection.Add(typeScriptRootElem, typeScriptRootElem);
		}

		/// <summary>
		/// Keeps members whose project file matches the current file, ignoring case; members with
		/// no project file are dropped. The result is in reverse input order, which does not matter
		/// because the collectors re-sort by region.
		/// </summary>
		private MemberCollection FilterMembersByFile(MemberCollection memberCollection)
		{
			MemberCollection memberCollection2;
			memberCollection2 = new MemberCollection();
			for (int i = memberCollection.Count - 1; i >= 0; i--)
			{
				IMember member;
				member = memberCollection[i];
				if (member.ProjectFile != null)
				{
					if (string.Compare(member.ProjectFile.FullName, DocumentState.ProjectFile.FullName, StringComparison.CurrentCultureIgnoreCase) == 0)
					{
						memberCollection2.Add(member);
					}
				}
			}
			return memberCollection2;
		}

		/// <summary>
		/// Keeps nested types that have at least one declaration keyed by the current file's full
		/// name; the result is in reverse input order.
		/// </summary>
		private ClassBaseCollection FilterInnerTypes(ClassBaseCollection innerTypeMembers)
		{
			ClassBaseCollection classBaseCollection;
			classBaseCollection = new ClassBaseCollection();
			for (int i = innerTypeMembers.Count - 1; i >= 0; i--)
			{
				IClassBase classBase;
				classBase = innerTypeMembers[i];
				if (((IType)classBase).TypeDeclarations != null)
				{
					if (((IType)classBase).TypeDeclarations.Count > 0 && ((IType)classBase).TypeDeclarations.Contains(DocumentState.ProjectFile.FullName))
					{
						classBaseCollection.Add(classBase);
					}
				}
			}
			return classBaseCollection;
		}

		/// <summary>
		/// Collects the type node and everything it contains, sorts them with the resolver's
		/// NodeComparer and hands the array to the base class's object-array overload to document,
		/// then restores the caret.
		/// </summary>
		private void DocumentRoslynType(TextSelection textSelection, object roslynType, CodeLanguage codeLanguage)
		{
			if (roslynType != null)
			{
				UnhandledExceptionManager.LogHandler("DocumentMembers->using Roslyn for DocumentType");
				List<object> collection = new List<object>();
				// The collection is built depth-first, parents before children, so the sort that
				// follows is what sets the final order.
				CollectNestedObjects(roslynType, collection);
				collection.Sort(new IObjectResolver.NodeComparer());
				object[] possibleCodeParentColl;
				possibleCodeParentColl = collection.ToArray();
				base.DocumentObjectMembers(textSelection, possibleCodeParentColl, codeLanguage);
				this.RestoreSelection(textSelection, DocumentState.ProjectFile);
			}
		}

		/// <summary>
		/// Sorts a node into one of several cases by comparing its runtime type with node types
		/// obtained through the helper classes. It always adds the node itself, then its members,
		/// recursing into nested enums and types. Some children must first be turned into objects
		/// by IObjectResolver; any that resolve to null are dropped.
		/// </summary>
		protected internal void CollectNestedObjects(object roslynType, List<object> membersCollecton)
		{
			Type type;
			type = roslynType.GetType();
			IObjectResolver instance;
			instance = (IObjectResolver)ServiceManager.Services.GetService(typeof(IObjectResolver));
			if (type == DelegateNodeType.GetNodeType() || type == DelegateStatementNodeType.GetNodeType())
			{
				membersCollecton.Add(roslynType);
			}
			else if (type == EnumNodeType.GetNodeType())
			{
				// Enum nodes contribute themselves and every member listed by their members
				// property, without recursing further.
				membersCollecton.Add(roslynType);
				IEnumerable enumerable;
				enumerable = (EnumNodeType.GetMembersProperty().GetValue(roslynType) as IEnumerable);
				if (enumerable != null)
				{
					foreach (object member in enumerable)
					{
						membersCollecton.Add(member);
					}
				}
			}
			else if (type == EnumStatementNodeType.GetNodeType())
			{
				membersCollecton.Add(roslynType);
				object property;
				// For an enum statement, the members are read from its parent, and only when that
				// parent's type matches RuntimeHelper's node type; otherwise only the statement is
				// added.
				property = TypeTokenProvider.GetParentProperty().GetValue(roslynType);
				if (property != null && property.GetType() == RuntimeHelper.GetNodeType())
				{
					IEnumerable enumerable2;
					enumerable2 = (RuntimeHelper.GetMembersProperty().GetValue(property) as IEnumerable);
					if (enumerable2 != null)
					{
						foreach (object member in enumerable2)
						{
							membersCollecton.Add(member);
						}
					}
				}
			}
			else if (type == TypeDeclarationNodeType.GetNodeType() || type.IsSubclassOf(TypeDeclarationNodeType.GetNodeType()))
			{
				// A type declaration, or any subclass of it, adds itself; nested enums and type
				// declarations are recursed into, and every other member is added as it is.
				membersCollecton.Add(roslynType);
				IEnumerable enumerable3;
				enumerable3 = (TypeDeclarationNodeType.GetMembersProperty().GetValue(roslynType) as IEnumerable);
				if (enumerable3 != null)
				{
					foreach (object current in enumerable3)
					{
						Type type2;
						type2 = current.GetType();
						if (type2 == EnumNodeType.GetNodeType() || (type2 == TypeDeclarationNodeType.GetNodeType() || type2.IsSubclassOf(TypeDeclarationNodeType.GetNodeType())))
						{
							this.CollectNestedObjects(current, membersCollecton);
						}
						else
						{
							membersCollecton.Add(current);
						}
					}
				}
			}
			else if (type == TypeStatementNodeType.GetNodeType() || type.IsSubclassOf(TypeStatementNodeType.GetNodeType()))
			{
				// For a type statement, the members are read from the parent block. Only a parent
				// of the block node type, or a subclass of it, contributes members.
				membersCollecton.Add(roslynType);
				object property2;
				property2 = TypeTokenProvider.GetParentProperty().GetValue(roslynType);
				if (property2 != null && (property2.GetType() == TypeBlockNodeType.GetNodeType() || property2.GetType().IsSubclassOf(TypeBlockNodeType.GetNodeType())))
				{
					IEnumerable enumerable4;
					enumerable4 = (TypeBlockNodeType.GetMembersProperty().GetValue(property2) as IEnumerable);
					if (enumerable4 != null)
					{
						foreach (object current2 in enumerable4)
						{
							Type type3;
							type3 = current2.GetType();
							// Children of RuntimeHelper's node type or of the block type are first
							// resolved and then recursed into; enum and type statements are
							// recursed into directly.
							if (type3 == RuntimeHelper.GetNodeType())
							{
								object obj;
								obj = instance.Resolve(current2);
								if (obj != null)
								{
									this.CollectNestedObjects(obj, membersCollecton);
								}
							}
							else if (type3 == TypeBlockNodeType.GetNodeType() || type3.IsSubclassOf(TypeBlockNodeType.GetNodeType()))
							{
								object obj2;
								obj2 = instance.Resolve(current2);
								if (obj2 != null)
								{
									this.CollectNestedObjects(obj2, membersCollecton);
								}
							}
							else if (type3 == EnumStatementNodeType.GetNodeType() || (type3 == TypeStatementNodeType.GetNodeType() || type3.IsSubclassOf(TypeStatementNodeType.GetNodeType())))
							{
								this.CollectNestedObjects(current2, membersCollecton);
							}
							else if (type3 == MethodTypeMarker.GetNodeType() || (type3.IsSubclassOf(MethodTypeMarker.GetNodeType()) || (type3 == MethodBlockNodeType.GetNodeType() || (type3.IsSubclassOf(MethodBlockNodeType.GetNodeType()) || (type3 == ClassTypeMarker.GetNodeType() || (type3.IsSubclassOf(ClassTypeMarker.GetNodeType()) || (type3 == CodeTypeKindHelper.GetNodeType() || type3.IsSubclassOf(CodeTypeKindHelper.GetNodeType()))))))))
							{
								// Method, class and code-type-kind nodes are replaced by their
								// resolved object and not recursed into.
								object obj3;
								obj3 = instance.Resolve(current2);
								if (obj3 != null)
								{
									membersCollecton.Add(obj3);
								}
							}
							else
							{
								// Any other child is added unchanged, with no resolution.
								membersCollecton.Add(current2);
							}
						}
					}
				}
			}
		}
	}
}
