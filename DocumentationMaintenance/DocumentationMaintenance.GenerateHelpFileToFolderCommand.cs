/*
 * Builds help documentation for the whole open solution into a folder picked in a folder browser,
 * then opens that folder in Explorer. HandleCommand forwards the DTE to GenerateHelpFileToFolder.
 * That method checks the lookup tables, confirms a solution is open, asks for a folder, parses the
 * solution and passes everything to the help builder. A non-blank result path is deleted when
 * CleanHelpFileIntermediates is on, and only then is the chosen folder opened. Failures from the
 * builder, the deletion or Explorer go to the handled-exception service.
 */
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using EnvDTE;
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using TalreLio.GhostDoc.Platform;
using TalreLio.Parser.Services;
using TalreLio.Core.Wrappers;
using Microsoft.VisualStudio.OLE.Interop;
using System.IO;
using TalreLio.Core.ExceptionHandling;
using Process = System.Diagnostics.Process;
namespace DocumentationMaintenance
{
    /// <summary>
    /// Always reported as invisible, so this runs only when GenerateHelpFileToFolder is called
    /// directly.
    /// </summary>
    internal class GenerateHelpFileToFolderCommand : ActiveCodeDocument
    {
        public GenerateHelpFileToFolderCommand()
        {
            // Each command in this namespace sets its own id, and this one uses 8225.
            commandId = 8225u;
        }
        #region QueryStatus() Method

        [SpecialName]
        public override OLECMDF CommandFlags()
        {
            return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE;
        }
        #endregion

        #region Execute() Method

        #region Execute Method

        public override void HandleCommand(IntPtr a, IntPtr d)
        {
            GenerateHelpFileToFolder(ApplicationObject, false);
        }
        public void GenerateHelpFileToFolder(_DTE dte, bool directInvokation)
        {
            // Pumps pending UI messages before any dialog opens.
            Application.DoEvents();
            IPropertyService service = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            IHandledExceptionService service2 = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
            // Starts true and stays true if the check throws anything other than
            // FileNotFoundException. The builder receives it as is.
            bool flag = true;
            try
            {
                LookupTables.IsReady();
                flag = LookupTables.GetActive();
            }
            catch (System.IO.FileNotFoundException)
            {
                // A missing file shows the about dialog and ends the command before the solution
                // is checked.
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
            // The solution must be checked here because this method can be called directly,
            // bypassing CommandFlags. With no solution, a message is shown and nothing is parsed.
            ISolution currentOpenSolution = ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution;
            if (currentOpenSolution == null)
            {
                ((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowErrorMessage("Please open the solution first.");
                return;
            }
            string folderPath = string.Empty;
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            try
            {
                folderBrowserDialog.ShowNewFolderButton = true;
                folderBrowserDialog.Description = "Please select help folder path:";
                // OK with a folder that does not exist leaves the path empty and continues. Cancel
                // ends the command.
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    if (Directory.Exists(folderBrowserDialog.SelectedPath))
                    {
                        folderPath = folderBrowserDialog.SelectedPath;
                    }
                }
                else
                {
                    return;
                }
            }
            finally
            {
                if (folderBrowserDialog != null)
                {
                    ((IDisposable)folderBrowserDialog).Dispose();
                }
            }
            ((SolutionLoader)ServiceManager.Services.GetService(typeof(ParserService))).ParseSolution(currentOpenSolution);
            // Parses the whole solution, not a selection. No progress monitor, selection or
            // translator name is passed to the builder.
            try
            {
                // The last selection result is passed as the member source.
                string outputPath = ((HelpDocumentationBuilder)ServiceManager.Services.GetService(typeof(HelpDocumentationBuilder))).ShowCommentPreview(dte, null, currentOpenSolution, null, folderPath, null, null, flag, false, new ApiTopicWriter.MemberSource((object)null, ActiveCodeDocument.LastSelectionResult));
                // A null or blank path means nothing was produced, so neither the deletion nor
                // Explorer runs.
                if (outputPath != null && outputPath.Trim().Length != 0)
                {
                    if (service.GetProperty("CleanHelpFileIntermediates", true))
                    {
                        // No local catch here. A deletion failure skips opening the folder and
                        // reaches the handled-exception service below.
                        Directory.Delete(outputPath, true);
                    }
                    OpenFolderInExplorer(folderPath);
                }
            }
            catch (Exception ex)
            {
                // Any exception inside the try, a WarningException included, goes to this service.
                // The parse call sits outside this try, so its failures are not caught here.
                service2.HandledExceptionHandler(ex);
            }
        }
        /// <summary>
        /// There is no catch here. A launch failure propagates to the caller's try and reaches the
        /// handled-exception service.
        /// </summary>
        private void OpenFolderInExplorer(string afile)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = "explorer";
            // The /root argument opens Explorer rooted at the folder, and the quotes keep paths
            // with spaces intact.
            startInfo.Arguments = string.Format("/root,\"{0}\"", afile);
            startInfo.UseShellExecute = true;
            Process process = new Process();
            process.StartInfo = startInfo;
            bool begin = process.Start();
        }
        #endregion

        #endregion
    }
}
