using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using EnvDTE;
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using TalreLio.GhostDoc.Platform;
using TalreLio.Parser.Services;
using TalreLio.Core.Wrappers;
using Microsoft.VisualStudio.OLE.Interop;
using Process = System.Diagnostics.Process;
namespace DocumentationMaintenance
{
    /// <summary>
    /// Builds help for the items picked in the configuration form, then opens the chosen output
    /// folder.
    /// </summary>
    internal class GenerateHelpFileCommand : ActiveCodeDocument
    {
        public GenerateHelpFileCommand()
        {
            commandId = 8226u;
        }
        #region QueryStatus() Method

        [SpecialName]
        public override OLECMDF CommandFlags()
        {
            // The command is shown but disabled with no DTE or no open solution. If the project
            // service is absent, it stays enabled.
            if (ApplicationObject == null)
            {
                return OLECMDF.OLECMDF_SUPPORTED;
            }
            IProjectService service = (IProjectService)ServiceManager.Services.GetService(ArchiveStorageGateway.GetTypeFromHandle(typeof(IProjectService).TypeHandle));
            if (service != null)
            {
                if (service.CurrentOpenSolution == null)
                {
                    return OLECMDF.OLECMDF_SUPPORTED;
                }
            }
            return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
        }
        #endregion

        #region Execute() Method

        #region Execute Method

