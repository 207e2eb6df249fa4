/*
 * Hosts a Visual Studio tool window pane whose content is a DocumentationMaintenanceView, created
 * once in the constructor and returned as the pane's window. Most public methods forward to the
 * view and do nothing when the view is null; the add, remove and update methods also call
 * OnItemsChanged afterwards. Solution close reaches OnSolutionClosed through the project service
 * event after SubscribeToSolutionEvents, or directly through RaiseSolutionClosed. Both paths pass
 * the window and its title to Holder0342, then notify the view.
 */
#region # using Directives #

using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc.DocumentationMaintenance;
using TalreLio.CodeObjectModel.Reflection;

#endregion

namespace Singletons
{
    [System.Runtime.InteropServices.GuidAttribute("608F1815-DB09-4978-B970-F45A5D5F46C7")]
    internal class DocumentationMaintenanceToolWindow : ToolWindowPane, IVsDpiAware
    {
        /// <summary>
        /// Passed to Holder0342 both on window creation and on every solution close.
        /// </summary>
        private const string ToolWindowTitle =
            "Documentation Maintenance [GhostDoc]";

        /// <summary>
        /// Assigned only in the constructor, yet every forwarding member checks it for null first.
        /// </summary>
        private DocumentationMaintenanceView view;

        public DocumentationMaintenanceToolWindow()
            : base(null)
        {
            // Only the view's construction runs inside the DPI scope, which is disposed as soon as
            // the view exists.
            using (DpiAwareness.EnterDpiScope())
            {
                this.view =
                    new DocumentationMaintenanceView();
            }
        }

        public override IWin32Window Window
        {
            // A direct cast, so a view lacking IWin32Window throws InvalidCastException instead of
            // yielding null.
            get { return (IWin32Window) view; }
        }

        /// <summary>
        /// Runs the same handler as the project service event, with this window as sender and event
        /// args built from null.
        /// </summary>
        internal void RaiseSolutionClosed()
        {
            OnSolutionClosed(this,
                new SolutionEventArgs(null));
        }

        internal void ReloadView()
        {
            if (this.view != null)
            {
                this.view.c2f4e7e551d01d2f938a8bb71e807b469();
            }
        }

        /// <summary>
        /// Registers the pane with ToolWindowRegistrar first, then passes it with the title to
        /// Holder0342.
        /// </summary>
        public override void OnToolWindowCreated()
        {
            ToolWindowRegistrar.c9495450a44f85fef6ae7cb241984a67a(this);
            Holder0342.c9495450a44f85fef6ae7cb241984a67a(this,
                ToolWindowTitle);
        }

        public uint Mode
        {
            // A fixed value; nothing in this class reads it.
            get { return 3u; }
        }

        /// <summary>
        /// Each call adds one more subscription, so two calls run OnSolutionClosed twice per close.
        /// </summary>
        public void SubscribeToSolutionEvents()
        {
            (ServiceManager.Services.GetService(
                typeof(IProjectService)) as IProjectService).SolutionClosed +=
                    new TalreLio.CodeObjectModel.Reflection.SolutionEventHandler(OnSolutionClosed);
        }

        private void OnSolutionClosed(object obj, SolutionEventArgs e)
        {
            Holder0342.c9495450a44f85fef6ae7cb241984a67a(this,
                ToolWindowTitle);

            if (this.view != null)
            {
                this.view.c063241da28de13563674d3d6ec94a8fe();
            }
        }

        public void SetStatusText(string filePath)
        {
            if (this.view != null)
            {
                this.view.
                    c925c9b3d8755e00eecf16d853c64325f(filePath);
            }
        }

        public void SaveChanges()
        {
            if (this.view != null)
            {
                this.view.c06113b46c92019eb94c77dd3dfae7fe8();
            }
        }
            
        /// <summary>
        /// The view is updated before OnItemsChanged, which runs only when the view exists.
        /// </summary>
        public void AddItems(IProjectFile projectFile,
            BindingList<DocumentationMaintenanceItem> items)
        {
            if (this.view != null)
            {
                this.view.c0322aa526bb4a728cdbdf4f95e51f5b5(projectFile, items);

                OnItemsChanged(projectFile);
            }
        }
        
        public void RemoveItems(IProjectFile projectFile,
            BindingList<DocumentationMaintenanceItem> items)
        {
            if (this.view != null)
            {
                this.view.cd96e990cf47df6e9a35627d366a050b0(projectFile, items);

                OnItemsChanged(projectFile);
            }
        }

        public void UpdateItems(IProjectFile projectFile,
            BindingList<DocumentationMaintenanceItem> items)
        {
            if (this.view != null)
            {
                this.view.c2b19aaad3d3d0c6f5fbe33ff77555b3a(projectFile, items);

                OnItemsChanged(projectFile);
            }
        }

        public void ProcessSelection(RunState solutionItem)
        {
            if (this.view != null)
            {
                this.view.c67f642ae88de151a11d738527bd53bcb(solutionItem);
            }
        }

        public void ExpandSelection(RunState solutionItem)
        {
            if (this.view != null)
            {
                this.view.cc99f7d034aeeaea6a22a8dadd25ebe36(solutionItem);
            }
        }

        public void CollapseSelection(RunState solutionItem)
        {
            if (this.view != null)
            {
                this.view.ca2937d1e044052caa5dfba4ac5ddaff9(solutionItem);
            }
        }

        private void OnItemsChanged(IProjectFile projectFile)
        {
        }
    }
}
