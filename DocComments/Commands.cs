/*
 * Defines editor commands for a documentation extension; each class sets its own command id and
 * takes the rest of its behavior from its base class or its own overrides. The type and file
 * commands share one Execute sequence: three environment guards run in order, each warns and stops
 * on failure, and if all pass the command only shows a teaser notice. The help file command is
 * disabled when there is no environment object or no open solution. When run, it gets languages
 * and an output folder from a dialog, parses the chosen projects, builds output through the
 * assembler service, opens the output folder and can delete the intermediate folder.
 */
namespace DocComments
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;
    using Microsoft.VisualStudio.OLE.Interop;
    /// <summary>
    /// Command that checks the environment before acting and, once every check passes, shows the
    /// teaser notice instead of generating a comment.
    /// </summary>
    internal class DocumentTypeCommand : DocumentThisCommand
    {
        private const string NoSelectedClassMessage = "To generate XML comment you must select a type.";
        /// <summary>
        /// Replaces the inherited commandId value with this command's own identifier; subclasses
        /// such as DocumentFileCommand overwrite it again in their constructors.
        /// </summary>
        public DocumentTypeCommand()
        {
            commandId = 8208u;
        }
        /// <summary>
        /// Static, so one builder is shared by this class, its subclasses and all their instances.
        /// It is created with a capacity of 2,097,152 characters, so appends up to that size need
        /// no reallocation.
        /// </summary>
        protected internal static System.Text.StringBuilder SharedStringBuilder = new System.Text.StringBuilder(2097152);
        /// <summary>
        /// Always reports the command as supported and enabled, whatever the environment state; the
        /// checks happen in Execute instead.
        /// </summary>
        public override OLECMDF CommandFlags()
        {
            return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
        }
        /// <summary>
        /// IsRunning is cleared first, so it is already false on every return path below. The
        /// guards are ordered so that GetDte() is known to be non-null before ActiveWindow is read
        /// on it.
        /// </summary>
        public override void Execute(IntPtr ioptDocument, IntPtr ioptDocType)
        {
            IsRunning = false;
            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("DocumentTypeCommandImplementation->Run...");
            // A solution that is still loading is checked first, so no environment object is
            // touched while projects are opening.
            if (DteAccessor.GetInstance().IsSolutionLoading())
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run: solution loading...");
                NotificationService messageService = ((NotificationService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(NotificationService))));
                messageService.ShowWarningMessage("The action cannot be performed at this time - Visual Studio still loading the project.");
                return;
            }
            if (GetDte() == null)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run: Application is null");
                NotificationService messageService = ((NotificationService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(NotificationService))));
                messageService.ShowWarningMessage("Environment Integration error - Application object is not accessible.");
                return;
            }
            if (GetDte().ActiveWindow == null)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run: Application ActiveWindow is null");
                NotificationService messageService = ((NotificationService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(NotificationService))));
                messageService.ShowWarningMessage("Environment Integration error - ActiveWindow object is not accessible.");
                return;
            }
            // This is reached only after all three guards pass.
            NotificationService notificationService = ((NotificationService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(NotificationService))));
            notificationService.ShowProTeaser();
        }
    }
    /// <summary>
    /// Repeats the parent's Execute sequence with its own log label and inherits the shared builder
    /// and the always-enabled flags.
    /// </summary>
    internal class DocumentFileCommand : DocumentTypeCommand
    {
        public DocumentFileCommand()
        {
            commandId = 8201u;
        }
        public override OLECMDF CommandFlags()
        {
            return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
        }
        /// <summary>
        /// Uses the same guard order and outcome as DocumentTypeCommand.Execute; only the first log
        /// entry differs.
        /// </summary>
        public override void Execute(IntPtr ioptDocument, IntPtr ioptDocType)
        {
            IsRunning = false;
            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("DocumentFileCommandImplementation->Run...");
            if (DteAccessor.GetInstance().IsSolutionLoading())
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run: solution loading...");
                NotificationService messageService = ((NotificationService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(NotificationService))));
                messageService.ShowWarningMessage("The action cannot be performed at this time - Visual Studio still loading the project.");
                return;
            }
            if (GetDte() == null)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run: Application is null");
                NotificationService messageService = ((NotificationService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(NotificationService))));
                messageService.ShowWarningMessage("Environment Integration error - Application object is not accessible.");
                return;
            }
            if (GetDte().ActiveWindow == null)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run: Application ActiveWindow is null");
                NotificationService messageService = ((NotificationService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(NotificationService))));
                messageService.ShowWarningMessage("Environment Integration error - ActiveWindow object is not accessible.");
                return;
            }
            NotificationService notificationService = ((NotificationService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(NotificationService))));
            notificationService.ShowProTeaser();
        }
    }
    /// <summary>
    /// Adds nothing beyond its own command id; all behavior comes from the base class.
    /// </summary>
    internal class DocumentNodeCommand : DocumentThisCommand
    {
        public DocumentNodeCommand()
        {
            commandId = 8192u;
        }
    }
    internal class HelpFileCommand : CursorCodeResolver
    {
        public HelpFileCommand()
        {
            commandId = 8226u;
        }
        /// <summary>
        /// Returning only SUPPORTED leaves the command visible but disabled. If the project service
        /// cannot be found, the is test is false, so the command stays enabled even though no
        /// solution was checked.
        /// </summary>
        public override OLECMDF CommandFlags()
        {
            if (GetDte() == null)
            {
                return OLECMDF.OLECMDF_SUPPORTED;
            }
            if (((TalreLio.CodeObjectModel.Reflection.IProjectService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService)))) is TalreLio.CodeObjectModel.Reflection.IProjectService && ((TalreLio.CodeObjectModel.Reflection.IProjectService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService)))).CurrentOpenSolution == null)
            {
                return OLECMDF.OLECMDF_SUPPORTED;
            }
            return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
        }
        /// <summary>
        /// Runs the generator against the current environment object, with false as the second
        /// argument.
        /// </summary>
        public override void Execute(IntPtr ioptDocument, IntPtr ioptDocType)
        {
            GenerateHelpFile(GetDte(), false);
        }
        /// <summary>
        /// Steps run in a fixed order: check the solution, collect dialog input, parse, load
        /// references, build output, open the folder, then clean up. The progress monitor is
        /// optional, and every call on it is guarded by a null check.
        /// </summary>
        public void GenerateHelpFile(EnvDTE._DTE dte, bool checkForGhostDoc)
        {
            // Pumps pending window messages so the UI can repaint before the long work starts.
            Application.DoEvents();
            TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService = ((TalreLio.CodeObjectModel.Reflection.IPropertyService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService))));
            TalreLio.CodeObjectModel.Reflection.IHandledExceptionService handledExceptionService = ((TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService))));
            bool showDialog = true;
            TalreLio.CodeObjectModel.Reflection.IProjectService projectService = ((TalreLio.CodeObjectModel.Reflection.IProjectService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService))));
            TalreLio.CodeObjectModel.Reflection.ISolution solution = projectService.CurrentOpenSolution;
            if (solution == null)
            {
                NotificationService messageService = ((NotificationService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(NotificationService))));
                messageService.ShowErrorMessage("Please open the solution first.");
                return;
            }
            string[] selectedLanguages = null;
            string destDir = string.Empty;
            string projName = string.Empty;
            // Selected languages and the path are copied out inside the using block, before the
            // form is disposed; cancelling the dialog ends the method with no other side effects.
            using (HelpConfigurationForm form = new HelpConfigurationForm())
            {
                if (form.ShowDialog(GetOwnerWindow()) != DialogResult.OK)
                {
                    return;
                }
                selectedLanguages = form.SelectedLanguages;
                destDir = form.HelpFilePath;
            }
            projName = solution.DisplayName;
            // destDir is tested only for null, so an empty path from the form still goes on.
            if (selectedLanguages == null || destDir == null)
            {
                return;
            }
            TalreLio.CodeObjectModel.Reflection.IDoubleProgressMonitor totalMonitor = null;
            TalreLio.CodeObjectModel.Reflection.IStatusBarService statusBarService = ((TalreLio.CodeObjectModel.Reflection.IStatusBarService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IStatusBarService))));
            SolutionParserService parserService = ((SolutionParserService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.Parser.Services.ParserService))));
            if (statusBarService != null)
            {
                totalMonitor = statusBarService.ProgressMonitor;
            }
            // Parsing and the following reference load run before the try block, so exceptions
            // from them reach the caller and not the handlers below.
            parserService.ShowProgress(GetOwnerWindow(), true, false);
            if (totalMonitor != null)
            {
                // The total step count is estimated from the solution and the selected languages
                // before parsing starts, so later TotalWorked calls advance against that total.
                totalMonitor.TotalBeginProgress(parserService.EstimateWorkSteps(solution, selectedLanguages, true));
            }
            parserService.ParseProjects(selectedLanguages);
            if (totalMonitor != null)
            {
                totalMonitor.TotalWorked();
                Application.DoEvents();
            }
            LoadNewSolutionReferences();
            try
            {
                AssemblerService help = ((AssemblerService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(AssemblerService))));
                // Returns the folder holding intermediate files; a null, empty or whitespace-only
                // result means nothing was produced, so the monitor is closed and the method
                // returns without opening any folder.
                string intermediatesPath = help.ShowCommentPreview(dte, null, solution, selectedLanguages, destDir, projName, totalMonitor, showDialog, false);
                if (intermediatesPath == null || intermediatesPath.Trim().Length == 0)
                {
                    if (totalMonitor != null)
                    {
                        totalMonitor.Done();
                        totalMonitor.TotalDone();
                        Application.DoEvents();
                    }
                    return;
                }
                if (totalMonitor != null)
                {
                    totalMonitor.TotalWorked();
                    // Starts a one-step inner progress phase for the final preparation message.
                    totalMonitor.BeginProgress("Preparing help documentation...", 1);
                    Application.DoEvents();
                }
                try
                {
                    Application.DoEvents();
                    // Holds the UI thread for 500 milliseconds after pumping messages, so the
                    // preparation message is visible; any exception from this pause is ignored.
                    Thread.Sleep(500);
                }
                catch (System.Exception)
                {
                }
                if (totalMonitor != null)
                {
                    totalMonitor.Done();
                    Application.DoEvents();
                    totalMonitor.TotalDone();
                    Application.DoEvents();
                }
                ShowDirectory(destDir);
                // Cleanup defaults to true when the property is not set. A recursive delete
                // failure is ignored, so the generated output is still shown even if intermediates
                // remain.
                bool cleanIntermediates = propertyService.GetProperty("CleanHelpFileIntermediates", true);
                if (cleanIntermediates)
                {
                    try
                    {
                        Directory.Delete(intermediatesPath, true);
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            catch (System.ComponentModel.WarningException)
            {
            }
            catch (System.Exception ex)
            {
                // A WarningException ends the command silently; any other exception from the
                // build, folder or cleanup steps goes to the handled-exception service.
                handledExceptionService.HandledExceptionHandler(ex);
            }
        }
        /// <summary>
        /// Launches the shell explorer with the /root switch, so the window opens rooted at the
        /// given directory. If launching fails, the error text is shown as an exclamation message,
        /// or dropped when no message service is found.
        /// </summary>
        private void ShowDirectory(string directory)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = "explorer";
                startInfo.Arguments = String.Format("/root,\"{0}\"", directory);
                startInfo.UseShellExecute = true;
                Process explorer = new Process();
                explorer.StartInfo = startInfo;
                bool start = explorer.Start();
            }
            catch (System.Exception ex)
            {
                TalreLio.CodeObjectModel.Reflection.IMessageService messageService = ((TalreLio.CodeObjectModel.Reflection.IMessageService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IMessageService))));
                if (messageService != null)
                {
                    messageService.ShowExclamation(ex.Message, TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
                }
            }
        }
    }
    /// <summary>
    /// Only sets its own command id; everything else is inherited from ConfigureCommand.
    /// </summary>
    internal class DocumentMemberCommand : ConfigureCommand
    {
        public DocumentMemberCommand()
        {
            commandId = 8199u;
        }
    }
}
