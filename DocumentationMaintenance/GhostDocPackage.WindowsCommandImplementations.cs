/*
 * Provides two editor commands: one flips a stored boolean setting that controls documentation
 * hints in the editor, and one opens a tutorial web page through the shell. Each command reports
 * its menu state through CommandFlags and does its work in HandleCommand, logging exceptions
 * instead of letting them escape. The toggle command reads the setting, writes back its negation,
 * then reads it again to choose between refreshing open documents and stopping maintenance work
 * and clearing adornments.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

using Microsoft.VisualStudio.OLE.Interop;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

namespace DocumentationMaintenance
{
    internal class ToggleEditorHintsCommand : AddinAbstractCommand
    {
        public ToggleEditorHintsCommand()
            : base()
        {
            this.commandId = 8233;
        }

        /// <summary>
        /// Without a project service or an open solution only SUPPORTED is returned, so the command
        /// shows disabled; with a solution open it is ENABLED, and also LATCHED (shown checked)
        /// while the hint setting is true.
        /// </summary>
        public override OLECMDF CommandFlags()
        {
            {
                var projectService =
                    (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

                if (projectService != null)
                {
                    if (projectService.CurrentOpenSolution != null)
                    {
                        var propertyService =
                            (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

                        // An unset property reads as false here, so the command starts unchecked.
                        if (propertyService.GetProperty("ShowDocumentationHintsInEditor", false))
                        {
                            return OLECMDF.OLECMDF_ENABLED |
                                OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_LATCHED;
                        }

                        return OLECMDF.OLECMDF_ENABLED |
                            OLECMDF.OLECMDF_SUPPORTED;
                    }
                }

                return OLECMDF.OLECMDF_SUPPORTED;
            }
        }

        #region Overrides of Command

        public override void HandleCommand(IntPtr pvaIn, IntPtr pvaOut)
        {
            try
            {
                // A FileNotFoundException from IsReady shows the AboutDialog modally and ends the
                // command without toggling; any other exception is only logged and the toggle
                // below still runs.
                LookupTables.IsReady();
            }
            catch (System.IO.FileNotFoundException)
            {
                AboutDialog statusForm = new AboutDialog();

                try
                {
                    DialogResult dialogResult = statusForm.ShowDialog(this.GetWinWrapper());
                }
                finally
                {
                    if(statusForm != null)
                    {
                        statusForm.Dispose();
                    }
                }
                return;
            }
            catch(Exception ex)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
            }

            try
            {
                var propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                bool tempValue = propertyService.GetProperty("ShowDocumentationHintsInEditor", false);
                // The setting is stored as text, so a current true is written as "False" and a
                // current false as "True".
                propertyService.SetProperty("ShowDocumentationHintsInEditor", (!tempValue).ToString());

                // The value just written picks the branch: turning hints on refreshes open
                // documents, while turning them off cancels the maintenance service, resets the
                // worker pool and removes all adornments.
                if(propertyService.GetProperty("ShowDocumentationHintsInEditor", true))
                {
                    RunningDocumentTablesEventHandler.Instance.RefreshOpenDocuments(true, false);
                }
                else
                {
                    ((DocumentationMaintenanceService)ServiceManager.Services.GetService(typeof(DocumentationMaintenanceService))).Cancel();
                    DocumentationMaintenanceWorkersPool.Instance().Reset();
                    AdornmentManager.Instance().ClearAll();
                }
            }
            catch(Exception ex)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
            }
        }

        #endregion
    }

    internal class OpenTutorialCommand : AddinAbstractCommand
    {
        public OpenTutorialCommand()
            : base()
        {
            this.commandId = 8244;
        }

        /// <summary>
        /// Unlike the toggle command, this one is enabled even when no solution is open.
        /// </summary>
        public override OLECMDF CommandFlags()
        {
            {
                return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
            }
        }

        #region Overrides of Command

        public override void HandleCommand(IntPtr pvaIn, IntPtr pvaOut)
        {
            try
            {
                var startInfo = new ProcessStartInfo();
                // Shell execution lets the address open in the default handler instead of being
                // started as an executable path.
                startInfo.UseShellExecute = true;
                startInfo.FileName = "http://vendor.example/fwlink/ghostdoc/tutorial/";
                startInfo.WindowStyle = ProcessWindowStyle.Normal;
                var process = Process.Start(startInfo);
            }
            catch(Exception ex)
            {
                // Launch failures go to the static exception manager rather than the
                // handled-exception service used by the toggle command.
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        #endregion
    }
}
