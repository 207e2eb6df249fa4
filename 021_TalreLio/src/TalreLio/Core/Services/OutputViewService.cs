/*
 * Sends text rows either to the console or to a named pane of the development environment's output
 * window, and mirrors findings into the task list under the "User" category. The pane is located
 * or created lazily through the host application object that InitializeService fetches, so nothing
 * reaches the pane before that call. While FreezeOutput is set, rows collect in _builder and are
 * written as one block by the parameterless FlushOutputText, which also replays the queued task
 * list rows. Every COM object fetched along the way is released in finally blocks, except the pane
 * kept in _outputView, which UnloadService releases.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Win32;
using System.Diagnostics;

namespace TalreLio.Core.Services
{
    /// <summary>
    /// A service for accessing the output window.
    /// </summary>
    [Serializable]
    public sealed partial class OutputViewService : AbstractService
    {
        /// <summary>
        /// Cached pane; stays null until OutputView succeeds in finding or creating it.
        /// </summary>
        private EnvDTE.OutputWindowPane _outputView;
        private IAmbienceAddInService _ambienceAddInService;
        /// <summary>
        /// When true, AddRow writes to the console and Clear leaves the pane untouched.
        /// </summary>
        private bool _isConsole = false;
        private bool _freezeOutput = false;
        private bool _useTaskList = true;
        private const string taskListCategory = "User";
        /// <summary>
        /// Collects rows with a line break after each while output is frozen; emptied by
        /// FlushOutputText.
        /// </summary>
        private System.Text.StringBuilder _builder = new System.Text.StringBuilder();
        /// <summary>
        /// Each entry holds seven ';'-separated fields: category, subcategory, description,
        /// priority name, icon name, file name and line number, in that order, as FlushOutputText
        /// splits them.
        /// </summary>
        private StringCollection _rowsToTaskList = new StringCollection();

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputViewService"/> class.
        /// </summary>
        public OutputViewService()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputViewService"/> class.
        /// </summary>
        /// <param name="isConsole">Specifies whether the program is run in a console environment.</param>
        public OutputViewService(bool isConsole)
        {
            _isConsole = isConsole;
        }

        private EnvDTE.OutputWindowPane OutputView
        {
            get
            {
                // Any failure while creating the pane is swallowed, so callers must be ready for a
                // null result and will retry on the next access.
                if (_outputView == null)
                {
                    try
                    {
                        CreateOutputWindow(Constants.ApplicationShortName);
                    }
                    catch (Exception)
                    {
                    }
                }
                return _outputView;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the output is stored internally and put to the output window when <see cref="FlushOutputText()"/> is called.
        /// </summary>
        /// <value><c>true</c> if the output should be stored internally; otherwise, <c>false</c>.</value>
        public bool FreezeOutput
        {
            get
            {
                return _freezeOutput;
            }
            set
            {
                _freezeOutput = value;
            }
        }

        /// <summary>
        /// Makes sure that the output window is displayed.
        /// </summary>
        public void Activate()
        {
            if (OutputView != null)
            {
                // The output tool window is activated before the pane, so the pane is switched to
                // inside a visible window.
                EnvDTE.Window wnd = TalreLio.Core.Wrappers.DTEWrapper.GetWindows(OutputView.DTE).Item(EnvDTE.Constants.vsWindowKindOutput);
                wnd.Activate();
                OutputView.Activate();
            }
        }

        /// <summary>
        /// Clears content in outputView and TaskList
        /// </summary>
        [DebuggerStepThrough]
        public void Clear()
        {
            // Uses the field rather than OutputView, so clearing never creates a pane that does
            // not exist yet.
            if (_outputView != null)
            {
                if (!_isConsole)
                {
                    try
                    {
                        _outputView.Clear();

                        // Runs only if clearing the pane succeeded; an exception from either call
                        // is ignored.
                        ClearTasksInTaskList();
                    }
                    catch
                    {
                    }
                }
            }
        }

		/// <summary>
		/// Creates the output window.
		/// </summary>
		/// <param name="name">The <paramref name="name"/> of the output window.</param>
		public void CreateOutputWindow(string name)
		{
			// Without the host service, fetched in InitializeService, the method does nothing and
			// _outputView stays null.
			if (_ambienceAddInService != null)
			{
				DTE2 dte2 = _ambienceAddInService.ApplicationObject;

				if (dte2 != null)
				{
		            EnvDTE.Windows mywindows = null;
		            EnvDTE.Window w = null;
		            EnvDTE.OutputWindow ow = null;


                    try
                    {
                        mywindows = TalreLio.Core.Wrappers.DTEWrapper.GetWindows(dte2);
                        w = mywindows.Item(EnvDTE.Constants.vsWindowKindOutput);
                        ow = (EnvDTE.OutputWindow)w.Object;
                        EnvDTE.OutputWindowPanes panes = null;

                        try
                        {
                            panes = ow.OutputWindowPanes;
                            int n = panes.Count;
                            // The panes collection is indexed from 1, so the loop runs from 1
                            // through Count.
                            for (int i = 1; i <= n; i++)
                            {
                                EnvDTE.OutputWindowPane p = null;

                                try
                                {
                                    p = panes.Item(i);
                                    if (p.Name == name)
                                    {
                                        // An existing pane with the same name is reused, so
                                        // repeated calls never add duplicate panes.
                                        _outputView = p;
                                        return;
                                    }
                                }
                                finally
                                {
                                    // Every pane checked but not kept is released; the matching
                                    // one survives because it is now referenced by _outputView.
                                    if (p != _outputView)
                                    {
                                        MemoryUtil.ReleaseComObject<EnvDTE.OutputWindowPane>(ref p);
                                    }
                                }
                            }
                            // Only reached when no pane matches; the returns inside the try still
                            // let both finally blocks release the collection and window objects.
                            _outputView = panes.Add(name);
                            return;
                        }
                        finally
                        {
                            MemoryUtil.ReleaseComObject<EnvDTE.OutputWindowPanes>(ref panes);
                        }
                    }
                    finally
                    {
                        MemoryUtil.ReleaseComObject<EnvDTE.OutputWindow>(ref ow);
                        MemoryUtil.ReleaseComObject<EnvDTE.Window>(ref w);
                        MemoryUtil.ReleaseComObject<EnvDTE.Windows>(ref mywindows);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the <paramref name="row"/> to the output window.
        /// </summary>
        /// <param name="row"></param>
        public void AddRow(string row)
        {
            if (_isConsole)
            {
                Console.WriteLine(row);
            }
            else
            {
                AddRowToOutputView(row);
            }
        }

        /// <summary>
        /// Adds a task list entry with the given description for the given file and line.
        /// </summary>
        /// <param name="description">The description.</param>
        /// <param name="fileName">The filename.</param>
        /// <param name="taskListLine">The line.</param>
        public void AddRowWithForceTaskList(string description, string fileName, int taskListLine)
        {
        	// The description becomes the task text, and the file name and line give the item's
        	// location; both category and subcategory are "User", which ClearTasksInTaskList later
        	// matches.
        	if (_useTaskList)
            {
                IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                // With the "RunUnitTesting" property on, no task list entry is added.
                if (propertyService.GetProperty("RunUnitTesting", false))
                {
                    return;
                }
                AddRowToTaskList(taskListCategory,
						 taskListCategory,
						 description,
						 EnvDTE.vsTaskPriority.vsTaskPriorityMedium, 
						 EnvDTE.vsTaskIcon.vsTaskIconShortcut,
						 fileName,
						 taskListLine);
            }
		}

        /// <summary>
        /// Clears the tasks in task list.
        /// </summary>
        [DebuggerStepThrough]
		public void ClearTasksInTaskList()
        {
            if (_useTaskList)
            {
                IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                if (propertyService.GetProperty("RunUnitTesting", false))
                {
                    return;
                }

                EnvDTE._DTE dte = _ambienceAddInService.ApplicationObject;
                EnvDTE.Windows mywindows = null;
                EnvDTE.TaskList tasklist = null;
                EnvDTE.Window windowTasklist = null;
                EnvDTE.TaskItems taskitems = null;

                try
                {
                    mywindows = TalreLio.Core.Wrappers.DTEWrapper.GetWindows(dte);
                    if (mywindows != null)
                    {
                        windowTasklist = mywindows.Item(EnvDTE.Constants.vsWindowKindTaskList);
                        tasklist = (EnvDTE.TaskList)windowTasklist.Object;

                        try
                        {
                            // A COMException here leaves taskitems null, and the deletion loop
                            // below is then skipped.
                            taskitems = (EnvDTE.TaskItems)tasklist.TaskItems;
                        }
                        catch (System.Runtime.InteropServices.COMException)
                        {
                        }

                        if (taskitems != null)
                        {
                            System.Collections.IEnumerator enumerator = taskitems.GetEnumerator();
                            while (enumerator.MoveNext())
                            {
                                EnvDTE.TaskItem taskitem = null;

                                try
                                {
                                    taskitem = enumerator.Current as EnvDTE.TaskItem;

                                    try
                                    {
                                        // Only unchecked items in the "User" category are deleted;
                                        // checked ones and other categories stay. A COMException
                                        // on one item skips it and the loop goes on.
                                        if (taskitem.Category == taskListCategory)
                                        {
                                            if (!taskitem.Checked)
                                            {
                                                taskitem.Delete();
                                            }
                                        }
                                    }
                                    catch (System.Runtime.InteropServices.COMException)
                                    {
                                    }
                                }
                                finally
                                {
                                    // Each item is released on every iteration, whether or not it
                                    // was deleted.
                                    MemoryUtil.ReleaseComObject<EnvDTE.TaskItem>(ref taskitem);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    MemoryUtil.ReleaseComObject<EnvDTE.TaskItems>(ref taskitems);
                    MemoryUtil.ReleaseComObject<EnvDTE.Window>(ref windowTasklist);
                    MemoryUtil.ReleaseComObject<EnvDTE.TaskList>(ref tasklist);
                    MemoryUtil.ReleaseComObject<EnvDTE.Windows>(ref mywindows);
                }
            }
        }

        /// <summary>
        /// Activates the output view and the task list if enabled.
        /// </summary>
        /// <param name="activeTaskList">Whether the task list should become active too.</param>
        public void ActivateOutputPanes(bool activeTaskList)
        {
            // Nothing is activated while output is frozen.
            if (_freezeOutput)
            {
                return;
            }

        	if (OutputView != null && _ambienceAddInService != null)
        	{
        		DTE2 dte2 = _ambienceAddInService.ApplicationObject;

                EnvDTE.Windows mywindows = null;
        		EnvDTE.Window w = null;
        		EnvDTE.OutputWindow ow = null;

                try
                {
                    mywindows = TalreLio.Core.Wrappers.DTEWrapper.GetWindows(dte2);
                    w = mywindows.Item(EnvDTE.Constants.vsWindowKindOutput);
                    ow = (EnvDTE.OutputWindow)w.Object;
                    EnvDTE.OutputWindowPanes panes = null;

                    try
                    {
                        panes = ow.OutputWindowPanes;
                        int n = panes.Count;
                        for (int i = 1; i <= n; i++)
                        {
                            EnvDTE.OutputWindowPane p = null;

                            try
                            {
                                p = panes.Item(i);
                                // The pane is matched by the application short name, the same name
                                // the OutputView property uses to create it.
                                if (p.Name == Constants.ApplicationShortName)
                                {
                                    p.Activate();
                                    break;
                                }
                            }
                            finally
                            {
                                // The cached pane is not released here, so the reference held in
                                // _outputView stays usable.
                                if (p != OutputView)
                                {
                                    MemoryUtil.ReleaseComObject<EnvDTE.OutputWindowPane>(ref p);
                                }
                            }
                        }
                    }
                    finally
                    {
                        MemoryUtil.ReleaseComObject<EnvDTE.OutputWindowPanes>(ref panes);
                    }

        			EnvDTE.Window w1 = null;

                    try
                    {
                        // The output window is activated after the pane so the pane is shown
                        // inside it.
                        w1 = mywindows.Item(EnvDTE.Constants.vsWindowKindOutput);
        				w1.Activate();
                    }
                    finally
                    {
                        MemoryUtil.ReleaseComObject<EnvDTE.Window>(ref w1);
                    }

        			if (activeTaskList)
        			{
        				EnvDTE.Window w2 = null;

                        try
                        {
                            w2 = mywindows.Item(EnvDTE.Constants.vsWindowKindTaskList);
                            w2.Activate();
                        }
                        finally
                        {
                            MemoryUtil.ReleaseComObject<EnvDTE.Window>(ref w2);
                        }

        			    try
        			    {
                            object InFilter = "Add-ins and Macros";
                            object oOut = null;
                            // Raises a command by GUID and id, passing the filter string as input;
                            // if that throws, the output window is activated again instead.
                            TalreLio.Core.Wrappers.DTEWrapper.GetCommands(dte2).Raise("{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}", 2200, ref InFilter, ref oOut);
        			    }
                        catch
        			    {
                            EnvDTE.Window w3 = null;

                            try
                            {
                                w3 = mywindows.Item(EnvDTE.Constants.vsWindowKindOutput);
        			            w3.Activate();
                            }
                            finally
                            {
                                MemoryUtil.ReleaseComObject<EnvDTE.Window>(ref w3);
                            }
        			    }
        			}
        		}
                finally
                {
                    MemoryUtil.ReleaseComObject<EnvDTE.OutputWindow>(ref ow);
                    MemoryUtil.ReleaseComObject<EnvDTE.Window>(ref w);
                    MemoryUtil.ReleaseComObject<EnvDTE.Windows>(ref mywindows);
                }
            }
        }

        /// <summary>
        /// Prepares the <paramref name="outputRow"/> for the output pane.
        /// </summary>
        /// <param name="outputRow">The output row.</param>
        /// <param name="fileName">The filename.</param>
        /// <param name="line">The line.</param>
        /// <param name="col">The column.</param>
        /// <returns>
        /// The <paramref name="outputRow"/>.
        /// </returns>
        public static string PrepareOutputText(string outputRow, string fileName, int line, int col)
        {
            // Columns arrive 1-based and are written 0-based. Example: ("msg", "a.cs", 10, 5)
            // gives "a.cs(10,4) : msg".
            return String.Format(CultureInfo.CurrentUICulture,
                "{0}({1},{2}) : {3}",
                fileName, line, col - 1, outputRow);
        }

        /// <summary>
        /// Flushes the output text.
        /// </summary>
        /// <param name="outputStrings">The output strings.</param>
        public void FlushOutputText(StringCollection outputStrings)
        {
            // Lets the UI handle pending messages before and after the batch of rows is written.
            System.Windows.Forms.Application.DoEvents();

            if (outputStrings != null)
            {
                // Writes in reverse: for ["a", "b", "c"] the rows come out as c, b, a.
                for (int i = outputStrings.Count - 1; i >= 0; i--)
                {
                    AddRow(outputStrings[i]);
                }
            }

            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Flushes the output text.
        /// </summary>
        /// <param name="outputViewItems">The output view items.</param>
        public void FlushOutputText(OutputViewItemCollection outputViewItems)
        {
            System.Windows.Forms.Application.DoEvents();

            if (outputViewItems != null)
            {
                // Items are written last to first, each as one output row plus one task list entry
                // at its file and line.
                for (int i = outputViewItems.Count - 1; i >= 0; i--)
                {
                	OutputViewItem tmp = outputViewItems[i];

                    try
                    {
                        // Line and Column are read from the item's edit point, so both rows are
                        // built before the finally block disposes it.
                        AddRow(outputViewItems[i].ToOutputViewItemString());
                        AddRowWithForceTaskList(tmp.ToTaskListItemString(),
                                                tmp.ProjectFile.FullName,
                                                tmp.Line);
                    }
                    finally
                    {
                        if (tmp != null)
                        {
                            // Disposing releases the item's edit point, so items in the collection
                            // cannot be read again after a flush.
                            tmp.Dispose();
                        }
                    }
                }
            }

            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Called when the service system is initialized.
        /// </summary>
        public override void InitializeService()
        {
            // Must run before any pane can be found or created, because CreateOutputWindow depends
            // on this service.
            _ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
        }

        /// <summary>
        /// Unloads the service on deinitialization.
        /// </summary>
		public override void UnloadService()
        {
			// Clear runs while the pane reference is still held, and only then is the pane
			// released.
			Clear();
            _ambienceAddInService = null;
			MemoryUtil.ReleaseComObject<EnvDTE.OutputWindowPane>(ref _outputView);
		}

        /// <summary>
        /// Flushes the output text.
        /// </summary>
        public void FlushOutputText()
        {
            // When output is not frozen this does nothing, since rows have already been written
            // directly.
            if (_freezeOutput)
            {
                // Unfreezing first means AddRow below writes straight to the pane rather than back
                // into _builder.
                _freezeOutput = false;
                if (_builder != null)
                {
                    if (_builder.Length > 0)
                    {
                        // The whole buffer goes out as one row, and it already ends with a line
                        // break from AppendLine.
                        AddRow(_builder.ToString());
                        _builder.Length = 0;
                    }
                }
                if (_rowsToTaskList != null)
                {
                    for (int i = _rowsToTaskList.Count, j = 0; j < i; j++)
                    {
                        // The fields are read in the order listed at _rowsToTaskList; priority and
                        // icon are parsed by enum member name, and the line number with
                        // Convert.ToInt32.
                        string[] taskListRow = _rowsToTaskList[j].Split(';');
                        if (taskListRow != null)
                        {
                            AddRowToTaskList(taskListRow[0],
                                taskListRow[1],
                                taskListRow[2],
                                (EnvDTE.vsTaskPriority)(Enum.Parse(typeof(EnvDTE.vsTaskPriority), taskListRow[3])),
                                (EnvDTE.vsTaskIcon)(Enum.Parse(typeof(EnvDTE.vsTaskIcon), taskListRow[4])),
                                taskListRow[5],
                                Convert.ToInt32(taskListRow[6]));
                        }
                    }
                    // Queued rows are dropped once replayed, so a later flush does not add them
                    // twice.
                    _rowsToTaskList.Clear();
                }
            }
        }

        private void AddRowToOutputView(string row)
        {
            // Reading the property first makes sure the pane exists before the field is used
            // below.
            if (OutputView != null)
            {
                try
                {
                    if (_freezeOutput)
                    {
                        _builder.AppendLine(row);
                    }
                    else
                    {
                        // Each unfrozen row is written immediately with its own line break.
                        _outputView.OutputString(row + Environment.NewLine);
                    }
                }
                catch (Exception ex)
                {
                    // A failure while writing is logged through the handled-exception service
                    // instead of reaching the caller.
                    IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    exceptionService.LogExceptionHandler(ex);
                }
            }
        }
    }
}
