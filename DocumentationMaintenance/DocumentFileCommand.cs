/*
 * Documents every member of the file open in the active editor window, plus the file itself.
 * CommandFlags enables the command only when the active window is a document window with an active
 * document. HandleCommand checks the environment, maps the document's language to a CodeLanguage
 * and opens an undo context if none is open. If the parser yields a compilation unit or script for
 * the current project file, it takes the parser path in ExecuteWithoutCodeDOM; otherwise it walks
 * the document's FileCodeModel elements. Both paths finish by documenting the file through
 * ExecuteRegionDirectives and then calling ParseProjectFile. GetObjectUnderCursor is called before
 * anything reads ActiveCodeDocument.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Wrappers;
using TalreLio.GhostDoc;
using Thread = System.Threading.Thread;
using TalreLio.GhostDoc.Platform;
using Trace = TalreLio.CodeObjectModel.Utility.Diagnostics.Trace;
using Microsoft.VisualStudio.TextManager.Interop;
using EnvDTE80;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Tagging;
using System.Runtime.InteropServices;
using Languages = TalreLio.CodeObjectModel.Reflection.Languages;


namespace DocumentationMaintenance
{
	internal class DocumentFileCommand : DocumentTypeCommandImplementation
	{
		public DocumentFileCommand()
		{
			commandId = 8201u;
		}

		/// <summary>
		/// Returns SUPPORTED alone, which leaves the command visible but disabled, whenever a check
		/// fails. It adds ENABLED only when all checks pass.
		/// </summary>
		public override OLECMDF CommandFlags()
		{
			{
				if (ApplicationObject == null)
					return OLECMDF.OLECMDF_SUPPORTED;
				// The || short-circuits, so Type is read only after the first call has returned a
				// non-null window.
				if (DTEWrapper.GetActiveWindow(ApplicationObject) == null || DTEWrapper.GetActiveWindow(ApplicationObject).Type != vsWindowType.vsWindowTypeDocument)
					return OLECMDF.OLECMDF_SUPPORTED;
				// An exception from GetActiveDocument counts as "no document" and disables the
				// command instead of propagating.
				try
				{
					if (DTEWrapper.GetActiveDocument(ApplicationObject) == null)
						return OLECMDF.OLECMDF_SUPPORTED;
				}
				catch (Exception)
				{
					return OLECMDF.OLECMDF_SUPPORTED;
				}
				return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
			}
		}

		/// <summary>
		/// The checks run in a fixed order. The first one that fails logs, shows a warning balloon
		/// and ends the command. Work starts only when ValidateActiveDocument returns true.
		/// </summary>
		public override void HandleCommand(IntPtr vIn, IntPtr vOut)
		{
			IsRunning = false;
			UnhandledExceptionManager.LogHandler("DocumentFileCommandImplementation->Run...");
			if (SolutionEventListener.GetInstance().IsLoadPending())
			{
				UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run: solution loading...");
				((GrowlMessageService) ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowWarningMessage("The action cannot be performed at this time - Visual Studio still loading the project.");
			}
			else if (ApplicationObject == null)
			{
				UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run: Application is null");
				((GrowlMessageService) ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowWarningMessage("Environment Integration error - Application object is not accessible.");
			}
			else if (DTEWrapper.GetActiveWindow(ApplicationObject) == null)
			{
				UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run: Application ActiveWindow is null");
				((GrowlMessageService) ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowWarningMessage("Environment Integration error - ActiveWindow object is not accessible.");
			}
			else if (DTEWrapper.GetActiveWindow(ApplicationObject).Type != vsWindowType.vsWindowTypeDocument)
			{
				UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run: Application ActiveWindow type is not a document");
				((GrowlMessageService) ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowWarningMessage("Environment Integration error - ActiveWindow type is not a document.");
			}
			else if (ValidateActiveDocument(ApplicationObject))
			{
				Document document;
				// A FileNotFoundException from LookupTables.IsReady shows the About dialog modally
				// and aborts. Any other exception is only traced, and the command carries on.
				try
				{
					LookupTables.IsReady();
				}
				catch (FileNotFoundException)
				{
					using (AboutDialog dialog = new AboutDialog())
					{
						dialog.ShowDialog(GetWinWrapper());
					}
					return;
				}
				catch (Exception ex)
				{
					Trace.WriteException("DocumentFileCommandImplementation", ex);
				}
				document = DocumentLocator.FindPeekDocument(ApplicationObject);
				TalreLio.GhostDoc.CodeLanguage fileLanguage;
				// The exact language names are tried first. Script detection is the last fallback
				// before giving up.
				string text = document.Language;
				// C++ maps to CodeLanguage.CPlusPlus. An unrecognised language returns without any
				// message.
				if (text == CSharpLanguageName)
					fileLanguage = TalreLio.GhostDoc.CodeLanguage.CSharp;
				else if (text == CppLanguageName)
					fileLanguage = TalreLio.GhostDoc.CodeLanguage.CPlusPlus;
				else if (text == BasicLanguageName)
					fileLanguage = TalreLio.GhostDoc.CodeLanguage.Basic;
				else if (text == TypeScriptLanguageName)
					fileLanguage = TalreLio.GhostDoc.CodeLanguage.TypeScript;
				else if (IsScriptLanguage(document, document.Language))
					fileLanguage = TalreLio.GhostDoc.CodeLanguage.Javascript;
				else
					return;
				// Applies only to JavaScript. If the script looks minified and the user answers
				// No, the command stops before any undo context is opened. If the message service
				// cannot be obtained, the pattern match fails and the command continues without
				// asking.
				if (fileLanguage == TalreLio.GhostDoc.CodeLanguage.Javascript && IsMinifiedScript() && (GrowlMessageService) ServiceManager.Services.GetService(typeof(GrowlMessageService)) is GrowlMessageService userInterfaceService && !userInterfaceService.AskQuestion("It looks like this file is minified - are you sure you want to continue and generate the XML Comment template?", TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName))
					return;
				LoadMscorlibReferences();
				TextSelection textSelection = null;
				// If the selection cannot be read, the command traces the error, warns and
				// returns. No undo context is open at this point, so nothing needs closing.
				try
				{
					textSelection = CodeDomHelper.GetCurrentTextSelection();
				}
				catch (Exception ex2)
				{
					Trace.WriteException("Error determining the selection in the active window", ex2);
					((GrowlMessageService) ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowWarningMessage("Environment Integration error - Selection in the active window is empty.");
					return;
				}
				// Records whether an undo context was already open. Only when none was open does
				// the command open its own, and only then does the finally block close it. An
				// outer context therefore is neither reopened nor closed early.
				bool flag = DTEWrapper.GetUndoContext(ApplicationObject) != null && DTEWrapper.GetUndoContext(ApplicationObject).IsOpen;
				try
				{
					IntPtr hwnd = WindowWrapper.GetHWnd(ApplicationObject.MainWindow);
					WindowHelper2.SetForegroundWindow(hwnd.ToInt32());
					if (!flag && DTEWrapper.GetUndoContext(ApplicationObject) != null)
						DTEWrapper.GetUndoContext(ApplicationObject).Open("GhostDoc Action: Document File", false);
					// Called before the lines below read ActiveCodeDocument.CurrentProjectFile and
					// ObjectUnderCursor. Its out string is discarded.
					GetObjectUnderCursor(false, out string _);
					// This context carries the shared CommentBuffer. It is used only on the
					// FileCodeModel path below.
					ProjectFileContext context = new ProjectFileContext(ActiveCodeDocument.CurrentProjectFile, DocumentTypeCommandImplementation.CommentBuffer);
					if (ActiveCodeDocument.CurrentProjectFile != null)
					{
						IParserService parserService = (IParserService) ServiceManager.Services.GetService(typeof(IParserService));
						// The parser path is chosen when the compilation unit for Languages.All is
						// non-null or the project file has a Script. Returning here still runs the
						// finally block, so the undo context is closed. Otherwise the miss is
						// logged and the code falls through to the code-model path.
						if (parserService.GetCompilationUnitFromProjectFile(ActiveCodeDocument.CurrentProjectFile, Languages.All) != null || ActiveCodeDocument.CurrentProjectFile.Script != null)
						{
							this.ExecuteWithoutCodeDOM(textSelection, ActiveCodeDocument.ObjectUnderCursor, fileLanguage);
							return;
						}
						UnhandledExceptionManager.LogHandler("Document File ExecuteWithoutCodeDOM->unit == null: " + ActiveCodeDocument.CurrentProjectFile.FullName);
					}
					// The code-model fallback needs both a ProjectItem and a FileCodeModel. If
					// either is missing, the command logs it and returns without editing anything.
					if (document.ProjectItem == null)
					{
						UnhandledExceptionManager.LogHandler("DocumentFileCommandImplementation->Run->activeDocument.ProjectItem == null");
						return;
					}
					if (document.ProjectItem.FileCodeModel == null)
					{
						UnhandledExceptionManager.LogHandler("DocumentFileCommandImplementation->Run->activeDocument.ProjectItem.FileCodeModel == null");
						return;
					}
					CodeElements codeElements = document.ProjectItem.FileCodeModel.CodeElements;
					DocumentCodeElements(context, textSelection, codeElements, fileLanguage);
					// Documents the file itself with a fresh context that has no CommentBuffer,
					// after the code elements have been processed.
					ProjectFileContext position = new ProjectFileContext(ActiveCodeDocument.CurrentProjectFile);
					this.ExecuteRegionDirectives(position, textSelection, fileLanguage);
					ParseProjectFile(textSelection, ActiveCodeDocument.CurrentProjectFile);
				}
				catch (CorruptedConfigurationException ex3)
				{
					((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowErrorMessage(ex3.Message + string.Format("\r\n\r\nPlease exit all instances of Visual Studio and create a backup\r\ncopy of the file \"Configuration.gdc\" in the directory\r\n\"{0}\".\r\n\r\nThen delete the \".gdc\" file and start Visual Studio again\r\n(a new \".gdc\" file will now be created automatically).\r\n\r\nAfter that, you can compare the new file and your backup,\r\ncopy changes over the new file by importing the backup, etc.", TalreLio.Core.Constants.ApplicationDirectory));
				}
				catch (DocCommentFormatException ex4)
				{
					// Appends the inner message on a new line. For example, an outer message "A"
					// with inner "B" gives "A:" followed by a newline and "B".
					string message2 = ex4.Message;
					if (ex4.InnerException != null)
					{
						message2 += ":";
						message2 += Environment.NewLine;
						message2 += ex4.InnerException.Message;
					}
					((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowErrorMessage(message2);
				}
				catch (FileNotFoundException ex5)
				{
					// This case is only logged, not shown to the user. The first placeholder is
					// always filled with an empty string, and a null FileName or FusionLog becomes
					// empty text.
					string message = "Error documenting {0}:\n{1}\n\nStack trace:{2}\n\nFile Name:{3}\n\nFusionLog:{4}\n";
					object[] array = new object[5];
					array[0] = "";
					array[1] = ex5.Message;
					array[2] = ex5.StackTrace;
					string fileName = ex5.FileName;
					array[3] = fileName ?? "";
					string fusionLog = ex5.FusionLog;
					array[4] = fusionLog ?? "";
					UnhandledExceptionManager.LogHandler(string.Format(message, array));
				}
				catch (Exception ex6)
				{
					// Any other failure is logged with its stack trace, and the user sees no
					// message.
					UnhandledExceptionManager.LogHandler(string.Format("Error documenting {0}:\n{1}\n\nStack trace:{2}", "", ex6.Message, ex6.StackTrace));
				}
				finally
				{
					// Closes only the undo context this command opened, whether or not an
					// exception occurred.
					if (!flag && DTEWrapper.GetUndoContext(ApplicationObject) != null)
						DTEWrapper.GetUndoContext(ApplicationObject).Close();
					WindowHelper2.SetForegroundWindow(0);
				}
			}
		}

		/// <summary>
		/// Runs up to two independent phases: one for the parsed compilation unit and one for the
		/// project file's Script. Both can run for the same file. Each phase gathers scopes into a
		/// dictionary ordered by MemberComparer, documents them, then documents the file and calls
		/// ParseProjectFile.
		/// </summary>
		private void ExecuteWithoutCodeDOM(TextSelection selection, object objectUnderCursor,
		                                   TalreLio.GhostDoc.CodeLanguage fileLanguage)
		{
			HelpDocumentationBuilder progressService =
				(HelpDocumentationBuilder) ServiceManager.Services.GetService(typeof(HelpDocumentationBuilder));
			ICompilationUnit compilationUnit = null;
			if (ActiveCodeDocument.CurrentProjectFile != null)
				compilationUnit =
					((IParserService) ServiceManager.Services.GetService(typeof(IParserService))).GetCompilationUnitFromProjectFile(ActiveCodeDocument.CurrentProjectFile);
			ProjectFileContext position = new ProjectFileContext(ActiveCodeDocument.CurrentProjectFile);
			// The compilation-unit phase runs only when the unit exists and belongs to a project.
			if (compilationUnit != null && compilationUnit.Project != null)
			{
				// Each scope is stored as both key and value. The dictionary orders entries by
				// MemberComparer, and the indexer replaces any entry the comparer treats as equal.
				SortedDictionary<IScope, IScope> sortedDictionary = new SortedDictionary<IScope, IScope>(new DocumentTypeCommandImplementation.MemberComparer<IScope>());
				// For TypeScript the unit is cast to ITypeScriptCompilationUnit. Types are
				// expanded through CollectTypeScriptScopes, then namespaces, functions and
				// variables are added unless the same value is already present.
				if (fileLanguage == TalreLio.GhostDoc.CodeLanguage.TypeScript)
				{
					ITypeScriptCompilationUnit iscu = (ITypeScriptCompilationUnit) compilationUnit;
					TypeScriptTypeCollection types = iscu.Types;
					if (types != null)
					{
						int num = types.Count - 1;

						while (num >= 0)
						{
							ITypeScriptType type = types[num];
							this.CollectTypeScriptScopes(type, sortedDictionary);
							num--;
						}
					}

					TypeScriptNamespaceCollection namespaces = iscu.Namespaces;
					if (namespaces != null)
					{
						int num2 = namespaces.Count - 1;

						while (num2 >= 0)
						{
							ITypeScriptNamespace @namespace = namespaces[num2];
							// ContainsValue scans all values, so this duplicate check is linear in
							// the dictionary size.
							if (!sortedDictionary.ContainsValue(@namespace))
								sortedDictionary[@namespace] = @namespace;
							num2--;
						}
					}

					TypeScriptMemberCollection functions = iscu.Functions;
					if (functions != null)
					{
						int num3 = functions.Count - 1;
						while (num3 >= 0)
						{
							ITypeScriptMember typeScriptMember = functions[num3];
							if (!sortedDictionary.ContainsValue(typeScriptMember))
								sortedDictionary[typeScriptMember] = typeScriptMember;
							--num3;
						}
					}

					TypeScriptVariableCollection variables = iscu.Variables;
					if (variables != null)
					{
						int num4 = variables.Count - 1;
						while (num4 >= 0)
						{
							ITypeScriptVariable typeScriptVariable = variables[num4];
							if (!sortedDictionary.ContainsValue(typeScriptVariable))
								sortedDictionary[typeScriptVariable] = typeScriptVariable;
							--num4;
						}
					}
				}
				else
				{
					// Other languages expand each type through CollectScopes and then add
					// namespace declarations.
					ClassBaseCollection typesTable = compilationUnit.TypesTable;
					if (typesTable != null)
					{
						int num5 = typesTable.Count - 1;

						while (num5 >= 0)
						{
							IClassBase type2 = typesTable[num5];
							this.CollectScopes(type2, sortedDictionary, fileLanguage);
							--num5;
						}
					}

					IParserService parserService = (IParserService) ServiceManager.Services.GetService(typeof(IParserService));
					NamespaceDeclarationCollection namespaceDeclarations = compilationUnit.NamespaceDeclarations;
					if (namespaceDeclarations != null)
					{
						int num6 = namespaceDeclarations.Count - 1;

						while (num6 >= 0)
						{
							INamespaceDeclaration namespaceDeclaration = namespaceDeclarations[num6];
							// The global namespace, identified by its fully qualified name, is
							// never documented as a scope.
							if (((IClassContent) namespaceDeclaration).FullyQualifiedName != parserService.GlobalNamespace &&
							    !sortedDictionary.ContainsValue(namespaceDeclaration))
								sortedDictionary[namespaceDeclaration] = namespaceDeclaration;
							--num6;
						}
					}
				}

				// Copies the values into a list in the comparer's sorted order.
				List<IScope> list = new List<IScope>();
				using (SortedDictionary<IScope, IScope>.ValueCollection.Enumerator enumerator =
					sortedDictionary.Values.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						IScope current = enumerator.Current;
						list.Add(current);
					}
				}

				// A wait dialog appears only above 50 members, and its caption is updated every
				// 10th member. With 120 members, the caption changes at 10, 20, ..., 120, which is
				// 12 updates. With exactly 50 members, no dialog appears.
				bool flag = list.Count > 50;
				try
				{
					if (flag)
						progressService.ShowWaitDialog(GetWinWrapper());
					int num7 = 1;
					// Members are documented from the last in sorted order back to the first.
					for (int num8 = list.Count - 1; num8 >= 0; num8--)
					{
						this.DocumentMember(position, selection, list[num8], fileLanguage, false);
						if (flag && num7 % 10 == 0)
							progressService.SetWaitCaption(string.Format("Documenting {0} of {1} members",
								num7, list.Count));
						num7++;
					}

					this.ExecuteRegionDirectives(position, selection, fileLanguage);
					this.ParseProjectFile(selection, ActiveCodeDocument.CurrentProjectFile);
				}
				finally
				{
					// StartProgressTimer runs whenever the dialog was shown, even if documenting a
					// member threw.
					if (flag)
						progressService.StartProgressTimer();
				}
			}

			// Script phase. It is independent of the compilation-unit phase above and uses its own
			// dictionary.
			if (ActiveCodeDocument.CurrentProjectFile != null && ActiveCodeDocument.CurrentProjectFile.Script != null)
			{
				SortedDictionary<IScope, IScope> sortedDictionary2 = new SortedDictionary<IScope, IScope>(new DocumentTypeCommandImplementation.MemberComparer<IScope>());
				// Functions, including nested ones, are gathered first. Variables are then added
				// through the indexer without a ContainsValue check.
				this.GatherScriptFunctionScopes(sortedDictionary2, ActiveCodeDocument.CurrentProjectFile.Script.Functions);
				ScriptVariableCollection variables2 = ActiveCodeDocument.CurrentProjectFile.Script.Variables;
				if (variables2 != null)
				{
					int count = variables2.Count;

					for (int i = 0; i < count; i++)
					{
						IScriptVariable scriptVariable = variables2[i];
						sortedDictionary2[scriptVariable] = scriptVariable;
					}
				}

				List<IScope> list2 = new List<IScope>();
				using (SortedDictionary<IScope, IScope>.ValueCollection.Enumerator enumerator2 = sortedDictionary2.Values
				       .GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						IScope current2 = enumerator2.Current;
						list2.Add(current2);
					}
				}

				// Uses the same 50-member threshold and 10-member caption interval as the first
				// phase.
				bool flag2 = list2.Count > 50;
				try
				{
					if (flag2)
						progressService.ShowWaitDialog(GetWinWrapper());
					int num9 = 1;
					for (int num10 = list2.Count - 1; num10 >= 0; num10--)
					{
						this.DocumentMember(position, selection, list2[num10], fileLanguage, false);
						if (flag2 && num9 % 10 == 0)
							progressService.SetWaitCaption(string.Format("Documenting {0} of {1} members", num9,
								list2.Count));
						num9++;
					}

					this.ExecuteRegionDirectives(position, selection, fileLanguage);
					this.ParseProjectFile(selection, ActiveCodeDocument.CurrentProjectFile);
				}
				finally
				{
					if (flag2)
						progressService.StartProgressTimer();
				}
			}
		}

		/// <summary>
		/// Documents the project file itself as a member. For JavaScript and TypeScript this
		/// happens only when the extension is ".js", compared case-insensitively. So "app.JS"
		/// proceeds and "app.ts" is skipped. All other languages always proceed.
		/// </summary>
		private void ExecuteRegionDirectives(ProjectFileContext position, TextSelection selection,
		                                     TalreLio.GhostDoc.CodeLanguage fileLanguage)
		{
			if ((fileLanguage == TalreLio.GhostDoc.CodeLanguage.Javascript ||
			     fileLanguage == TalreLio.GhostDoc.CodeLanguage.TypeScript) &&
			    StringComparer.InvariantCultureIgnoreCase.Compare(
				    Path.GetExtension(ActiveCodeDocument.CurrentProjectFile.FullName), ".js") != 0)
				return;
			this.DocumentMember(position, selection, ActiveCodeDocument.CurrentProjectFile, fileLanguage, false);
		}

		/// <summary>
		/// Walks depth-first. Each function is added before its inner functions, and nested
		/// collections are handled by recursion. An empty or null collection adds nothing, and the
		/// indexer overwrites comparer-equal entries.
		/// </summary>
		private void GatherScriptFunctionScopes(SortedDictionary<IScope, IScope> dic, ScriptFunctionCollection functions)
		{
			if (functions != null)
			{
				int count = functions.Count;

				for (int i = 0; i < count; i++)
				{
					IScriptFunction scriptFunction = functions[i];
					dic[scriptFunction] = scriptFunction;
					if ((scriptFunction.InnerFunctions != null) && scriptFunction.InnerFunctions.Count > 0)
						GatherScriptFunctionScopes(dic, scriptFunction.InnerFunctions);
				}
			}
		}
	}
}
