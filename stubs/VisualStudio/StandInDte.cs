// Stand-in for Visual Studio's automation object (EnvDTE.DTE / EnvDTE80.DTE2, supplied by the IDE): the solution
// opened from a .sln file on disk, the open documents and the active one, the main window (never shown), Solution
// Explorer and its selection, and the undo context. Only the members the packages call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EnvDTE;
using EnvDTE80;

namespace VisualStudio.StandIn
{
    public partial class StandInDte : DTE2, Microsoft.VisualStudio.Shell.Interop.SDTE
    {
        private readonly StandInStatusBar statusBar = new StandInStatusBar();
        private readonly StandInSolution solution;
        private readonly StandInDocuments documents;
        private readonly StandInWindow mainWindow = new StandInWindow(null, vsWindowType.vsWindowTypeMainWindow);
        private readonly StandInUndoContext undoContext = new StandInUndoContext();
        private readonly StandInWindow solutionExplorer;
        private StandInDocument activeDocument;

        public StandInDte()
        {
            solution = new StandInSolution(this);
            documents = new StandInDocuments(this);
            solutionExplorer = new StandInWindow(EnvDTE.Constants.vsWindowKindSolutionExplorer, "Solution Explorer", new StandInUIHierarchy(this));
        }

        /// <summary>The version the stand-in answers as (Visual Studio 2017).</summary>
        public string Version { get { return "15.0"; } }

        public string Name { get { return "Visual Studio"; } }

        public string FullName { get { return Assembly.GetEntryAssembly() == null ? "devenv.exe" : Assembly.GetEntryAssembly().Location; } }

        public DTE DTE { get { return this; } }

        public DTE Application { get { return this; } }

        public Solution Solution { get { return solution; } }

        public Documents Documents { get { return documents; } }

        public Document ActiveDocument { get { return activeDocument; } }

        public Window ActiveWindow { get { return activeDocument == null ? mainWindow : activeDocument.ActiveWindow; } }

        public Window MainWindow { get { return mainWindow; } }

        public UndoContext UndoContext { get { return undoContext; } }

        /// <summary>The main window, Solution Explorer and the open documents' windows.</summary>
        public Windows Windows
        {
            get { return new StandInWindows(this, new Window[] { mainWindow, solutionExplorer }.Concat(documents.Items.Select(d => d.ActiveWindow))); }
        }

        /// <summary>The projects of the nodes selected in Solution Explorer (a project item's containing project); with none, the active document's project.</summary>
        public object ActiveSolutionProjects
        {
            get
            {
                var projects = new List<Project>();
                foreach (UIHierarchyItem item in (object[])((UIHierarchy)solutionExplorer.Object).SelectedItems)
                {
                    Project project = item.Object is ProjectItem ? ((ProjectItem)item.Object).ContainingProject : item.Object as Project;
                    if (project != null && !projects.Contains(project))
                    {
                        projects.Add(project);
                    }
                }
                if (projects.Count == 0 && activeDocument != null && activeDocument.ProjectItem != null)
                {
                    projects.Add(activeDocument.ProjectItem.ContainingProject);
                }
                return projects.Cast<object>().ToArray();
            }
        }

        /// <summary>The edition the stand-in answers as.</summary>
        public string Edition { get { return "Community"; } }

        internal void ActivateDocument(StandInDocument document)
        {
            activeDocument = document;
        }

        internal void CloseDocument(StandInDocument document)
        {
            documents.Items.Remove(document);
            if (activeDocument == document)
            {
                activeDocument = documents.Items.Count == 0 ? null : documents.Items[documents.Items.Count - 1];
            }
        }

        public void Quit()
        {
            documents.CloseAll(vsSaveChanges.vsSaveChangesNo);
            solution.Close(false);
        }

