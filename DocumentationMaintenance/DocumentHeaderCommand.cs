using System;
using System.Text;
using TalreLio.Core.Wrappers;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;
using TalreLio.LorvoLor;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.Core.ExceptionHandling;
using System.IO;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
	internal class DocumentHeaderCommand :
		DocumentThisCommand
	{
		#region Constructors

		public DocumentHeaderCommand()
		{
			// AbstractCommand
			commandId = 8246U;
		}

		/// <summary>
		/// Static, so every instance shares one buffer, created with an initial capacity of
		/// 2,097,152 characters.
		/// </summary>
		protected internal static StringBuilder LargeStringBuffer =
			new StringBuilder(2097152);

		#endregion

		#region Public Methods

		/// <summary>
		/// OLECMDF_ENABLED is added only when an application object exists, the active window is a
		/// document window, an active document exists and it is not a script language; otherwise
		/// the command stays visible but disabled.
		/// </summary>
		public override OLECMDF CommandFlags()
		{
			if (ApplicationObject == null)
			{
				return OLECMDF.OLECMDF_SUPPORTED;
			}

			if (DTEWrapper.GetActiveWindow(ApplicationObject) == null || DTEWrapper.GetActiveWindow(ApplicationObject).Type !=
				EnvDTE.vsWindowType.vsWindowTypeDocument)
			{
				return OLECMDF.OLECMDF_SUPPORTED;
			}

			// A throw from the document lookup counts as having no document, so the status query
			// returns disabled instead of failing.
			try
			{
				if (DTEWrapper.GetActiveDocument(ApplicationObject) == null)
				{
					return OLECMDF.OLECMDF_SUPPORTED;
				}
			}
			catch
			{
				return OLECMDF.OLECMDF_SUPPORTED;
			}

			try
			{
				if (IsScriptLanguage(
					DTEWrapper.GetActiveDocument(ApplicationObject),
					DTEWrapper.GetActiveDocument(ApplicationObject).Language))
				{
					return OLECMDF.OLECMDF_SUPPORTED;
				}
			}
			catch
			{
				return OLECMDF.OLECMDF_SUPPORTED;
			}

			return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
		}

		/// <summary>
		/// Guards run in a fixed order: solution still loading, no application object, no active
		/// window, active window not a document, then ValidateActiveDocument; each stops the
		/// command early.
		/// </summary>
		public override void HandleCommand(IntPtr variantIn, IntPtr variantOut)
		{
			IsRunning = false;

			UnhandledExceptionManager.LogHandler("DocumentHeaderCommand->Run...");

			if (SolutionEventListener.GetInstance().IsLoadPending())
			{
				UnhandledExceptionManager.LogHandler("DocumentHeaderCommand->Run: solution loading...");
				((GrowlMessageService)ServiceManager.Services
					.GetService(typeof(GrowlMessageService)))
					.ShowWarningMessage("The action cannot be performed at this time - Visual Studio still loading the project.");
				return;
			}

			if (ApplicationObject == null)
			{
				UnhandledExceptionManager.LogHandler("DocumentHeaderCommand->Run: Application is null");
				((GrowlMessageService)ServiceManager.Services
					.GetService(typeof(GrowlMessageService)))
					.ShowWarningMessage("Environment Integration error - Application object is not accessible.");
				return;
			}

			if (DTEWrapper.GetActiveWindow(ApplicationObject) == null)
			{
				UnhandledExceptionManager.LogHandler("DocumentHeaderCommand->Run: Application ActiveWindow is null");
				((GrowlMessageService)ServiceManager.Services
					.GetService(typeof(GrowlMessageService)))
					.ShowWarningMessage("Environment Integration error - ActiveWindow object is not accessible.");
				return;
			}
			if (DTEWrapper.GetActiveWindow(ApplicationObject).Type
				!= EnvDTE.vsWindowType.vsWindowTypeDocument)
			{
				UnhandledExceptionManager.LogHandler("DocumentHeaderCommand->Run: Application ActiveWindow type is not a document");
				((GrowlMessageService)ServiceManager.Services
					.GetService(typeof(GrowlMessageService)))
					.ShowWarningMessage("Environment Integration error - ActiveWindow type is not a document.");
				return;
			}

			if (!ValidateActiveDocument(ApplicationObject))
			{
				return;
			}

			EnvDTE.Document document;
			CodeLanguage codeLanguage;
			try
			{
				// A FileNotFoundException here stops the command and shows the AboutDialog
				// modally; any other exception is only logged and the command continues.
				LookupTables.IsReady();
			}
			catch (System.IO.FileNotFoundException)
			{
				using (AboutDialog infobox = new AboutDialog())
				{
					infobox.ShowDialog(GetWinWrapper());
				}
				return;
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("DocumentHeaderCommand", ex);
			}
			document = DocumentLocator.FindPeekDocument(ApplicationObject);
			codeLanguage = CodeLanguage.Unknown;
			// Only the C#, C++ and Basic language names continue; any other language returns,
			// warning only when IsScriptLanguage reports script.
			string languageName = document.Language;
			if (string.Equals(languageName, CSharpLanguageName))
			{
				codeLanguage = CodeLanguage.CSharp;
			}
			else if (string.Equals(languageName, CppLanguageName))
			{
				codeLanguage = CodeLanguage.CPlusPlus;
			}
			else if (string.Equals(languageName, BasicLanguageName))
			{
				codeLanguage = CodeLanguage.Basic;
			}
			else
			{
				if (IsScriptLanguage(
					document,
					document.Language))
				{
					((GrowlMessageService)ServiceManager.Services
						.GetService(typeof(GrowlMessageService)))
						.ShowWarningMessage("Environment Integration error - Document Type not supported in JavaScript.");
				}
				return;
			}

			if (codeLanguage == CodeLanguage.Javascript)
			{
				if (IsMinifiedScript())
				{
					GrowlMessageService x =
						(GrowlMessageService)ServiceManager.Services
							.GetService(typeof(GrowlMessageService));
					if (x != null)
					{
						if (!x.AskQuestion(
							"It looks like this file is minified - are you sure you want to continue and generate the XML Comment template?",
							TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName))
						{
							return;
						}
					}
				}
			}

			LoadMscorlibReferences();

			EnvDTE.TextSelection textSelection = null;
			object[] scriptReplacements = null;
			// A throw while reading the selection ends the command with a warning; a null
			// selection is handled inside TryGetSelection.
			try
			{
				textSelection = CodeDomHelper.GetCurrentTextSelection();
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("Error determining the selection in the active window", ex);
				((GrowlMessageService)ServiceManager.Services
					.GetService(typeof(GrowlMessageService)))
					.ShowWarningMessage("Environment Integration error - Selection in the active window is empty.");
				return;
			}

			string preTransformedOutput;
			// A warning appears only if the failed call left non-empty text in
			// preTransformedOutput.
			if (!TryGetSelection(ApplicationObject,
				textSelection, codeLanguage, out scriptReplacements, out preTransformedOutput, false))
			{
				if (preTransformedOutput != null)
				{
					if (preTransformedOutput.Length > 0)
					{
						((GrowlMessageService)ServiceManager.Services
							.GetService(typeof(GrowlMessageService)))
							.ShowWarningMessage(preTransformedOutput);
					}
				}
				return;
			}

			SingletonHolder0452.Activate(
				DTEWrapper.GetActiveWindow(ApplicationObject));
			textSelection.GotoLine(1, false);
			EnvDTE.TextPoint activePoint = textSelection.ActivePoint;
			activePoint.TryToShow(EnvDTE.vsPaneShowHow.vsPaneShowTop, null);
			textSelection.MoveToPoint(activePoint, false);

			// Pumps pending messages, waits 100 ms and pumps again so the activation and scrolling
			// above are processed before editing starts.
			Application.DoEvents();
			System.Threading.Thread.Sleep(100);
			Application.DoEvents();

			// flag records an already-open undo context; this command opens and later closes one
			// only when flag is false, so a caller's open context is left untouched.
			bool flag = (DTEWrapper.GetUndoContext(ApplicationObject) != null) &&
				DTEWrapper.GetUndoContext(ApplicationObject).IsOpen;
			try
			{
				IntPtr mainWindowHandle = WindowWrapper.GetHWnd(
					ApplicationObject.MainWindow);
				// The lock taken with the main window handle is released in finally by passing 0,
				// so redraw resumes on every exit path.
				bool windowLocked =
					WindowHelper2.LockWindowUpdate(mainWindowHandle.ToInt32());
				if (!flag)
				{
					if (DTEWrapper.GetUndoContext(ApplicationObject) != null)
					{
						DTEWrapper.GetUndoContext(ApplicationObject).Open("GhostDoc Action: Document File Header", false);
					}
				}

				if (codeLanguage == CodeLanguage.Javascript ||
					codeLanguage == CodeLanguage.TypeScript)
				{
					if (string.Compare(Path.GetExtension(ActiveCodeDocument.CurrentProjectFile.FullName), ".js", StringComparison.InvariantCultureIgnoreCase) != 0)
					{
						return;
					}
				}
				// Relies on TryGetSelection having just confirmed CurrentProjectFile is non-null.
				ProjectFileContext templateSource =
					new ProjectFileContext(
						ActiveCodeDocument.CurrentProjectFile);
				DocumentMember(
					templateSource, textSelection, ActiveCodeDocument.CurrentProjectFile,
					codeLanguage, false);
			}
			catch (CorruptedConfigurationException ex)
			{
				((GrowlMessageService)ServiceManager.Services
					.GetService(typeof(GrowlMessageService)))
					.ShowErrorMessage(StringConcatenator.Concat(
					ex.Message,
					string.Format(@"

Please exit all instances of Visual Studio and create a backup
copy of the file ""Configuration.gdc"" in the directory
""{0}"".

Then delete the "".gdc"" file and start Visual Studio again
(a new "".gdc"" file will now be created automatically).

After that, you can compare the new file and your backup,
copy changes over the new file by importing the backup, etc.",
					TalreLio.Core.Constants.ApplicationDirectory)));
			}
			catch (DocCommentFormatException ex)
			{
				// With an inner exception the text becomes the outer message, a colon, a line
				// break and the inner message.
				string text = ex.Message;
				if (ex.InnerException != null)
				{
					text = StringConcatenator.Concat(text, ":");
					text = StringConcatenator.Concat(text, Environment.NewLine);
					text = StringConcatenator.Concat(
						text, ex.InnerException.Message);
				}

				((GrowlMessageService)ServiceManager.Services
					.GetService(typeof(GrowlMessageService)))
					.ShowErrorMessage(text);
			}
			catch (System.IO.FileNotFoundException ex)
			{
				// Null FileName or FusionLog become empty strings so every placeholder gets a
				// value.
				ErrorTracer.ReportError(
					"Error documenting {0}:\n{1}\n\nStack trace:{2}\n\nFile Name:{3}\n\nFusionLog:{4}\n",
					new object[]
					{
						"", // documentName
						ex.Message,
						ex.StackTrace,
						ex.FileName == null ?
							"" :
							ex.FileName,
						ex.FusionLog == null ?
							"" :
							ex.FusionLog
					});
			}
			catch (Exception ex)
			{
				ErrorTracer.ReportError(
					"Error documenting {0}:\n{1}\n\nStack trace:{2}",
					new object[]
					{
						"",// documentName
						ex.Message,
						ex.StackTrace
					});
			}
			finally
			{
				if (!flag)
				{
					if (DTEWrapper.GetUndoContext(ApplicationObject) != null)
					{
						DTEWrapper.GetUndoContext(ApplicationObject).Close();
					}
				}
				bool windowUnlocked =
					WindowHelper2.LockWindowUpdate(0);
			}
		}

		/// <summary>
		/// Returns true when ActiveCodeDocument.CurrentProjectFile is non-null after
		/// GetObjectUnderCursor; replacements is always null.
		/// </summary>
		protected internal override bool TryGetSelection(EnvDTE._DTE application, EnvDTE.TextSelection selection,
			CodeLanguage language, out object[] replacements, out string message, bool showMessages)
		{
			bool noElement = false;
			replacements = null;
			message = string.Empty;
			if (selection == null)
			{
				UnhandledExceptionManager.LogHandler("TextSelection is null.");
				SetMessageIfEmpty(ref message,
					"Environment Integration error - Selection in the active window is empty.");
				return false;
			}

			TopLineReader.GetTopLine(selection);
			try
			{
				// The out parameter can replace the empty message set above; a missing project
				// file then falls through to return false with that text.
				bool found = GetObjectUnderCursor(false, out message);
				if (ActiveCodeDocument.CurrentProjectFile == null)
				{
					noElement = true;
				}
				if (!noElement)
				{
					return true;
				}
				UnhandledExceptionManager.LogHandler("There is no code element selected in active window.");
			}
			catch (Exception ex)
			{
				// The exception text is appended to a fixed prefix and passed through
				// SetMessageIfEmpty before returning false.
				UnhandledExceptionManager.LogExceptionHandler("Error determining the current code element", ex);
				SetMessageIfEmpty(ref message, StringConcatenator.Concat(
					"Environment Integration error - Error occurred when determining selected code element: ",
					ex.Message));
			}

			return false;
		}

		#endregion
	}
}
