/*
 * Sends the add-in's text to either the console or a dedicated Output window pane, and adds
 * matching entries to the Task List. InitializeService must run first, because every window lookup
 * goes through the application object it fetches. While FreezeOutput is true, text lines and task
 * rows are buffered in memory; the parameterless FlushOutputText clears the flag and replays them.
 * The two collection overloads of FlushOutputText write items from last to first. Every COM object
 * taken from the environment is released in a finally block, except the cached pane.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Utils;
using TalreLio.Core.Win32;

namespace TalreLio.Core.Services
{
	#region OutputViewService
    [Serializable()]
    public sealed class OutputViewService : AbstractService
	{
		private const string UserCategory = "User";
		private const string VsStd2KCommandSet = "{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}";
		/// <summary>
		/// This pane is created on first use by the OutputView getter. UnloadService releases it.
		/// </summary>
		private OutputWindowPane outputView;
		private IAmbienceAddInService ambienceAddInService;
		
		/// <summary>
		/// When this is true, AddRow writes to the console and does not touch the Output window.
		/// </summary>
		private bool isConsole;
		/// <summary>
		/// While this is true, WriteTextToOutputView and AddRowToTaskList buffer their input, and
		/// ActivateOutputPanes does nothing.
		/// </summary>
		private bool freezeOutput;
		
		/// <summary>
		/// Holds the text written while frozen, one AppendLine call per row. FlushOutputText trims
		/// the final newline before it writes the text out.
		/// </summary>
		private StringBuilder builder = new StringBuilder();
		/// <summary>
		/// Each entry is a frozen task row, with its seven fields joined by '\0'.
		/// </summary>
		private StringCollection rowsToTaskList = new StringCollection();
		
		/// <summary>
		/// Set to true here, and gates both forced task rows and Task List clearing.
		/// </summary>
		private bool useTaskList = true;
		
		public OutputViewService()
		{			
		}
		
		public OutputViewService(bool isConsole)
		{
			this.isConsole = isConsole;
		}
		
		/// <summary>
		/// Creates the pane lazily and swallows any failure. If creation fails, the field stays
		/// null, so the next access tries again and callers must check for null.
		/// </summary>
		private OutputWindowPane OutputView
		{
			get
			{
				if (outputView == null)
				{
					try
					{
						CreateOutputWindow(Constants.ApplicationShortName);
					}
					catch (Exception)
					{
						// do nothing
					}
				}
				return outputView;
			}
		}
		
		public bool FreezeOutput
		{
			get { return freezeOutput; }
			set { freezeOutput = value; }
		}
		
		/// <summary>
		/// Brings the Output window to the front, then selects this pane inside it.
		/// </summary>
		public void Activate()
		{
			if (OutputView != null)
			{
				Window win = OutputView.Collection.DTE.Windows.Item(EnvDTE.Constants.vsWindowKindOutput);
				win.Activate();
				OutputView.Activate();
			}
		}
		
		[System.Diagnostics.DebuggerStepThrough]
		public void Clear()
		{
			// Reads the field rather than the OutputView property, so clearing never creates a
			// pane that does not yet exist.
			if (outputView != null)
			{
                // During runtime shutdown the COM objects may no longer be usable, so clearing is
                // skipped. Any other failure is ignored.
                if (!Environment.HasShutdownStarted)
                {
                    try
                    {
                        outputView.Clear();
                        ClearTasksInTaskList();
                    }
                    catch
                    {
                        // no action
                    }
                }
			}
		}
		
		/// <summary>
		/// Does nothing until InitializeService has set the add-in service. The method looks for an
		/// existing pane whose name matches the argument and caches it. If no pane matches, it adds
		/// a new pane named Constants.ApplicationShortName.
		/// </summary>
		public void CreateOutputWindow(string name)
		{
			if (ambienceAddInService != null)
			{				
				DTE2 app = ambienceAddInService.ApplicationObject;
                if (app != null)
                {
                    EnvDTE.Windows win = null;
                    Window window = null;
                    OutputWindow outputWindow = null;
                    try
                    {
                        win = app.Windows;
                        window = win.Item(EnvDTE.Constants.vsWindowKindOutput);
                        outputWindow = (OutputWindow)window.Object;
                        OutputWindowPanes outputWindowPanes = null;
                        try
                        {
                            outputWindowPanes = outputWindow.OutputWindowPanes;
                            // The pane collection is 1-based, so j runs from 1 through Count
                            // inclusive.
                            for (int i = outputWindowPanes.Count, j = 1; j <= i; j++)
                            {
                                OutputWindowPane myoutputView = null;
                                try
                                {
                                    myoutputView = outputWindowPanes.Item(j);
                                    if (myoutputView.Name.Equals(name))
                                    {
                                        outputView = myoutputView;
                                        return;
                                    }
                                }
                                finally
                                {
                                    // Every pane that was looked at but not kept is released. The
                                    // matching pane is cached, so it must stay alive.
                                    if (myoutputView != outputView)
                                    {
                                        MemoryUtil.ReleaseComObject(ref myoutputView);
                                    }
                                }
                            }
                            // This line is reached only when the loop found no matching pane.
                            this.outputView = outputWindowPanes.Add(Constants.ApplicationShortName);
                        }
                        finally
                        {
                            MemoryUtil.ReleaseComObject(ref outputWindowPanes);
                        }
                    }
                    finally
                    {
                        // These intermediate objects are released whether the lookup returned
                        // early, added a pane, or threw.
                        MemoryUtil.ReleaseComObject(ref outputWindow);
                        MemoryUtil.ReleaseComObject(ref window);
                        MemoryUtil.ReleaseComObject(ref win);
                    }
                }
			}
		}
		
		/// <summary>
		/// Console mode bypasses the Output window and the freeze buffer completely.
		/// </summary>
		public void AddRow(string row)
		{
			if (isConsole)
			{
				Console.WriteLine(row);
			}
			else
			{
				WriteTextToOutputView(row);
			}
		}

        /// <summary>
        /// When frozen, the row is stored as seven fields joined by '\0' and replayed by
        /// FlushOutputText(). A '\0' inside any field shifts the fields on replay.
        /// </summary>
        public void AddRowToTaskList(string taskCategory, string taskSubCategory, string description, vsTaskPriority taskPriority, vsTaskIcon taskIcon, string fileName, int taskListLine)
        {
            // Nothing is recorded when the Output pane cannot be obtained, even though this row
            // goes to the Task List.
            if (OutputView != null)
            {
                if (freezeOutput)
                {
                    // The enum values are formatted as their names, so that FlushOutputText can
                    // turn them back with Enum.Parse.
                    rowsToTaskList.Add(string.Format("{0}\0{1}\0{2}\0{3}\0{4}\0{5}\0{6}", taskCategory, taskSubCategory, description, taskPriority, taskIcon, fileName, taskListLine));
                    return;
                }

                // This is the direct path, taken when output is not frozen or while a flush
                // replays the buffer. It relies on InitializeService having set the add-in
                // service.
                DTE2 app = ambienceAddInService.ApplicationObject;
                EnvDTE.Windows windows = null;
                TaskList taskList = null;
                Window win = null;

                try
                {
                    windows = app.Windows;
                    win = windows.Item(EnvDTE.Constants.vsWindowKindTaskList);
                    // A hidden Task List window is made visible before items are added to it.
                    if (!win.Visible)
                    {
                        win.Visible = true;
                    }

                    taskList = (TaskList)win.Object;
                    try
                    {
                        EnvDTE80.TaskItems2 taskListItems = (TaskItems2)taskList.TaskItems;
                        // If adding the item fails, the error is swallowed, so the row is lost
                        // without any report.
                        TaskItem taskItem = taskListItems.Add(taskCategory, taskSubCategory, description, taskPriority, taskIcon,
                            false, fileName, taskListLine, true, true);
                    }
                    catch (Exception)
                    {
                    }
                }
                finally
                {
                    MemoryUtil.ReleaseComObject(ref win);
                    MemoryUtil.ReleaseComObject(ref taskList);
                    MemoryUtil.ReleaseComObject(ref windows);
                }
            }
        }

        /// <summary>
        /// Adds a "User" task of medium priority with the shortcut icon, unless the RunUnitTesting
        /// property is set.
        /// </summary>
        public void AddRowWithForceTaskList(string description, string fileName, int taskListLine)
        {
            if (useTaskList)
            {
                IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                bool runUnitTesting = propertyService.GetProperty("RunUnitTesting", false);
                if (runUnitTesting)
                {
                    // When running with unit tests tasklist don't use the global property,
                    // because parallel tasks share global properties and cause uncertainty test results.
                    return;
                }

                AddRowToTaskList(UserCategory, UserCategory, description, vsTaskPriority.vsTaskPriorityMedium, vsTaskIcon.vsTaskIconShortcut, fileName, taskListLine);
            }
        }

        [System.Diagnostics.DebuggerStepThrough]
        public void ClearTasksInTaskList()
        {
            if (useTaskList)
            {
                IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                bool runUnitTesting = propertyService.GetProperty("RunUnitTesting", false);
                if (runUnitTesting)
                {
                    // When running with unit tests tasklist don't use the global property,
                    // because parallel tasks share global properties and cause uncertainty test results.
                    return;
                }

                DTE2 app = ambienceAddInService.ApplicationObject;
                EnvDTE.Windows windows = null;
                TaskList taskList = null;
                Window win = null;
                TaskItems tasks = null;

                try
                {
                    windows = app.Windows;

                    if (windows != null)
                    {
                        win = windows.Item(EnvDTE.Constants.vsWindowKindTaskList);
                        taskList = (TaskList)win.Object;
                        try
                        {
                            // A COM error while the items are read leaves tasks null, and clearing
                            // then does nothing.
                            tasks = taskList.TaskItems as TaskItems;
                        }
                        catch (System.Runtime.InteropServices.COMException)
                        {
                            // do nothing
                        }

                        if (tasks != null)
                        {
                            foreach (TaskItem item in tasks)
                            {
                                TaskItem tItem = null;

                                try
                                {
                                    tItem = item as TaskItem;
                                    try
                                    {
                                        // Only unchecked items in the "User" category are deleted.
                                        // A COM error on a single item skips that item and the
                                        // loop moves on to the next.
                                        if (tItem.Category.Equals(UserCategory))
                                        {
                                            if (!tItem.Checked)
                                            {
                                                tItem.Delete();
                                            }
                                        }
                                    }
                                    catch (System.Runtime.InteropServices.COMException)
                                    {
                                        // Do nothing
                                    }
                                }
                                finally
                                {
                                    // Each item is released right after it is examined, so that
                                    // references do not pile up over a long list.
                                    MemoryUtil.ReleaseComObject(ref tItem);
                                }
                            }                            
                        }
                    }
                }
                finally
                {
                    MemoryUtil.ReleaseComObject(ref tasks);
                    MemoryUtil.ReleaseComObject(ref win);
                    MemoryUtil.ReleaseComObject(ref taskList);
                    MemoryUtil.ReleaseComObject(ref windows);
                }
            }
        }

        #region ActivateOutputPanes
        /// <summary>
        /// Returns at once while output is frozen. Otherwise it selects this add-in's pane,
        /// activates the Output window, and, when asked, activates the Task List as well.
        /// </summary>
        public void ActivateOutputPanes(bool activeTaskList)
        {
            if (freezeOutput)
            {
                return;
            }

            if (OutputView != null && ambienceAddInService != null)
            {
                DTE2 app = ambienceAddInService.ApplicationObject;
                EnvDTE.Windows windows = null;
                Window win = null;
                OutputWindow outputWindow = null;
                try
                {
                    windows = app.Windows;
                    win = windows.Item(EnvDTE.Constants.vsWindowKindOutput);
                    outputWindow = (OutputWindow)win.Object;
                    OutputWindowPanes outputWindowPanes = null;
                    try
                    {
                        // Activate OutputView
                        outputWindowPanes = outputWindow.OutputWindowPanes;
                        // The loop is 1-based and stops at the first pane named
                        // Constants.ApplicationShortName, which it then activates.
                        for (int i = outputWindowPanes.Count, j = 1; j <= i; j++)
                        {
                            OutputWindowPane myoutputView = null;
                            try
                            {
                                myoutputView = outputWindowPanes.Item(j);
                                if (string.Equals(myoutputView.Name, Constants.ApplicationShortName))
                                {
                                    myoutputView.Activate();
                                    break;
                                }
                            }
                            finally
                            {
                                // Comparing with the cached pane keeps that pane alive. Every
                                // other pane looked at in the loop is released.
                                if (myoutputView != OutputView)
                                {
                                    MemoryUtil.ReleaseComObject(ref myoutputView);
                                }
                            }
                        }
                    }
                    finally
                    {
                        MemoryUtil.ReleaseComObject(ref outputWindowPanes);
                    }

                    Window outputWin = windows.Item(EnvDTE.Constants.vsWindowKindOutput);
                    try
                    {
                        outputWin.Activate();
                    }
                    finally
                    {
                        MemoryUtil.ReleaseComObject(ref outputWin);
                    }

                    Window taskWin = null;
                    // After the Task List is activated, the command below is raised.
                    if (activeTaskList)
                    {
                        taskWin = windows.Item(EnvDTE.Constants.vsWindowKindTaskList);
                        try
                        {
                            taskWin.Activate();
                        }
                        finally
                        {
                            MemoryUtil.ReleaseComObject(ref taskWin);
                        }

                        try
                        {
                            object customIn = "Add-ins and Macros";
                            object customOut = null;
                            // If raising the command throws, the catch block below activates the
                            // Output window again.
                            app.Commands.Raise(VsStd2KCommandSet, 2200, ref customIn, ref customOut);
                        }
                        catch
                        {
                            outputWin = windows.Item(EnvDTE.Constants.vsWindowKindOutput);
                            try
                            {
                                outputWin.Activate();
                            }
                            finally
                            {
                                MemoryUtil.ReleaseComObject(ref outputWin);
                            }
                        }
                    }
                }
                finally
                {
                    MemoryUtil.ReleaseComObject(ref outputWindow);
                    MemoryUtil.ReleaseComObject(ref win);
                    MemoryUtil.ReleaseComObject(ref windows);
                }
            }
        }
        #endregion

        #region PrepareOutputText
        public static string PrepareOutputText(string outputRow, string fileName, int line, int col)
        {
            // The column is written as col - 1. For example, ("msg", "a.cs", 10, 5) gives
            // "a.cs(10,4) : msg".
            return String.Format(CultureInfo.InvariantCulture, "{0}({1},{2}) : {3}", fileName, line, col - 1, outputRow);
        }
		#endregion
		
		#region FlushOutputText
		
		/// <summary>
		/// Writes the strings from last to first, so the final item comes out first. DoEvents runs
		/// before and after the loop so that the UI can repaint.
		/// </summary>
		public void FlushOutputText(StringCollection outputStrings)
		{
            System.Windows.Forms.Application.DoEvents();
			if (outputStrings != null)
			{				
				int len = outputStrings.Count;
				for (int i = len - 1; i >= 0 ; i--)
				{
                    AddRow(outputStrings[i]);
				}
			}
            System.Windows.Forms.Application.DoEvents();
		}
		
		public void FlushOutputText()
		{
			if(freezeOutput)
			{
				// The flag is cleared before the buffers are replayed. AddRow and AddRowToTaskList
				// then write straight to the IDE, and do not push the rows back into the buffers
				// they are reading from.
				freezeOutput = false;
				if(builder != null)
				{
                    if (builder.Length > 0)
                    {
                        // The last AppendLine newline is trimmed off because WriteTextToOutputView
                        // adds one. For example, "a\r\nb\r\n" has length 6, so ToString(0, 4)
                        // gives "a\r\nb".
                        AddRow(builder.ToString(0, builder.Length - Environment.NewLine.Length));
                        builder.Length = 0;
                    }
				}
				if(rowsToTaskList != null)
				{
					int len = rowsToTaskList.Count;
					for (int i = 0; i < len; i++)
					{
						string element = rowsToTaskList[i];
						string[] splittedElement = element.Split(new Char [] {'\0'});
						if(splittedElement != null)
						{
							// The fields are used in the order they were joined: category,
							// subcategory, description, priority name, icon name, file name and
							// line.
							AddRowToTaskList(splittedElement[0], splittedElement[1], splittedElement[2], (vsTaskPriority)Enum.Parse(typeof(vsTaskPriority), splittedElement[3]), (vsTaskIcon)Enum.Parse(typeof(vsTaskIcon), splittedElement[4]), splittedElement[5], Convert.ToInt32(splittedElement[6]));
						}
					}
					// The buffer is emptied only after every row has been replayed. If a row
					// throws, the rows still in the buffer are kept.
					rowsToTaskList.Clear();
				}
			}
		}

        /// <summary>
        /// Walks the items from last to first. For each item it writes the item's text, adds a
        /// forced task row that points at the item's project file and line, and then disposes the
        /// item.
        /// </summary>
        public void FlushOutputText(OutputViewItemCollection outputViewItems)
        {
            System.Windows.Forms.Application.DoEvents();
            if (outputViewItems != null)
            {
                int len = outputViewItems.Count;
                for (int i = len - 1; i >= 0; i--)
                {
                    OutputViewItem oui = outputViewItems[i];
                    try
                    {
                        AddRow(outputViewItems[i].ToOutputViewItemString());
                        AddRowWithForceTaskList(oui.ToTaskListItemString(), oui.ProjectFile.FullName, oui.Line);
                    }
                    finally
                    {
                        if (oui != null)
                        {
                            // The item is disposed even when writing it throws, so the caller must
                            // not use the items after this call.
                            oui.Dispose();
                        }
                    }
                }
            }
            System.Windows.Forms.Application.DoEvents();
        }

		#endregion
		
		#region 
		public override void InitializeService()
		{
			// Until this runs, CreateOutputWindow does nothing and the Task List methods have no
			// application object to use.
			ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
		}
		
		public override void UnloadService()
		{
            // Clear runs before the add-in service is set to null, because ClearTasksInTaskList
            // reads that service to reach the Task List.
            Clear();
			ambienceAddInService = null;
            MemoryUtil.ReleaseComObject(ref outputView);
		}
		#endregion

		#region WriteTextToOutputView
		private void WriteTextToOutputView(string text)
		{
			// The getter may create the pane here. After that, the field refers to the same
			// object.
			if (OutputView != null)
			{
				try
				{
                    if (freezeOutput)
                    {
                        // While frozen, each row becomes one buffered line. FlushOutputText later
                        // writes the whole buffer as a single AddRow call.
                        builder.AppendLine(text);
                    }
                    else
                    {
                        // Writes with a trailing newline, like the frozen path, which uses
                        // AppendLine.
                        outputView.OutputString(text + Environment.NewLine);
                    }
				}
				catch (Exception ex)
				{
					// Write failures are passed to the handled-exception service, and AddRow never
					// throws them.
					IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					handledExceptionService.LogExceptionHandler(ex);
				}
			}
		}
		#endregion
	}
	#endregion
}