        // The interfaces' members: those above forward there, the rest are not called by the packages.
        string EnvDTE80.DTE2.Name { get { return Name; } }
        string EnvDTE80.DTE2.FileName { get { throw new NotImplementedException(); } }
        string EnvDTE80.DTE2.Version { get { return Version; } }
        object EnvDTE80.DTE2.CommandBars { get { throw new NotImplementedException(); } }
        EnvDTE.Windows EnvDTE80.DTE2.Windows { get { return Windows; } }
        EnvDTE.Events EnvDTE80.DTE2.Events { get { throw new NotImplementedException(); } }
        EnvDTE.AddIns EnvDTE80.DTE2.AddIns { get { throw new NotImplementedException(); } }
        EnvDTE.Window EnvDTE80.DTE2.MainWindow { get { return MainWindow; } }
        EnvDTE.Window EnvDTE80.DTE2.ActiveWindow { get { return ActiveWindow; } }
        void EnvDTE80.DTE2.Quit() { Quit(); }
        EnvDTE.vsDisplay EnvDTE80.DTE2.DisplayMode { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        EnvDTE.Solution EnvDTE80.DTE2.Solution { get { return Solution; } }
        EnvDTE.Commands EnvDTE80.DTE2.Commands { get { throw new NotImplementedException(); } }
        object EnvDTE80.DTE2.GetObject(string Name) { throw new NotImplementedException(); }
        EnvDTE.Properties EnvDTE80.DTE2.get_Properties(string Category, string Page) { return get_Properties(Category, Page); }
        EnvDTE.SelectedItems EnvDTE80.DTE2.SelectedItems { get { throw new NotImplementedException(); } }
        string EnvDTE80.DTE2.CommandLineArguments { get { throw new NotImplementedException(); } }
        EnvDTE.Window EnvDTE80.DTE2.OpenFile(string ViewKind, string FileName) { throw new NotImplementedException(); }
        bool EnvDTE80.DTE2.get_IsOpenFile(string ViewKind, string FileName) { throw new NotImplementedException(); }
        EnvDTE.DTE EnvDTE80.DTE2.DTE { get { return DTE; } }
        int EnvDTE80.DTE2.LocaleID { get { throw new NotImplementedException(); } }
        EnvDTE.WindowConfigurations EnvDTE80.DTE2.WindowConfigurations { get { throw new NotImplementedException(); } }
        EnvDTE.Documents EnvDTE80.DTE2.Documents { get { return Documents; } }
        EnvDTE.Document EnvDTE80.DTE2.ActiveDocument { get { return ActiveDocument; } }
        void EnvDTE80.DTE2.ExecuteCommand(string CommandName, string CommandArgs) { throw new NotImplementedException(); }
        EnvDTE.Globals EnvDTE80.DTE2.Globals { get { throw new NotImplementedException(); } }
        EnvDTE.StatusBar EnvDTE80.DTE2.StatusBar { get { return statusBar; } }
        string EnvDTE80.DTE2.FullName { get { return FullName; } }
        bool EnvDTE80.DTE2.UserControl { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        EnvDTE.ObjectExtenders EnvDTE80.DTE2.ObjectExtenders { get { throw new NotImplementedException(); } }
        EnvDTE.Find EnvDTE80.DTE2.Find { get { throw new NotImplementedException(); } }
        EnvDTE.vsIDEMode EnvDTE80.DTE2.Mode { get { throw new NotImplementedException(); } }
        EnvDTE.wizardResult EnvDTE80.DTE2.LaunchWizard(string VSZFile, ref object[] ContextParams) { return LaunchWizard(VSZFile, ref ContextParams); }
        EnvDTE.ItemOperations EnvDTE80.DTE2.ItemOperations { get { return ItemOperations; } }
        EnvDTE.UndoContext EnvDTE80.DTE2.UndoContext { get { return UndoContext; } }
        EnvDTE.Macros EnvDTE80.DTE2.Macros { get { throw new NotImplementedException(); } }
        object EnvDTE80.DTE2.ActiveSolutionProjects { get { return ActiveSolutionProjects; } }
        EnvDTE.DTE EnvDTE80.DTE2.MacrosIDE { get { throw new NotImplementedException(); } }
        string EnvDTE80.DTE2.RegistryRoot { get { throw new NotImplementedException(); } }
        EnvDTE.DTE EnvDTE80.DTE2.Application { get { return Application; } }
        EnvDTE.ContextAttributes EnvDTE80.DTE2.ContextAttributes { get { throw new NotImplementedException(); } }
        EnvDTE.SourceControl EnvDTE80.DTE2.SourceControl { get { throw new NotImplementedException(); } }
        bool EnvDTE80.DTE2.SuppressUI { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        EnvDTE.Debugger EnvDTE80.DTE2.Debugger { get { throw new NotImplementedException(); } }
        string EnvDTE80.DTE2.SatelliteDllPath(string Path, string Name) { throw new NotImplementedException(); }
        string EnvDTE80.DTE2.Edition { get { return Edition; } }
        EnvDTE80.ToolWindows EnvDTE80.DTE2.ToolWindows { get { throw new NotImplementedException(); } }
        uint EnvDTE80.DTE2.GetThemeColor(EnvDTE80.vsThemeColors Element) { throw new NotImplementedException(); }
        string EnvDTE.DTE.Name { get { return Name; } }
        string EnvDTE.DTE.FileName { get { throw new NotImplementedException(); } }
        string EnvDTE.DTE.Version { get { return Version; } }
        object EnvDTE.DTE.CommandBars { get { throw new NotImplementedException(); } }
        EnvDTE.Windows EnvDTE.DTE.Windows { get { return Windows; } }
        EnvDTE.Events EnvDTE.DTE.Events { get { throw new NotImplementedException(); } }
        EnvDTE.AddIns EnvDTE.DTE.AddIns { get { throw new NotImplementedException(); } }
        EnvDTE.Window EnvDTE.DTE.MainWindow { get { return MainWindow; } }
        EnvDTE.Window EnvDTE.DTE.ActiveWindow { get { return ActiveWindow; } }
        void EnvDTE.DTE.Quit() { Quit(); }
        EnvDTE.vsDisplay EnvDTE.DTE.DisplayMode { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        EnvDTE.Solution EnvDTE.DTE.Solution { get { return Solution; } }
        EnvDTE.Commands EnvDTE.DTE.Commands { get { throw new NotImplementedException(); } }
        object EnvDTE.DTE.GetObject(string Name) { throw new NotImplementedException(); }
        EnvDTE.Properties EnvDTE.DTE.get_Properties(string Category, string Page) { return get_Properties(Category, Page); }
        EnvDTE.SelectedItems EnvDTE.DTE.SelectedItems { get { throw new NotImplementedException(); } }
        string EnvDTE.DTE.CommandLineArguments { get { throw new NotImplementedException(); } }
        EnvDTE.Window EnvDTE.DTE.OpenFile(string ViewKind, string FileName) { throw new NotImplementedException(); }
        bool EnvDTE.DTE.get_IsOpenFile(string ViewKind, string FileName) { throw new NotImplementedException(); }
        EnvDTE.DTE EnvDTE.DTE.DTE { get { return DTE; } }
        int EnvDTE.DTE.LocaleID { get { throw new NotImplementedException(); } }
        EnvDTE.WindowConfigurations EnvDTE.DTE.WindowConfigurations { get { throw new NotImplementedException(); } }
        EnvDTE.Documents EnvDTE.DTE.Documents { get { return Documents; } }
        EnvDTE.Document EnvDTE.DTE.ActiveDocument { get { return ActiveDocument; } }
        void EnvDTE.DTE.ExecuteCommand(string CommandName, string CommandArgs) { throw new NotImplementedException(); }
        EnvDTE.Globals EnvDTE.DTE.Globals { get { throw new NotImplementedException(); } }
        EnvDTE.StatusBar EnvDTE.DTE.StatusBar { get { return statusBar; } }
        string EnvDTE.DTE.FullName { get { return FullName; } }
        bool EnvDTE.DTE.UserControl { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        EnvDTE.ObjectExtenders EnvDTE.DTE.ObjectExtenders { get { throw new NotImplementedException(); } }
        EnvDTE.Find EnvDTE.DTE.Find { get { throw new NotImplementedException(); } }
        EnvDTE.vsIDEMode EnvDTE.DTE.Mode { get { throw new NotImplementedException(); } }
        EnvDTE.wizardResult EnvDTE.DTE.LaunchWizard(string VSZFile, ref object[] ContextParams) { return LaunchWizard(VSZFile, ref ContextParams); }
        EnvDTE.ItemOperations EnvDTE.DTE.ItemOperations { get { return ItemOperations; } }
        EnvDTE.UndoContext EnvDTE.DTE.UndoContext { get { return UndoContext; } }
        EnvDTE.Macros EnvDTE.DTE.Macros { get { throw new NotImplementedException(); } }
        object EnvDTE.DTE.ActiveSolutionProjects { get { return ActiveSolutionProjects; } }
        EnvDTE.DTE EnvDTE.DTE.MacrosIDE { get { throw new NotImplementedException(); } }
        string EnvDTE.DTE.RegistryRoot { get { throw new NotImplementedException(); } }
        EnvDTE.DTE EnvDTE.DTE.Application { get { return Application; } }
        EnvDTE.ContextAttributes EnvDTE.DTE.ContextAttributes { get { throw new NotImplementedException(); } }
        EnvDTE.SourceControl EnvDTE.DTE.SourceControl { get { throw new NotImplementedException(); } }
        bool EnvDTE.DTE.SuppressUI { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        EnvDTE.Debugger EnvDTE.DTE.Debugger { get { throw new NotImplementedException(); } }
        string EnvDTE.DTE.SatelliteDllPath(string Path, string Name) { throw new NotImplementedException(); }
        string EnvDTE.DTE.Edition { get { return Edition; } }
    }
}
