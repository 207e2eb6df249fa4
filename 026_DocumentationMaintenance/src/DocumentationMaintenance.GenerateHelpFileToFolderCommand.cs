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
            Singleton103.DoEvents();
            IPropertyService service = (IPropertyService)ServiceManager.Services.GetService(ArchiveStorageGateway.GetTypeFromHandle(typeof(IPropertyService).TypeHandle));
            IHandledExceptionService service2 = (IHandledExceptionService)ServiceManager.Services.GetService(ArchiveStorageGateway.GetTypeFromHandle(typeof(IHandledExceptionService).TypeHandle));
            bool flag = true;
            try
            {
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
            ISolution currentOpenSolution = ((IProjectService)ServiceManager.Services.GetService(ArchiveStorageGateway.GetTypeFromHandle(typeof(IProjectService).TypeHandle))).CurrentOpenSolution;
            if (currentOpenSolution == null)
            {
                ((GrowlMessageService)ServiceManager.Services.GetService(ArchiveStorageGateway.GetTypeFromHandle(typeof(GrowlMessageService).TypeHandle))).ShowErrorMessage("Please open the solution first.");
                return;
            }
            string folderPath = string.Empty;
            FolderBrowserDialog folderBrowserDialog = InstanceHolder0714.CreateFolderBrowserDialog();
            try
            {
                StaticHolder100.SetShowNewFolderButton(folderBrowserDialog, true);
                InstanceHolder0853.SetDescription(folderBrowserDialog, "Please select help folder path:");
                // OK with a folder that does not exist leaves the path empty and continues. Cancel
                // ends the command.
                if (DialogPresenter.ShowDialog(folderBrowserDialog) == DialogResult.OK)
                {
                    if (InstanceHolder0672.DirectoryExists(FolderPathReader.GetSelectedPath(folderBrowserDialog)))
                    {
                        folderPath = FolderPathReader.GetSelectedPath(folderBrowserDialog);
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
                    ObjectDisposer.Dispose(folderBrowserDialog);
                }
            }
            ((SolutionLoader)ServiceManager.Services.GetService(ArchiveStorageGateway.GetTypeFromHandle(typeof(ParserService).TypeHandle))).ParseSolution(currentOpenSolution);
            // Parses the whole solution, not a selection. No progress monitor, selection or
            // translator name is passed to the builder.
            try
            {
                // The last selection result is passed as the member source.
                string outputPath = ((HelpDocumentationBuilder)ServiceManager.Services.GetService(ArchiveStorageGateway.GetTypeFromHandle(typeof(HelpDocumentationBuilder).TypeHandle))).ShowCommentPreview(dte, null, currentOpenSolution, null, folderPath, null, null, flag, false, new ApiTopicWriter.MemberSource((object)null, ActiveCodeDocument.LastSelectionResult));
                if (outputPath != null && LumenMarker.GetLength(SingletonHolder005.Trim(outputPath)) != 0)
                {
                    if (service.GetProperty("CleanHelpFileIntermediates", true))
                    {
                        StaticHolder134.DeleteDirectory(outputPath, true);
                    }
                    OpenFolderInExplorer(folderPath);
                }
            }
            catch (Exception ex)
            {
                service2.HandledExceptionHandler(ex);
            }
        }
        /// <summary>
        /// There is no catch here. A launch failure propagates to the caller's try and reaches the
        /// handled-exception service.
        /// </summary>
        private void OpenFolderInExplorer(string afile)
        {
            ProcessStartInfo startInfo = Marker021.CreateStartInfo();
            SingletonHolder57.SetFileName(startInfo, "explorer");
            GlyphMarker63.SetArguments(startInfo, SingletonHolder0343.Format("/root,\"{0}\"", afile));
            ProcessShellExecuteSetter.SetUseShellExecute(startInfo, true);
            Process process = GossipPeerList.CreateProcess();
            SelfInstanceHolder008.SetStartInfo(process, startInfo);
            bool begin = SingletonHolder0774.Start(process);
        }
        #endregion

        #endregion
    }
}
