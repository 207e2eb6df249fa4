/*
 * Command that builds help documentation for the open solution. CommandFlags enables it only when
 * a host application object exists and the project service, if registered, reports an open
 * solution. GenerateHelpFile runs a fixed sequence: check LookupTables, require an open solution
 * and ask for languages and an output folder. It then parses the projects through the solution
 * loader while driving an optional two-level progress monitor, and hands everything to
 * HelpDocumentationBuilder. Finally it opens the chosen folder and may delete the path the builder
 * returned. Failures in the build stage go to the handled-exception service.
 */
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
using System.IO;
using TalreLio.Core.ExceptionHandling;
using Process = System.Diagnostics.Process;
namespace DocumentationMaintenance
{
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
            // Without a host application object the command is listed but disabled. A missing
            // project service does not disable it; only a registered service with no open solution
            // does.
            if (ApplicationObject == null)
            {
                return OLECMDF.OLECMDF_SUPPORTED;
            }
            IProjectService service = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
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
            // Passes false for directInvokation, which GenerateHelpFile does not read.
            GenerateHelpFile(ApplicationObject, false);
        }
        public void GenerateHelpFile(_DTE dte, bool directInvokation)
        {
            // Lets pending window messages run before any of the modal dialogs below are shown.
            Application.DoEvents();
            IPropertyService service = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            IHandledExceptionService service2 = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
            // Defaults to true. It keeps that value if IsReady or GetActive throws anything other
            // than FileNotFoundException, and is passed to the documentation builder later.
            bool flag = true;
            try
            {
                LookupTables.IsReady();
                flag = LookupTables.GetActive();
            }
            catch (System.IO.FileNotFoundException)
            {
                // A missing file ends the whole command after the about dialog closes; nothing is
                // parsed or built.
                AboutDialog aboutDialog = new AboutDialog();
                try
                {
                    DialogResult dialogResult = aboutDialog.ShowDialog(GetWinWrapper());
                }
                finally
                {
                    if (aboutDialog != null)
                    {
                        ((IDisposable)aboutDialog).Dispose();
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("GenerateHelpFileCommand", ex);
            }
            // The solution is looked up again here. If none is open, the user gets an error
            // notification and nothing else happens.
            ISolution currentOpenSolution = ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution;
            if (currentOpenSolution == null)
            {
                ((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowErrorMessage("Please open the solution first.");
                return;
            }
            string[] array = null;
            string text = string.Empty;
            string translatorName = string.Empty;
            HelpConfigurationForm configurationForm = new HelpConfigurationForm();
            try
            {
                // Any result other than OK ends the command, and the form is disposed either way.
                if (configurationForm.ShowDialog(GetWinWrapper()) != DialogResult.OK)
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
                    ((IDisposable)configurationForm).Dispose();
                }
            }
            // The solution's display name is what gets passed as the translator name argument.
            translatorName = currentOpenSolution.DisplayName;
            // If either value is missing, the command ends before any parsing begins.
            if (array == null || text == null)
            {
                return;
            }
            IDoubleProgressMonitor doubleProgressMonitor = null;
            IStatusBarService statusBarService = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
            // The ParserService registration is cast to SolutionLoader, so that service must be a
            // SolutionLoader here.
            SolutionLoader solutionLoader = (SolutionLoader)ServiceManager.Services.GetService(typeof(ParserService));
            if (statusBarService != null)
            {
                doubleProgressMonitor = statusBarService.ProgressMonitor;
            }
            solutionLoader.ShowProgressForm(GetWinWrapper(), true, false);
            if (doubleProgressMonitor != null)
            {
                // The workload estimate sizes the outer progress bar before parsing starts, and
                // the TotalWorked call after ParseProjects advances it once parsing finishes.
                doubleProgressMonitor.TotalBeginProgress(solutionLoader.EstimateWorkload(currentOpenSolution, array, true));
            }
            solutionLoader.ParseProjects(array);
            if (doubleProgressMonitor != null)
            {
                doubleProgressMonitor.TotalWorked();
                Application.DoEvents();
            }
            LoadNewSolutionReferences();
            try
            {
                // ShowCommentPreview returns a path. A null or blank result means nothing was
                // produced, so only the progress bars are closed.
                string outputPath = ((HelpDocumentationBuilder)ServiceManager.Services.GetService(typeof(HelpDocumentationBuilder))).ShowCommentPreview(dte, null, currentOpenSolution, array, text, translatorName, doubleProgressMonitor, flag, false, null);
                if (outputPath == null || outputPath.Trim().Length == 0)
                {
                    if (doubleProgressMonitor != null)
                    {
                        ((IProgressMonitor)doubleProgressMonitor).Done();
                        doubleProgressMonitor.TotalDone();
                        Application.DoEvents();
                    }
                }
                else
                {
                    if (doubleProgressMonitor != null)
                    {
                        doubleProgressMonitor.TotalWorked();
                        ((IProgressMonitor)doubleProgressMonitor).BeginProgress("Preparing help documentation...", 1);
                        Application.DoEvents();
                    }
                    try
                    {
                        Application.DoEvents();
                        // Pumps messages and pauses 500 ms while the "Preparing help
                        // documentation..." step is shown; any failure of the pause is ignored.
                        System.Threading.Thread.Sleep(500);
                    }
                    catch (Exception)
                    {
                    }
                    if (doubleProgressMonitor != null)
                    {
                        ((IProgressMonitor)doubleProgressMonitor).Done();
                        Application.DoEvents();
                        doubleProgressMonitor.TotalDone();
                        Application.DoEvents();
                    }
                    // Opens the user-chosen output folder, not the path returned by the builder.
                    OpenFolderInExplorer(text);
                    // The property defaults to true when unset. The returned path is then deleted
                    // recursively, and any deletion error is ignored.
                    if (service.GetProperty("CleanHelpFileIntermediates", true))
                    {
                        try
                        {
                            Directory.Delete(outputPath, true);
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
                // A WarningException from the build stage is swallowed silently; every other
                // exception is reported through the handled-exception service.
                service2.HandledExceptionHandler(ex);
            }
        }
        private void OpenFolderInExplorer(string afile)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = "explorer";
                // The /root switch makes Explorer open with the given folder as its root, for
                // example /root,"C:\Out".
                startInfo.Arguments = string.Format("/root,\"{0}\"", afile);
                startInfo.UseShellExecute = true;
                Process process = new Process();
                process.StartInfo = startInfo;
                bool begin = process.Start();
            }
            catch (Exception ex)
            {
                // Start failures are shown as an exclamation message captioned with
                // VersionIndependentName. If no message service is registered, the error is
                // dropped.
                IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
                if (messageService != null)
                {
                    messageService.ShowExclamation(ex.Message, GhostDoc.VersionIndependentName);
                }
            }
        }
        #endregion

        #endregion
    }
}