        public override void HandleCommand(IntPtr a, IntPtr d)
        {
            GenerateHelpFile(ApplicationObject, false);
        }
        public void GenerateHelpFile(_DTE dte, bool directInvokation)
        {
            // Pumps pending UI messages before any dialog opens.
            Singleton103.DoEvents();
            IPropertyService service = (IPropertyService)ServiceManager.Services.GetService(ArchiveStorageGateway.GetTypeFromHandle(typeof(IPropertyService).TypeHandle));
            IHandledExceptionService service2 = (IHandledExceptionService)ServiceManager.Services.GetService(ArchiveStorageGateway.GetTypeFromHandle(typeof(IHandledExceptionService).TypeHandle));
            bool flag = true;
            try
            {
                // A FileNotFoundException shows the about dialog and ends the command. Any other
                // failure is logged, and the command continues with the flag still true.
                LookupTables.IsReady();
                flag = LookupTables.GetActive();
            }
            catch (System.IO.FileNotFoundException)
            {
                AboutDialog aboutDialog = new AboutDialog();
                try
                {
                    DialogResult dialogResult = OptionGroup102.ShowDialog(aboutDialog, GetWinWrapper());
                }
                finally
                {
                    if (aboutDialog != null)
                    {
                        ObjectDisposer.Dispose(aboutDialog);
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                SingletonHolder1184.LogError("GenerateHelpFileCommand", ex);
            }
            // The solution is checked again because the enabled state may be stale by the time the
            // command runs.
            ISolution currentOpenSolution = ((IProjectService)ServiceManager.Services.GetService(ArchiveStorageGateway.GetTypeFromHandle(typeof(IProjectService).TypeHandle))).CurrentOpenSolution;
            if (currentOpenSolution == null)
            {
                ((GrowlMessageService)ServiceManager.Services.GetService(ArchiveStorageGateway.GetTypeFromHandle(typeof(GrowlMessageService).TypeHandle))).ShowErrorMessage("Please open the solution first.");
                return;
            }
            string[] array = null;
            string text = string.Empty;
            string translatorName = string.Empty;
            HelpConfigurationForm configurationForm = new HelpConfigurationForm();
            try
            {
                // Cancel ends the command. Selections are read before the form is disposed in the
                // finally block.
                if (OptionGroup102.ShowDialog(configurationForm, GetWinWrapper()) != DialogResult.OK)
                {
                    return;
                }
                array = configurationForm.SelectedLanguages();
                text = configurationForm.OutputFolderPath;
            }
            finally
            {
                if (configurationForm != null)
                {
                    ObjectDisposer.Dispose(configurationForm);
                }
            }
            translatorName = currentOpenSolution.DisplayName;
            // A null selection or null path ends the command without a message.
            if (array == null || text == null)
            {
                return;
            }
            // The progress monitor is optional, and every use below is null-guarded.
            IDoubleProgressMonitor doubleProgressMonitor = null;
            IStatusBarService statusBarService = (IStatusBarService)ServiceManager.Services.GetService(ArchiveStorageGateway.GetTypeFromHandle(typeof(IStatusBarService).TypeHandle));
            SolutionLoader solutionLoader = (SolutionLoader)ServiceManager.Services.GetService(ArchiveStorageGateway.GetTypeFromHandle(typeof(ParserService).TypeHandle));
            if (statusBarService != null)
            {
                doubleProgressMonitor = statusBarService.ProgressMonitor;
            }
            solutionLoader.ShowProgressForm(GetWinWrapper(), true, false);
            if (doubleProgressMonitor != null)
            {
                // The total is estimated from the same selection parsed next, so the overall bar
                // matches the parsing work.
                doubleProgressMonitor.TotalBeginProgress(solutionLoader.EstimateWorkload(currentOpenSolution, array, true));
            }
            solutionLoader.ParseProjects(array);
            if (doubleProgressMonitor != null)
            {
                doubleProgressMonitor.TotalWorked();
                Singleton103.DoEvents();
            }
            LoadNewSolutionReferences();
            try
            {
                string outputPath = ((HelpDocumentationBuilder)ServiceManager.Services.GetService(ArchiveStorageGateway.GetTypeFromHandle(typeof(HelpDocumentationBuilder).TypeHandle))).ShowCommentPreview(dte, null, currentOpenSolution, array, text, translatorName, doubleProgressMonitor, flag, false, null);
                // A null or blank path means nothing was produced, so only the progress is closed.
                if (outputPath == null || LumenMarker.GetLength(SingletonHolder005.Trim(outputPath)) == 0)
                {
                    if (doubleProgressMonitor != null)
                    {
                        ((IProgressMonitor)doubleProgressMonitor).Done();
                        doubleProgressMonitor.TotalDone();
                        Singleton103.DoEvents();
                    }
                }
                else
                {
                    if (doubleProgressMonitor != null)
                    {
                        doubleProgressMonitor.TotalWorked();
                        ((IProgressMonitor)doubleProgressMonitor).BeginProgress("Preparing help documentation...", 1);
                        Singleton103.DoEvents();
                    }
                    try
                    {
                        Singleton103.DoEvents();
                        // A short pause with message pumping keeps the "Preparing" step visible.
                        // Failures here are ignored.
                        ThreadSleeper.Sleep(500);
                    }
                    catch (Exception)
                    {
                    }
                    if (doubleProgressMonitor != null)
                    {
                        ((IProgressMonitor)doubleProgressMonitor).Done();
                        Singleton103.DoEvents();
                        doubleProgressMonitor.TotalDone();
                        Singleton103.DoEvents();
                    }
                    // The folder chosen in the form is opened. The returned path is treated as
                    // intermediates and deleted when CleanHelpFileIntermediates is on, which it is
                    // by default. Deletion errors are ignored.
                    OpenFolderInExplorer(text);
                    if (service.GetProperty("CleanHelpFileIntermediates", true))
                    {
                        try
                        {
                            StaticHolder134.DeleteDirectory(outputPath, true);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (WarningException)
            {
            }
            catch (Exception ex)
            {
                // A WarningException ends the command silently. All other exceptions go to the
                // handled-exception service.
                service2.HandledExceptionHandler(ex);
            }
        }
        /// <summary>
        /// The /root argument opens Explorer rooted at the folder, and the quotes keep paths with
        /// spaces intact. A launch failure is shown as an exclamation message, not thrown.
        /// </summary>
        private void OpenFolderInExplorer(string afile)
        {
            try
            {
                ProcessStartInfo startInfo = Marker021.CreateStartInfo();
                SingletonHolder57.SetFileName(startInfo, "explorer");
                GlyphMarker63.SetArguments(startInfo, SingletonHolder0343.Format("/root,\"{0}\"", afile));
                ProcessShellExecuteSetter.SetUseShellExecute(startInfo, true);
                Process process = GossipPeerList.CreateProcess();
                SelfInstanceHolder008.SetStartInfo(process, startInfo);
                bool begin = SingletonHolder0774.Start(process);
            }
            catch (Exception ex)
            {
                IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(ArchiveStorageGateway.GetTypeFromHandle(typeof(IMessageService).TypeHandle));
                if (messageService != null)
                {
                    messageService.ShowExclamation(SingletonHolder0653.GetMessage(ex), GhostDoc.VersionIndependentName);
                }
            }
        }
        #endregion

        #endregion
    }
}
