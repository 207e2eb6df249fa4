/*
 * Wraps the host application's undo context, reached through the ApplicationObject of
 * IAmbienceAddInService, and keeps a list of project files edited while that context is open. When
 * there is no application object, both properties report false and the open, abort and close calls
 * leave the host alone. Callers open a context, register each touched file with AddFile, then
 * either close it or abort it. Aborting reparses every registered file through the parser service.
 * Opening a non-nested context, closing, aborting and unloading each empty the list.
 */
#region usings
using System;
using System.Windows.Forms;

using TalreLio.CodeObjectModel.Reflection;

#endregion

namespace TalreLio.Core.Services
{
	public sealed class UndoContextService : AbstractService, IUndoContextService
	{
		private ProjectFileCollection files = new ProjectFileCollection();
		
		#region IUndoContextService implementation
		/// <summary>
		/// Returns false when no application object is present; otherwise it returns the host's own
		/// aborted flag.
		/// </summary>
		public bool IsAborted
		{
			get
			{
				IAmbienceAddInService ambHost = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				if (ambHost.ApplicationObject != null)
				{
					return ambHost.ApplicationObject.UndoContext.IsAborted;
				}
				return false;
			}
		}
		public bool IsOpen
		{
			get
			{
				IAmbienceAddInService ambHost = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				if (ambHost.ApplicationObject != null)
				{
					return ambHost.ApplicationObject.UndoContext.IsOpen;
				}
				return false;
			}
		}

		/// <summary>
		/// The host context is opened only if none is open yet. If one is already open, the call
		/// counts as nested, so the host context is not reopened and the outer list is kept. A
		/// failure in Open is swallowed, and the list is still cleared.
		/// </summary>
		public void OpenUndoContext(string contextName, bool isStrict)
		{
			IAmbienceAddInService ambHost = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			bool nested = false;
			if (ambHost.ApplicationObject != null)
			{
				if (!ambHost.ApplicationObject.UndoContext.IsOpen)
				{
					try
					{
						ambHost.ApplicationObject.UndoContext.Open(contextName, isStrict);
					}
					catch (Exception) {}
				}
				else
				{
					nested = true;
				}
			}

			// Starts each new context with an empty file list so earlier edits are not reparsed;
			// nested calls keep the outer context's files.
			if (files != null && !nested)
			{
				files.Clear();
			}
		}

		/// <summary>
		/// Marks the host context aborted, ignoring any error, and then reparses each registered
		/// file so the parse information follows the undone text.
		/// </summary>
		public void AbortUndoContext()
		{
			try
			{
				IAmbienceAddInService ambHost = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				if (ambHost.ApplicationObject != null)
				{
					ambHost.ApplicationObject.UndoContext.SetAborted();
				}
			}
			catch (Exception) {}
			if (files != null)
			{
				IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

				// The count is read once before the loop, and one file failing to parse is logged
				// without stopping the others.
				for (int i = 0, iMax = files.Count; i < iMax; ++i)
				{
					try
					{
						IParseInformation parseInformation = parserService.ParseFile(files[i]); // reparse files after undo performed
					}
					catch (Exception e)
					{
						IHandledExceptionService expService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
						expService.LogExceptionHandler(e);
					}
				}
				files.Clear();
			}
		}

		/// <summary>
		/// A context is closed only when it is open and not aborted. The list is always cleared
		/// here, without any reparsing.
		/// </summary>
		public void CloseUndoContext()
		{
			IAmbienceAddInService ambHost = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			if (ambHost.ApplicationObject != null)
			{
				if (ambHost.ApplicationObject.UndoContext.IsOpen)
				{
					if (!ambHost.ApplicationObject.UndoContext.IsAborted)
					{
						try
						{
							ambHost.ApplicationObject.UndoContext.Close();
						}
						catch (Exception) {}
					}
				}
			}

			if (files != null)
			{
				files.Clear();
			}
		}

		/// <summary>
		/// Registers a file for reparsing on abort; the next non-nested open, close or abort drops
		/// it.
		/// </summary>
		public void AddFile(IProjectFile projectFile)
		{
			int index = files.Add(projectFile);
		}
		#endregion

		#region IService implementation
		public override void UnloadService()
		{
			if (files != null)
			{
				files.Clear();
			}
		}
		#endregion
	}
}
