/*
 * Four Visual Studio menu commands are defined here; each derives from AddinAbstractCommand, sets
 * its commandId in the constructor and overrides CommandFlags for the status query and
 * HandleCommand for execution. The spell-check toggle flips the stored "EnableSpellChecking"
 * setting and then either refreshes open documents or clears the report window and adornments. The
 * report command opens the spelling report tool window, and the unload command turns the package
 * off through settings or disconnects the matching DTE add-in. The help command opens a help file
 * found beside the executing assembly. Services come from ServiceManager.Services, and exceptions
 * inside HandleCommand are logged, not rethrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;
using System.Windows.Forms;
using TalreLio.Core.ExceptionHandling;

namespace DocumentationMaintenance 
{
    /// <summary>
    /// Represents the shell command to toggle the spell checking.
    /// </summary>
    internal class SpellCheckToggleCommand 
        : AddinAbstractCommand
    {
        /// <summary>
        /// Intializes a new instance of the 
        /// <see cref="SpellCheckToggleCommand"/> class.
        /// </summary>
        public SpellCheckToggleCommand()
        {
            // set item id
            commandId = 8216u;
        }

        /// Verifies if the <c>SpellChecking</c> button should be
        /// <c>Enabled</c> or <c>Disabled</c>.
        public override OLECMDF CommandFlags()
        {
            // The command is enabled only while the project service reports an open solution;
            // without one it is reported as supported but disabled.
            IProjectService ps = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            if(ps != null && ps.CurrentOpenSolution != null)
            {
                IPropertyService propertyService =
                    (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                // When the stored setting is true the flags also include OLECMDF_LATCHED, so the
                // menu item shows as checked; otherwise it is enabled but unchecked.
                if (propertyService.GetProperty("EnableSpellChecking", false))
                {
                    WindowHelper2.SetCommandText(windowHandle, "Enable Spell Checking");
                    return (OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_LATCHED);
                }
                
                WindowHelper2.SetCommandText(windowHandle, "Enable Spell Checking");
                return (OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED);
            }

            // A missing project service or no open solution both end up here.
            return OLECMDF.OLECMDF_SUPPORTED;
        }

        /// <summary>
        /// Performes the action for the 
        /// <c>ToggleSpellChecking</c> menu item.
        /// </summary>
        /// <param name="vaIn">Not used.</param>
        /// <param name="vaOut">Not used.</param>
        public override void HandleCommand(IntPtr vaIn, IntPtr vaOut)
        {
            // IsReady acts as a gate: a FileNotFoundException shows the About dialog and returns
            // without toggling anything. Any other exception is only logged, and execution falls
            // through to the toggle below.
            try
            {
                LookupTables.IsReady();
            }
            catch (System.IO.FileNotFoundException)
            {
                using (AboutDialog dialog = new AboutDialog()) 
                {
                    // The wrapper from GetWinWrapper is passed as the dialog owner so the dialog
                    // is modal to the IDE window.
                    DialogResult result = dialog.ShowDialog(GetWinWrapper());
                }
                return;
            }
            catch (Exception ex)
            {
                ((IHandledExceptionService)ServiceManager.Services
                    .GetService(typeof(IHandledExceptionService)))
                    .LogExceptionHandler(ex);
            }            
            
            try
            {
                XmlUserSettingsService propertyService =
                    (XmlUserSettingsService)ServiceManager.Services.GetService(typeof(XmlUserSettingsService));

                // The current value is read with a default of false, so a setting that was never
                // stored counts as disabled and the first toggle enables it.
                bool isEnabled = (bool)propertyService.GetPropertyValue(
                    "EnableSpellChecking", false, true);

                // toggle the property
                propertyService.SetProperty("EnableSpellChecking", (!isEnabled).ToString());

                // The setting is read back after the write, so the branch follows the value
                // actually stored, not the locally negated flag.
                if (propertyService.GetProperty("EnableSpellChecking", false))
                {
                    // Open documents are rechecked only when as-you-type checking is on, which
                    // defaults to true when unset.
                    if (propertyService.GetProperty("SpellCheckAsYouType", true))
                    {
                        RunningDocumentTablesEventHandler.Instance.RefreshOpenDocuments(
                            true, false);
                    }
                }
                else
                {
                    // Disabling clears the old results: the report window is emptied if the
                    // package service exists, and adornments are cleared in every case.
                    IPackageService packageService = 
                        (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                    if (packageService != null)
                    {
                        // With create set to true, FindToolWindow creates instance 0 of the window
                        // if it does not exist yet, so the as-cast guards only against a pane of
                        // another type.
                        SpellingReportWindow toolWindow =
                            ((Package)packageService.ServiceProvider).FindToolWindow(
                                typeof(SpellingReportWindow), 0, true)
                            as SpellingReportWindow;

                        if (toolWindow != null)
                        {
                            toolWindow.ClearReport();
                        }
                    }
                    
                    // Runs even when the package service is null, so editor markings are removed
                    // independently of the report window.
                    SpellingAdornmentManager.Instance().ClearAll();
                }
            }
            catch (System.Exception ex)
            {
                ((IHandledExceptionService)ServiceManager.Services
                    .GetService(typeof(IHandledExceptionService)))
                    .LogExceptionHandler(ex);
            }
        }
    }

    /// <summary>
    /// Represents the shell command to show the spelling report 
    /// tool window.
    /// </summary>
    internal class ToolWindowCommand
        : AddinAbstractCommand
    {
        /// <summary>
        /// Initializes the <see cref="ToolWindowCommand"/> class.
        /// </summary>
        public ToolWindowCommand()
        {
            // set the item id
            commandId = 8217u;
        }

        /// <summary>
        /// Retrieves the command status.
        /// </summary>
        /// <returns>The command status</returns>
        public override OLECMDF CommandFlags()
        {
            // Same gating as the spell-check toggle: enabled only with an open solution, otherwise
            // supported but disabled.
            IProjectService ps = 
                (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

            if (ps != null)
            {
                if (ps.CurrentOpenSolution != null)
                {
                    return (OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED);
                }
            }

            return OLECMDF.OLECMDF_SUPPORTED;
        }

        /// <summary>
        /// Shows the spelling report tool window.
        /// </summary>
        /// <param name="vaIn">Not used.</param>
        /// <param name="vaOut">Not used.</param>
        public override void HandleCommand(IntPtr vaIn, IntPtr vaOut)
        {
            try
            {
                IPackageService packageService =
                    (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));

                if(packageService != null)
                {
                    // Instance 0 is requested with create set to true, so the first invocation
                    // builds the pane and later ones reuse it.
                    ToolWindowPane toolWindow =
                        ((Package)packageService.ServiceProvider).FindToolWindow(
                        typeof(SpellingReportWindow), 0, true);
                    IVsWindowFrame windowFrame = toolWindow.Frame as IVsWindowFrame;
                    // Show brings the frame into view; a failing HRESULT becomes an exception that
                    // the catch below logs.
                    ErrorHandler.ThrowOnFailure(windowFrame.Show());
                }
            }
            catch (Exception ex)
            {
                ((IHandledExceptionService)ServiceManager.Services
                    .GetService(typeof(IHandledExceptionService)))
                    .LogExceptionHandler(ex);
            }
        }
    }

    /// <summary>
    /// Shell command that unloads the add-in, either by switching the package off through its
    /// settings or by disconnecting the DTE add-in.
    /// </summary>
    internal class UnloadAddInCommand
        : AddinAbstractCommand
    {
        public UnloadAddInCommand()
        {
            commandId = 8197u;
        }

        /// <summary>
        /// Always enabled, with or without an open solution.
        /// </summary>
        public override OLECMDF CommandFlags()
        {
            return (OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED);
        }

        public override void HandleCommand(IntPtr vaIn, IntPtr vaOut)
        {
            try
            {
                // Without an application object nothing is unloaded; the case is only traced.
                if (ApplicationObject != null)
                {
                    // For any Constants.Version other than "8.0" or "9.0", unloading means storing
                    // "Load" as false, reloading the property service and marking the package not
                    // loaded, then returning without touching the DTE add-ins collection.
                    if (TalreLio.Core.Constants.Version != "8.0" 
                        && TalreLio.Core.Constants.Version != "9.0")
                    {
                        IPropertyService propertyService = 
                            (IPropertyService)ServiceManager.Services.GetService(
                                typeof(IPropertyService));
                        propertyService.SetProperty("Load", bool.FalseString);
                        propertyService.ReloadService();

                        VsPackage package = 
                            (VsPackage)((IPackageService)ServiceManager.Services.GetService(
                                typeof(IPackageService))).Package;
                        package.Loaded = false;
                        return;
                    }

                    EnvDTE.AddIns addIns = ApplicationObject.AddIns;

                    if (addIns != null)
                    {
                        // The product name of the executing assembly is compared with each
                        // add-in's Description. Indexing [0] throws when the attribute is absent,
                        // and the catch below logs that.
                        string versionStr = 
                            ((AssemblyProductAttribute)Assembly.GetExecutingAssembly()
                                .GetCustomAttributes(
                                typeof(AssemblyProductAttribute),
                                false)[0]).Product;
                        // Only the first matching add-in that is still connected is disconnected;
                        // matching but already disconnected entries are skipped, and the loop
                        // stops after one disconnect.
                        foreach (EnvDTE.AddIn addIn in addIns)
                        {
                            if (addIn.Description == versionStr)
                            {
                                if (addIn.Connected)
                                {
                                    Trace.TraceInformation("UnloadCommandImplementation: " +
                                                        "disconnect from GhostDoc add-in.");
                                    addIn.Connected = false;
                                    break;
                                }
                            }
                        }
                        // The add-ins collection is a COM object; its runtime wrapper is released
                        // here once the search is done.
                        Marshal.ReleaseComObject(addIns);
                    }
                    else
                    {
                        Trace.TraceInformation("UnloadCommandImplementation: " +
                            "application.AddIns is Null");
                    }
                }
                else
                {
                    Trace.TraceInformation("UnloadCommandImplementation: " +
                        "application is Null");
                }
            }
            catch(Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("UnloadCommandImplementation -> Execute exception", ex);
            }
        }
    }

    internal class HelpCommand
        : AddinAbstractCommand
    {
        /// <summary>
        /// Initialize HelpCommand.
        /// </summary>
        public HelpCommand()
        {
            commandId = 8196u;
        }

        /// <summary>
        /// Retrieves the command execution status.
        /// </summary>
        /// <returns>
        /// Execution status flag for this command.
        /// </returns>
        public override OLECMDF CommandFlags()
        {
            return (OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED);
        }

        /// <summary>
        /// Execute help.
        /// </summary>
        /// <param name="vaIn">Not used.</param>
        /// <param name="vaOut">Not used.</param>
        public override void HandleCommand(IntPtr vaIn, IntPtr vaOut)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.UseShellExecute = true;
                // helpFileName has no directory part, so GetDirectoryName returns an empty string
                // and the first branch is taken.
                string helpFile = "";
                string helpFileName = "GhostDoc.chm";
                string helpFolder = Path.GetDirectoryName(helpFileName);
                // A bare or dot-relative name is resolved against the assembly folder. For
                // example, a CodeBase whose local path is folder\Add.dll gives
                // folder\GhostDoc.chm.
                if (helpFolder.Length == 0 || helpFolder == ".")
                {
                    string assemblyPath = Path.GetDirectoryName(
                        new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
                    helpFile = Path.Combine(assemblyPath, 
                        Path.GetFileName(helpFileName));
                }
                else
                {
                    // A name with a directory part is resolved against the process's current
                    // directory.
                    helpFile = Path.GetFullPath(helpFileName);
                }
                startInfo.FileName = helpFile;
                startInfo.WindowStyle = ProcessWindowStyle.Normal;
                // UseShellExecute is true, so the file opens in whatever application the shell
                // associates with its extension, not as an executable.
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                // Failures such as a missing help file are logged under this label instead of
                // reaching the shell.
                UnhandledExceptionManager.LogExceptionHandler("HelpCommandImplementation -> Execute exception", ex);
            }
        }
    }
}
