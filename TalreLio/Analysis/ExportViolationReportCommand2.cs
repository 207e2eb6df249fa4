/*
 * Saves the violations shown in the current grid view to an XML file and then offers to open that
 * file. CommandStatus reports the command as supported but disabled while a correct-all run is in
 * progress. It enables the command only for the analysis grid with exactly one selected rule, or
 * for the excluded-violations layout. ProcessMessage asks for a target path, gathers rules through
 * CollectRules, and shows a splash form centered over the files panel. It then collects the
 * profile, severity threshold, product version and last analysis time, and hands everything to the
 * rules collection's XML export. File-access errors produce a message, memory exceptions are
 * rethrown, and other failures go to the handled-exception service.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

using Infragistics.Win.UltraWinGrid;
using Microsoft.VisualStudio.OLE.Interop;

using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.References;
using RemoteLoader = TalreLio.References.RemoteLoader;
using IAmbienceAddInService = TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService;
using IMessageService = TalreLio.CodeObjectModel.Reflection.IMessageService;
using IProjectService = TalreLio.CodeObjectModel.Reflection.IProjectService;
using Process = System.Diagnostics.Process;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;
using ProcessWindowStyle = System.Diagnostics.ProcessWindowStyle;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;

namespace Analysis
{
    /// <summary>
    /// Exports the violations to an XML report.
    /// </summary>
    internal sealed class ExportViolationReportCommand2 : GridRuleHandlerBase
    {
        #region Constants

        /// <summary>
        /// Caption for the question asked after a successful export.
        /// </summary>
        private const string MessageBoxTitle = "Violation Report";
        /// <summary>
        /// The {0} placeholder receives the full path of the saved file, so a path such as
        /// C:\Reports\Shop_Violations.xml appears on its own line between two blank lines.
        /// </summary>
        private const string VisualizeQuestion = "Violation Report was saved.\n\nFile: {0}\n\nDo you want to open it?";

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the command.
        /// </summary>
        public ExportViolationReportCommand2()
        {
            // Stores this command's value in the field inherited from GridRuleHandlerBase.
            this.windowHandleValue = 8760;
        }

        #endregion


        #region Protected Methods

        /// <summary>
        /// When overridden, gets the status of the command on the user's interface.
        /// 
        /// Describes when your tool command appears on the toolbar or menu, and whether the command is 
        /// enabled, supported, latched, or ninched.
        /// </summary>
        /// <returns>
        /// Combination of zero or more values from the enumeration.
        /// </returns>
        public override OLECMDF CommandStatus()
        {
            {
                // Can't export while the violations are being corrected
                CommandRegistryService commandRegistry =
                    (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));
                // The value is only used to look up a registered command. If the lookup returns
                // something other than a CorrectAllCommand, the as-cast yields null and the status
                // checks simply continue.
                uint correctAllCommandId = 8738;
                CorrectAllCommand correctAllCommand = commandRegistry.FindCommand(correctAllCommandId) as CorrectAllCommand;
                if (correctAllCommand != null)
                {
                    // While a correct-all run is in progress, the command stays visible but
                    // disabled, so the grid is not exported mid-correction.
                    if (correctAllCommand.IsCorrecting())
                    {
                        return OLECMDF.OLECMDF_SUPPORTED;
                    }
                }

                // With no grid service the method returns 0 further down, meaning the command is
                // not even reported as supported.
                ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
                if (gridService != null)
                {
                    // Without a solution rule collection there is nothing to export, so the
                    // command falls through to supported-but-disabled.
                    if (gridService.SolutionRuleCollection() != null)
                    {
                        // Only these two view types can ever enable the command; any other current
                        // view ends up supported-but-disabled.
                        if (gridService.CurrentView() is AnalysisGridPanel ||
                            gridService.CurrentView() is ExcludedViolationsLayout)
                        {
                            if (gridService.CurrentView() is AnalysisGridPanel)
                            {
                                // In the analysis grid the selection matters: zero selected rules,
                                // several selected rules or a null collection all leave the
                                // command disabled, and exactly one enables it.
                                RulesCollection selectedRules = gridService.SelectedRules();
                                if (selectedRules != null && selectedRules.Count == 1)
                                {
                                    return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
                                }
                                return OLECMDF.OLECMDF_SUPPORTED;
                            }
                            // The excluded-violations layout enables the command without looking
                            // at the selection.
                            return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
                        }
                    }
                    return OLECMDF.OLECMDF_SUPPORTED;
                }
                return 0;
            }
        }

        /// <summary>
        /// When overridden, performs the tasks associated with the command.
        /// </summary>
        /// <param name="inArg">The argument controls whether the command's handler displays help. 
        ///                     See constants in OleCommandExecutionOption object, which is contained within OleCommandExecutionOption file.</param>
        /// <param name="outArg">Pointer to a location for the command's output parameters. Can be null.</param>
        public override void ProcessMessage(IntPtr inArg, IntPtr outArg)
        {
            // Every failure in the export path is caught at the end of this method, except the two
            // memory exceptions, which are rethrown.
            try
            {
                ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
                if (gridService != null)
                {
                    // Without a current view there is nothing to describe or export, so the method
                    // does nothing and shows no message.
                    if (gridService.CurrentView() != null)
                    {
                        using (SaveFileDialog saveFileDialog = new SaveFileDialog())
                        {
                            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                            // The suggested name joins the solution name and the view description,
                            // so solution Shop with description Violations gives
                            // Shop_Violations.xml.
                            string filename = projectService.CurrentOpenSolution.Name + "_" + gridService.CurrentView().GetDescription() + ".xml";

                            saveFileDialog.AddExtension = true;
                            saveFileDialog.Filter = "Xml Files (*.xml) | *.xml";
                            // Choosing an existing file asks for no confirmation; the export then
                            // receives that path as is.
                            saveFileDialog.OverwritePrompt = false;
                            saveFileDialog.FileName = filename;
                            if (projectService.CurrentOpenSolution != null)
                            {
                                if (projectService.CurrentOpenSolution.Location != null)
                                {
                                    // The dialog starts in the solution's folder only when that
                                    // folder still exists; otherwise the dialog's default
                                    // directory is used.
                                    if (Directory.Exists(Path.GetDirectoryName(projectService.CurrentOpenSolution.Location)))
                                    {
                                        saveFileDialog.InitialDirectory = Path.GetDirectoryName(projectService.CurrentOpenSolution.Location);
                                    }
                                }
                            }
                            // Makes the dialog put the process's current directory back after it
                            // closes, so browsing does not change it.
                            saveFileDialog.RestoreDirectory = true;

                            // The wrapper around the host's application object is passed as the
                            // owner window of the save dialog and later of the question box.
                            WinWrapper winWrapper = new WinWrapper();
                            IAmbienceAddInService ambience = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                            winWrapper.applicationObject = ambience.ApplicationObject;

                            DialogResult result = saveFileDialog.ShowDialog(winWrapper);
                            if (result == DialogResult.OK)
                            {
                                string filePath = saveFileDialog.FileName;

                                // A null result means neither a data source nor usable rows were
                                // found, and the method ends silently.
                                RulesCollection rules = CollectRules(gridService.CurrentView());
                                if (rules != null)
                                {
                                    IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));

                                    using (SplashForm waitingForm = new SplashForm("Exporting to Xml..."))
                                    {
                                        // The files panel is located only to position the splash
                                        // form; when it stays null, the splash keeps its default
                                        // position.
                                        AnalyzeFilesPanel filesPanel = null;
                                        RuleGridBase view = gridService.CurrentView();
                                        if (view is AnalysisGridPanel)
                                        {
                                            if (view.Parent != null)
                                            {
                                                if (view.Parent.Parent != null)
                                                {
                                                    // An analysis grid expects the files panel three
                                                    // parents up. The null checks only guard the
                                                    // intermediate levels, so a null top ancestor just
                                                    // leaves filesPanel null, while a non-panel ancestor
                                                    // makes the cast throw into the outer handler.
                                                    filesPanel = (AnalyzeFilesPanel)view.Parent.Parent.Parent;
                                                }
                                            }
                                        }
                                        else if (view.Parent != null)
                                        {
                                            if (view.Parent.Parent != null)
                                            {
                                                if (view.Parent.Parent.Parent != null)
                                                {
                                                    if (view.Parent.Parent.Parent.Parent != null)
                                                    {
                                                        // Any other view expects the files panel five
                                                        // parents up, with the same null handling as above.
                                                        filesPanel = (AnalyzeFilesPanel)view.Parent.Parent.Parent.Parent.Parent;
                                                    }
                                                }
                                            }
                                        }

                                        if (filesPanel != null)
                                        {
                                            // The panel's left/top is converted from the view's
                                            // client coordinates to screen coordinates. For
                                            // example, with X = 100, a panel width of 800 and a
                                            // splash width of 300, the splash Left becomes 100 +
                                            // 250 = 350.
                                            Point location = view.PointToScreen(new Point(filesPanel.Left, filesPanel.Top));
                                            // Manual start position is required, or the Left and
                                            // Top set below would be ignored when the form is
                                            // shown.
                                            waitingForm.StartPosition = FormStartPosition.Manual;
                                            // Align to center horizontally:
                                            waitingForm.Left = location.X + (filesPanel.Width - waitingForm.Width) / 2;
                                            // Align to center vertically:
                                            waitingForm.Top = location.Y + (filesPanel.Height - waitingForm.Height) / 2;
                                        }

                                        // Pumping messages right after Show lets the splash paint
                                        // before the export runs and blocks the UI thread.
                                        waitingForm.Show();
                                        Application.DoEvents();
                                        // Only IOException is handled locally; any other exception
                                        // from this block leaves through the using, which disposes
                                        // the splash, and reaches the outer handler.
                                        try
                                        {
                                            // Stays empty when there is no profile service or no
                                            // current profile, and the empty name is then passed
                                            // to the export.
                                            string currentRuleProfile = String.Empty;
                                            IProfileService profileService = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
                                            if (profileService != null)
                                            {
                                                if (profileService.CurrentProfile != null)
                                                {
                                                    currentRuleProfile = profileService.CurrentProfile.Name;
                                                }
                                            }

                                            string severityThreshold = String.Empty;
                                            IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                                            if (propertyService != null)
                                            {
                                                // Suggestion is the default when the property is not
                                                // set. Enum.GetName returns null for a value that is
                                                // not a defined SeverityLevel member, and that null
                                                // is what gets exported.
                                                severityThreshold = Enum.GetName(typeof(TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel), propertyService.GetProperty("SeverityThreshold", TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel.Suggestion));
                                            }

                                            RemoteLoader remoteLoader = new RemoteLoader();
                                            // Reads the version of the installed main assembly.
                                            // The exception log file name is passed along as the
                                            // second argument.
                                            string applicationVersion = remoteLoader.GetAssemblyVersion(
                                                Path.Combine(FileUtilityService.InstalledAppPath, "TalreLio.CodeItRight.dll"), 
                                                UnhandledExceptionManager.LogFileName);

                                            // Stays empty when the analyze service is missing or
                                            // no positive duration is recorded.
                                            string executionTime = "";
                                            AnalyzeService analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
                                            if (analyzeService != null)
                                            {
                                                // Zero or negative durations leave the time empty.
                                                // Only hours, minutes and seconds are written, so
                                                // 90061 s (one day, one hour, one minute, one
                                                // second) prints as 01h:01m:01s and the day is
                                                // dropped.
                                                if (analyzeService.LastAnalysisDuration > 0)
                                                {
                                                    TimeSpan ts = TimeSpan.FromSeconds(analyzeService.LastAnalysisDuration);
                                                    // D2 pads each part to two digits, so 3725 seconds
                                                    // becomes 01h:02m:05s.
                                                    executionTime = String.Format("{0:D2}h:{1:D2}m:{2:D2}s", ts.Hours, ts.Minutes, ts.Seconds);
                                                }
                                            }

                                            // The export receives the header values gathered
                                            // above, followed by an object array of four
                                            // grid-service collections: rules list, excluded
                                            // rules, files, projects.
                                            rules.ExportToXml(filePath, currentRuleProfile, severityThreshold, applicationVersion, executionTime,
                                                new object[] {
                                                    gridService.RulesList, 
                                                    gridService.ExcludedRules, 
                                                    gridService.Files, 
                                                    gridService.Projects});
                                        }

                                        catch (System.IO.IOException)
                                        {
                                            // The message always blames a lock by another process,
                                            // whatever the IOException actually was.
                                            messageService.ShowExclamation(String.Format(CultureInfo.CurrentCulture, "{0} cannot access the file '{1}' because it is being used by another process.", TalreLio.Core.Constants.ApplicationShortName, filePath), TalreLio.Core.Constants.ApplicationShortName);
                                            // Returning here disposes the splash and skips the
                                            // question about opening the file, because no report
                                            // was written.
                                            return;
                                        }

                                        // Processes pending messages once more before the splash
                                        // form is disposed at the end of the using block.
                                        Application.DoEvents();
                                    }

                                    // Do you want to visualize xml?
                                    if (messageService.AskQuestion(winWrapper, String.Format(CultureInfo.CurrentCulture, VisualizeQuestion, filePath), MessageBoxTitle))
                                    {
                                        // Open file with previously registered program
                                        try
                                        {
                                            ProcessStartInfo processStartInfo = new ProcessStartInfo();
                                            // Shell execution opens the XML file with the program
                                            // registered for its extension, rather than trying to
                                            // run it as an executable.
                                            processStartInfo.UseShellExecute = true;
                                            processStartInfo.FileName = filePath;
                                            processStartInfo.WindowStyle = ProcessWindowStyle.Normal;
                                            Process.Start(processStartInfo);
                                        }

                                        catch (Exception ex)
                                        {
                                            // A failure to open the file is only logged and not
                                            // shown as an error, because the export itself has
                                            // already succeeded.
                                            IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                                            handledExceptionService.LogExceptionHandler(ex);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (InsufficientMemoryException)
            {
                // Memory exceptions are rethrown so the general handler below does not swallow
                // them.
                throw;
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception exception)
            {
                // Any other failure in the command is handed to the shared handled-exception
                // service instead of escaping to the host.
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.HandledExceptionHandler(exception);
            }
        }

        /// <summary>
        /// Returns the rows the user can currently see when any exist, and otherwise falls back to
        /// the grid's whole data source.
        /// </summary>
        internal static RulesCollection CollectRules(RuleGridBase grid)
        {
            // The as-cast gives null when the data source is not a RulesCollection; that null is
            // returned if no visible rows replace it.
            RulesCollection rules = grid.DataSource as RulesCollection;
            if (grid != null)
            {
                UltraGridRow[] selectedRows = null;
                if (grid.Rows != null)
                {
                    // Asks the grid for rows that pass the current filter, excluding group-by
                    // header rows.
                    selectedRows = grid.Rows.GetFilteredInNonGroupByRows();
                    if (selectedRows != null && selectedRows.Length > 0)
                    {
                        // The capacity equals the number of visible rows; for example, 3 of 5 rows
                        // passing the filter gives capacity 3.
                        rules = new RulesCollection(selectedRows.Length);
                        for (int i = 0; i < selectedRows.Length; i++)
                        {
                            // Rows whose list object is not an IRule are skipped, so the
                            // collection can hold fewer rules than its capacity.
                            IRule rule = selectedRows[i].ListObject as IRule;
                            if (rule != null)
                            {
                                rules.Add(rule);
                            }
                        }
                    }
                }
            }
            // When no rows pass the filter, this is still the unfiltered data source, so an empty
            // filter result exports everything.
            return rules;
        }



        #endregion
    }
}
