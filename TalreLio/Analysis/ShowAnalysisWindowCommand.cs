/*
 * Opens, or brings forward, the document window for the solution's analysis data file, and offers
 * two static helpers that only ask whether a document is already open. Status repeats the project
 * command's solution checks, adds a has-projects check and enables the command only while no
 * analysis runs. A run derives the data file path from the solution directory and a solution
 * string property, migrates a legacy-extension file, defaults the log detail setting, asks the
 * shell whether the file is open, opens it through the project if not and shows the frame. A first
 * open also refreshes the hosting files panel's tab layout.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using System;
using System.IO;
using TalreLio.Core.ExceptionHandling;

namespace Analysis {
    internal sealed class ShowAnalysisWindowCommand : GridRuleHandlerBase {
        public ShowAnalysisWindowCommand() {
            windowHandleValue = 8758;
        }

        /// <summary>
        /// An active correct-all run yields supported but disabled. Failed solution or project
        /// checks also fall through to supported but disabled, while a missing analysis service
        /// yields no flags at all.
        /// </summary>
        public override OLECMDF CommandStatus() {
            {
                var commandRegistry = (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));
                uint commandId = 8738;
                var correctAll = commandRegistry.FindCommand(commandId) as CorrectAllCommand;
                if (correctAll != null) {
                    if (correctAll.IsCorrecting()) {
                        return OLECMDF.OLECMDF_SUPPORTED;
                    }
                }
                var packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                if (packageService != null) {
                    IVsSolution mySol = (IVsSolution)packageService.GetService(typeof(IVsSolution));
                    if (SolutionPropertyReader.GetSolutionBoolProperty(mySol)) {
                        if (SolutionPropertyReader.GetSolutionIntProperty(mySol) > 0) {
                            var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                            // Unlike the project command, this one also requires the project
                            // service to report that projects exist.
                            if (projectService != null && projectService.HasProjects) {
                                var analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
                                if (analyzeService != null) {
                                    if (analyzeService.IsAnalyzing) {
                                        return OLECMDF.OLECMDF_SUPPORTED;
                                    } else {
                                        return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
                                    }
                                } else {
                                    return default(OLECMDF);
                                }
                            }
                        }
                    }
                }
                return OLECMDF.OLECMDF_SUPPORTED;
            }
        }

        public override void ProcessMessage(IntPtr input, IntPtr output) {
            // Fetched before the try so that the inner handlers and the outer general catch can
            // all log through it.
            var exceptionService = ServiceManager.Services.GetService<IHandledExceptionService>();
            try {
                IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                if (packageService != null) {
                    IVsSolution vsSolution = (IVsSolution)packageService.GetService(typeof(IVsSolution));
                    // This null check and the ones that follow only write a log line; none of them
                    // returns early.
                    if (vsSolution == null) {
                        exceptionService.LogHandler("ShowAnalysisWindowCommand->Run-> vsSolution == null");
                    }
                    string solutionName = SolutionPropertyReader.GetSolutionStringProperty(vsSolution);

                    IProjectService projectService = null;
                    // A failing lookup is logged and leaves projectService null.
                    try {
                        projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                    } catch {
                        exceptionService.LogHandler("ShowAnalysisWindowCommand -> Run -> error during getting IProjectService");
                    }
                    if (projectService == null) {
                        exceptionService.LogHandler("ShowAnalysisWindowCommand->Run-> projectService == null");
                    }
                    if (projectService.CurrentOpenSolution == null) {
                        exceptionService.LogHandler("ShowAnalysisWindowCommand->Run-> projectService.CurrentOpenSolution == null");
                    }
                    if (projectService.CurrentOpenSolution != null) {
                        string solutionDirectory = GetSolutionDirectory(projectService.CurrentOpenSolution);
                        // Both names use the solution string property as their base, e.g. a value
                        // App gives App.cirdata and App.crdata inside the solution directory.
                        string oldDataFile = Path.Combine(solutionDirectory, string.Format("{0}.cirdata", solutionName));
                        string dataFile = Path.Combine(solutionDirectory, string.Format("{0}.crdata", solutionName));
                        // The legacy .cirdata file is copied to .crdata only when the new file is
                        // absent, so existing data is never overwritten; a failed copy is logged
                        // and the run continues.
                        if (File.Exists(oldDataFile)) {
                            if (!File.Exists(dataFile)) {
                                try {
                                    File.Copy(oldDataFile, dataFile);
                                } catch (Exception e) {
                                    exceptionService.LogExceptionHandler(e);
                                }
                            }
                        }

                        var propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                        // When the stored value equals the empty default, basic is written back,
                        // but the local keeps the empty value, so this run does not count as
                        // advanced.
                        string logDetails = propertyService.GetProperty("LogDetails", "");
                        if (logDetails == "") {
                            propertyService.SetProperty("LogDetails", "basic");
                        }
                        // Lowercasing lets Advanced or ADVANCED match; a null value leaves
                        // advancedLogging false.
                        if (logDetails != null) {
                            if (logDetails.Length > 0) {
                                logDetails = logDetails.ToLower();
                            }
                        }
                        bool advancedLogging = logDetails == "advanced";
                        if (advancedLogging) {
                            exceptionService.LogHandler("Run ShowAnalysisWindow: " + dataFile);
                        }

                        // An empty logical-view GUID together with IDO_IgnoreLogicalView asks
                        // about the file in whatever view it is open.
                        var windowGuid = Guid.Empty;
                        var serviceProvider = packageService.ServiceProvider;
                        IVsUIHierarchy uiHierarchy = null;
                        uint itemID = 0;
                        IVsWindowFrame myFrame = null;
                        IVsUIShellOpenDocument uiShellOpenDocument = (IVsUIShellOpenDocument)packageService.GetService(typeof(SVsUIShellOpenDocument));
                        if (uiShellOpenDocument == null) {
                            exceptionService.LogHandler("ShowAnalysisWindowCommand->Run-> uiShellOpenDocument == null");
                        }

                        // found stays 0 when the query throws, which forces the open path below.
                        int found = 0;
                        try {
                            uint[] openItemIds = null;
                            int ret;
                            ret = uiShellOpenDocument.IsDocumentOpen(
                                uiHierarchy, itemID, dataFile, ref windowGuid, (uint)__VSIDOFLAGS.IDO_IgnoreLogicalView,
                                out uiHierarchy, openItemIds, out myFrame, out found);
                        } catch (Exception e) {
                            exceptionService.LogExceptionHandler(e);
                        }

                        // Stays 0, the success HRESULT, when the file was already open with a
                        // frame, so the check below passes.
                        int retVal = 0;
                        if (found == 0 || myFrame == null) {
                            // The out parameters are overwritten with the newly opened document's
                            // provider, hierarchy, item id and frame.
                            retVal = uiShellOpenDocument.OpenDocumentViaProject(
                                dataFile, ref windowGuid, out serviceProvider, out uiHierarchy, out itemID, out myFrame);
                        }

                        try {
                            // A failure HRESULT becomes an exception only so that it can be
                            // logged; control still reaches the frame check.
                            ErrorHandler.ThrowOnFailure(retVal);
                        } catch (Exception e) {
                            exceptionService.LogExceptionHandler(e);
                        }

                        if (myFrame != null) {
                            // Show brings the frame forward; its result is checked after the
                            // visibility value has been logged.
                            retVal = myFrame.Show();
                            int isVisible = myFrame.IsVisible();
                            if (advancedLogging) {
                                exceptionService.LogHandler("ShowAnalysisWindowCommand->Run-> isVisible == " + isVisible.ToString());
                            }
                            try {
                                ErrorHandler.ThrowOnFailure(retVal);
                            } catch (Exception e) {
                                exceptionService.LogExceptionHandler(e);
                            }
                            // The refresh runs only when the shell did not report the file as open
                            // before this run.
                            if (found == 0) {
                                var gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
                                if (gridService != null) {
                                    if (gridService.CurrentView() != null) {
                                        // The panel is taken to be the third ancestor of the
                                        // grid's current view; the as-cast skips the refresh when
                                        // that ancestor is of another type.
                                        var filesPanel = gridService.CurrentView().Parent.Parent.Parent as AnalyzeFilesPanel;
                                        if (filesPanel != null) {
                                            filesPanel.RefreshTabLayout();
                                        }
                                    }
                                }
                            }
                        }
                    }
                } else {
                    // Without the package service nothing is opened; the case is only logged.
                    exceptionService.LogHandler("ShowAnalysisWindowCommand->Run-> packageService == null");
                }
            } catch (InsufficientMemoryException) {
                // Memory exhaustion is rethrown; all other exceptions go to the handled-exception
                // service.
                throw;
            } catch (OutOfMemoryException) {
                throw;
            } catch (Exception ex) {
                exceptionService.HandledExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Opens nothing: it asks the shell whether documentName is open in any view and returns
        /// true only when it is and a frame came back. A missing package service or a throwing
        /// query gives false.
        /// </summary>
        internal static bool TryOpenAnalysisWindow(string documentName) {
            var exceptionService = ServiceManager.Services.GetService<IHandledExceptionService>();
            var packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            if (packageService == null) {
                return false;
            }

            var logicalView = Guid.Empty;
            IVsUIHierarchy hierarchy = null;
            uint itemId = 0;
            IVsWindowFrame frame = null;
            var openDocument = (IVsUIShellOpenDocument)packageService.GetService(typeof(SVsUIShellOpenDocument));
            if (openDocument == null) {
                // Only logged; the query below then throws into its catch, leaving isOpen at 0 so
                // the result is false.
                exceptionService.LogHandler("ShowAnalysisWindowCommand->Run-> uiShellOpenDocument == null");
            }

            int isOpen = 0;
            try {
                openDocument.IsDocumentOpen(
                    hierarchy, itemId, documentName, ref logicalView, (uint)__VSIDOFLAGS.IDO_IgnoreLogicalView,
                    out hierarchy, null, out frame, out isOpen);
            } catch (Exception e) {
                exceptionService.LogExceptionHandler(e);
            }

            return isOpen != 0 && frame != null;
        }

        /// <summary>
        /// Runs the same open-document query but returns the existing frame instead of a flag: null
        /// when the package service is missing, the query throws or the document is not open. Logs
        /// through the static UnhandledExceptionManager rather than the handled-exception service.
        /// </summary>
        internal static IVsWindowFrame OpenWindowFrame(string documentName) {
            var packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            if (packageService == null) {
                return null;
            }

            var logicalView = Guid.Empty;
            IVsUIHierarchy hierarchy = null;
            uint itemId = 0;
            IVsWindowFrame frame = null;
            var openDocument = (IVsUIShellOpenDocument)packageService.GetService(typeof(SVsUIShellOpenDocument));
            if (openDocument == null) {
                UnhandledExceptionManager.LogHandler("ShowAnalysisWindowCommand->Run-> uiShellOpenDocument == null");
            }

            int isOpen = 0;
            try {
                openDocument.IsDocumentOpen(
                    hierarchy, itemId, documentName, ref logicalView, (uint)__VSIDOFLAGS.IDO_IgnoreLogicalView,
                    out hierarchy, null, out frame, out isOpen);
            } catch (Exception e) {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }

            if (isOpen == 0 || frame == null) {
                return null;
            }
            return frame;
        }
    }
}
