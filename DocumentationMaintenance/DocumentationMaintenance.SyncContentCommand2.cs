/*
 * Command that is enabled only when the host has an active document shown in a document-type
 * window, and that runs the generated-XML preview for it. Errors while checking state leave it
 * disabled, and errors while running are logged.
 */
using EnvDTE;
using System;
using System.Runtime.CompilerServices;
using TalreLio.Core.Wrappers;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.Core.ExceptionHandling;
namespace DocumentationMaintenance
{
    internal class SyncContentCommand2 : ActiveCodeDocument
    {
        public SyncContentCommand2()
        {
            commandId = 8224u;
        }
        #region QueryStatus() Method

        [SpecialName]
        public override OLECMDF CommandFlags()
        {
            if (ApplicationObject == null)
            {
                return OLECMDF.OLECMDF_SUPPORTED;
            }
            try
            {
                Document activeDocument = DTEWrapper.GetActiveDocument(ApplicationObject);
                if (activeDocument == null)
                {
                    return OLECMDF.OLECMDF_SUPPORTED;
                }
                // A tool window or a document with no active window keeps the command disabled,
                // even when a document is open.
                if (activeDocument.ActiveWindow == null || activeDocument.ActiveWindow.Type != vsWindowType.vsWindowTypeDocument)
                {
                    return OLECMDF.OLECMDF_SUPPORTED;
                }
            }
            catch (Exception)
            {
                // Any failure while reading the active document or its window leaves the command
                // listed but disabled.
                return OLECMDF.OLECMDF_SUPPORTED;
            }
            return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
        }
        #endregion

        #region Execute() Method

        #region Execute Method

        public override void HandleCommand(IntPtr a, IntPtr d)
        {
            try
            {
                ViewGeneratedXmlCommand viewCommand = new ViewGeneratedXmlCommand();
                // A fresh ViewGeneratedXmlCommand is created on each run and asked to preview with
                // both flags false.
                viewCommand.RunPreview(ApplicationObject, false, false);
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("SyncContentCommandImplementation -> Execute exception", ex);
            }
        }
        #endregion

        #endregion
    }
}
