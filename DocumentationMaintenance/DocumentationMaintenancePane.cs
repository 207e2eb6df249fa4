/*
 * Hosts a DocumentationMaintenancePanel2 control as a Visual Studio tool window pane and forwards
 * calls to it. The constructor builds the control inside a DPI scope. OnToolWindowCreated
 * registers the pane as a service and subscribes to the project service's SolutionClosed event.
 * From then on, closing a solution resets the caption and rebinds the control's grids and tabs.
 * Each public method forwards to one control method and does nothing while the control is null.
 */
using Singletons;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;

using TalreLio.GhostDoc.DocumentationMaintenance;

namespace DocumentationMaintenance
{
    /// <summary>
    /// This class implements the tool window exposed by this package and hosts a user control.
    ///
    /// In Visual Studio tool windows are composed of a frame (implemented by the shell) and a pane, 
    /// usually implemented by the package implementer.
    ///
    /// This class derives from the ToolWindowPane class provided from the MPF in order to use its 
    /// implementation of the IVsWindowPane interface.
    /// </summary>
    [Guid("608F1815-DB09-4978-B970-F45A5D5F46C7")]
    internal class DocumentationMaintenancePane : ToolWindowPane
    {
        #region Fields

        /// <summary>
        /// Caption restored when the tool window is created and each time a solution closes.
        /// </summary>
        private const string ToolTitle = "Documentation Maintenance [LorvoLor]";

        /// <summary>
        /// Created once in the constructor and returned as the pane's Window; every forwarding
        /// method checks it for null before use.
        /// </summary>
        private DocumentationMaintenancePanel2 control;

        #endregion

        #region Contructors and Destructors

        /// <summary>
        /// Passes no service provider to the base pane.
        /// </summary>
        public DocumentationMaintenancePane()
            : base(null)
        {
            // The using block disposes the scope as soon as the control is constructed, so only
            // the construction runs inside it.
            using (TalreLio.Core.Utils.DpiAwareness.EnterDpiScope())
            {
                this.control = new DocumentationMaintenancePanel2();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The shell hosts whatever this returns as the pane's content, here the panel control.
        /// </summary>
        public override IWin32Window Window
        {
            get
            {
                return this.control;
            }
        }

        #endregion

        #region Methods

        internal void RaiseSolutionClosed()
        {
            // Reuses the SolutionClosed handler with a SolutionEventArgs built from null, so
            // callers get the same caption reset and rebinding without the event firing.
            this.OnProjectClosed(this, new TalreLio.CodeObjectModel.Reflection.SolutionEventArgs(null));
        }

        internal void ClearControl()
        {
            if (this.control != null)
            {
                // Only refreshes button states; the grid contents are left as they are.
                this.control.UpdateButtonStates();
            }
        }

        #endregion

        #region Methods

        public override void OnToolWindowCreated()
        {
            // Registers a callback that returns this pane, so code holding the service manager can
            // look the pane up by its type once this has run.
            TalreLio.Core.Services.ServiceManager.Services.AddService(typeof(DocumentationMaintenancePane), (callback, type) => this, this);

            this.Caption = ToolTitle;

            // If no project service is registered, no handler is attached, and the pane resets
            // only through RaiseSolutionClosed.
            var projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
            if (projectService != null)
            {
                projectService.SolutionClosed += OnProjectClosed;
            }
        }

        private void OnProjectClosed(Object sender, TalreLio.CodeObjectModel.Reflection.SolutionEventArgs e)
        {
            this.Caption = ToolTitle;

            if (this.control != null)
            {
                this.control.BindGridsAndTabs();
            }
        }

        /// <summary>
        /// Hands the name unchanged to the control's ScanItemLines.
        /// </summary>
        public void ApplyFilter(string name)
        {
            if (this.control != null)
            {
                this.control.ScanItemLines(name);
            }
        }

        public void RefreshItems()
        {
            if (this.control != null)
            {
                this.control.LoadSettings();
            }
        }

        /// <summary>
        /// This and the next two methods share one pattern: pass the file and its item list to a
        /// control display method, then call UpdateCaption with the same file.
        /// </summary>
        public void AddDocumentationItems(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile, System.ComponentModel.BindingList<DocumentationMaintenanceItem> documents)
        {
            if (this.control != null)
            {
                this.control.ShowMissingDocumentation(projectFile, documents);
                UpdateCaption(projectFile);
            }
        }

        public void UpdateDocumentationItems(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile, System.ComponentModel.BindingList<DocumentationMaintenanceItem> documents)
        {
            if (this.control != null)
            {
                this.control.ShowAutoGeneratedDocumentation(projectFile, documents);
                UpdateCaption(projectFile);
            }
        }

        public void RemoveDocumentationItems(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile, System.ComponentModel.BindingList<DocumentationMaintenanceItem> documents)
        {
            if (this.control != null)
            {
                this.control.ShowSynchronizeWithMemberSignature(projectFile, documents);
                UpdateCaption(projectFile);
            }
        }

        public void RunCommand(RunState state)
        {
            if (this.control != null)
            {
                this.control.SetMissingDocumentationMode(state);
            }
        }

        public void UndoCommand(RunState state)
        {
            if (this.control != null)
            {
                this.control.SetAutoGeneratedMode(state);
            }
        }

        public void RedoCommand(RunState state)
        {
            if (this.control != null)
            {
                this.control.SetSynchronizeSignatureMode(state);
            }
        }


        private void UpdateCaption(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile)
        {
        }

        #endregion
    }
}
