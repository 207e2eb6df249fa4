/*
 * Runs a save-time IDE command and reports its progress to the output view. The constructor
 * fetches four services once from the service manager. A derived class does the work in
 * ProcessCommand and may add lines to _outputStrings, which Run flushes once ProcessCommand
 * returns. ParseFile lets a derived class register a file with the undo context and reparse it.
 * Run writes whatever the start, success and failure message fields hold, and nothing here assigns
 * them.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using EnvDTE80;
using TalreLio.Core.Utils;
using TalreLio.Core.Services;
using TalreLio.Core.Commands;
using TalreLio.CodeObjectModel;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;

namespace TalreLio.CodeItRight.Sdk.Commands
{
	/// <summary>
	/// Run writes the start message, calls ProcessCommand, then flushes collected output and the
	/// success message. On failure it writes the failure message and rethrows, so callers still see
	/// the exception.
	/// </summary>
	internal class SaveAbstractCommand : AbstractCommand
	{
		#region Fields (8) 

		protected internal IAmbienceAddInService _ambienceAddInService;
		protected internal OutputViewService _outputViewService;
		protected internal IParserService _parserService;
		protected internal IUndoContextService _undoContextService;
		protected internal string _startOutputMessage;
		protected internal string _failedOutputMessage;
		protected internal string _succeedOutputMessage;
		/// <summary>
		/// Lines collected here during ProcessCommand are written in one flush, between the start
		/// and success messages.
		/// </summary>
		protected internal StringCollection _outputStrings = new StringCollection();

		#endregion Fields 

		#region Constructors (1) 

		public SaveAbstractCommand()
		{
			// These services are held until Dispose clears them, so Run must not be called after
			// Dispose.
			_ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			_outputViewService = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
			_parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			_undoContextService = (IUndoContextService)ServiceManager.Services.GetService(typeof(IUndoContextService));
		}

		#endregion Constructors 

		#region Methods (4) 

		public override void Run()
		{
			_outputViewService.AddRow(_startOutputMessage);

			bool documentWasChanged = false;
			try
			{
				ProcessCommand(ref documentWasChanged);
				// The null check is there because Dispose sets this collection to null.
				if (_outputStrings != null && _outputStrings.Count > 0)
				{
					_outputViewService.FlushOutputText(_outputStrings);
				}

				_outputViewService.AddRow(_succeedOutputMessage);
				_outputViewService.AddRow(Environment.NewLine);
				// A successful run passes false here, while the cancel and general failure paths
				// pass true.
				_outputViewService.ActivateOutputPanes(false);

			}
			catch (SaveCanceledException ex)
			{
				// The undo context is aborted so the changes made during the command are not kept
				// as a completed undo step.
				IUndoContextService undoService = (IUndoContextService)ServiceManager.Services.GetService(typeof(IUndoContextService));
				undoService.AbortUndoContext();

				// The cancel reason is added to the task list as a high-priority entry and is also
				// written to the output.
				_outputViewService.AddRowToTaskList("User", "User", ex.FullMessage, EnvDTE.vsTaskPriority.vsTaskPriorityHigh, EnvDTE.vsTaskIcon.vsTaskIconCompile, string.Empty, 0);
				_outputViewService.AddRow(string.Format(CultureInfo.CurrentCulture, "  error: {0}\n", ex.FullMessage));
				_outputViewService.AddRow(_failedOutputMessage);
				_outputViewService.ActivateOutputPanes(true);
				throw;
			}
			catch (CirCorrectException)
			{
				// This path only writes the failure message. It does not abort the undo context,
				// activate the panes or log the exception.
				_outputViewService.AddRow(_failedOutputMessage);
				throw;
			}
			catch (Exception ex)
			{
				// Both specific catches come before this one, so a cancellation or correction
				// failure never reaches this handler or its logging.
				IUndoContextService undoService = (IUndoContextService)ServiceManager.Services.GetService(typeof(IUndoContextService));
				undoService.AbortUndoContext();

				_outputViewService.AddRow(string.Format(CultureInfo.CurrentCulture, "  error: {0}\n", ex.Message));
				_outputViewService.AddRow(_failedOutputMessage);
				_outputViewService.ActivateOutputPanes(true);

				IHandledExceptionService handledExceptionService = 
					(IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

				// The exception is logged and then rethrown, so the caller still sees it after the
				// output has been written.
				handledExceptionService.LogExceptionHandler(ex);
				throw;
			}
		}

		/// <summary>
		/// The base version does nothing, so Run reports success without changing anything.
		/// </summary>
		protected internal virtual void ProcessCommand(ref bool documentWasChanged)
		{
		}

		protected internal void ParseFile(IProjectFile projectFile)
		{
			try
			{
				// The file is registered with the undo context before parsing. Parser errors are
				// reported and swallowed, so the command continues.
				_undoContextService.AddFile(projectFile);
					IParseInformation parseInfo = _parserService.ParseFile(projectFile);
					// Deserialize runs only when parsing produced a compilation unit.
					if (parseInfo != null && parseInfo.CompilationUnit != null)
						parseInfo.CompilationUnit.Deserialize();
			}
			catch (ParserException ex)
			{
				IHandledExceptionService excService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				excService.HandledExceptionHandler(ex);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Clears only the service references; the services themselves are not disposed here.
			if (disposing)
			{
				base.Dispose(disposing);
				_parserService = null;
				_ambienceAddInService = null;
				_outputViewService = null;
				_outputStrings = null; 
				_undoContextService = null;
			}
		}

		#endregion Methods 
	}
}
