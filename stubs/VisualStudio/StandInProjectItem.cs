// Stand-in for a Visual Studio project item (EnvDTE.ProjectItem, supplied by the IDE): one file a stand-in
// project compiles, opened in the stand-in editor on request. Only the members the packages call.
using System;
using System.Collections.Generic;
using System.IO;
using EnvDTE;

namespace VisualStudio.StandIn
{
    public class StandInProjectItem : ProjectItem
    {
        private readonly StandInDte dte;
        private readonly StandInProject project;

        internal StandInProjectItem(StandInDte dte, StandInProject project, string fullName)
        {
            this.dte = dte;
            this.project = project;
            FullName = Path.GetFullPath(fullName);
        }

        internal string FullName { get; private set; }

        /// <summary>The file's name; set, the IDE renames the file (the project file on disk is not changed).</summary>
        public string Name
        {
            get { return Path.GetFileName(FullName); }
            set
            {
                string renamed = Path.Combine(Path.GetDirectoryName(FullName), value);
                File.Move(FullName, renamed);
                FullName = renamed;
            }
        }

        public DTE DTE { get { return dte; } }

        public Project ContainingProject { get { return project; } }

        public ProjectItems Collection { get { return project.ProjectItems; } }

        /// <summary>A physical file.</summary>
        public string Kind { get { return "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}"; } }

        public short FileCount { get { return 1; } }

        /// <summary>The item's properties: its FullPath.</summary>
        public Properties Properties
        {
            get { return new StandInProperties(dte, this, new Dictionary<string, object> { { "FullPath", FullName } }); }
        }

        /// <summary>The item's language object (VSLangProj.VSProjectItem).</summary>
        public object Object { get { return new StandInVSProjectItem(this); } }

        public string get_FileNames(short index)
        {
            return FullName;
        }

        /// <summary>The item's open document; null while it is not open.</summary>
        public Document Document { get { return dte.Documents.Item(FullName); } }

        public ProjectItems ProjectItems { get { return new StandInProjectItems(dte, project); } }

        public Project SubProject { get { return null; } }

        public bool Saved { get { return Document == null || Document.Saved; } set { } }

        public Window Open(string ViewKind)
        {
            return dte.Documents.Open(FullName, "Auto", false).ActiveWindow;
        }

        public void Save(string FileName)
        {
            if (Document != null)
            {
                Document.Save(FileName);
            }
        }

        // The interfaces' members: those above forward there, the rest are not called by the packages.
        bool EnvDTE.ProjectItem.IsDirty { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        string EnvDTE.ProjectItem.get_FileNames(short index) { return get_FileNames(index); }
        bool EnvDTE.ProjectItem.SaveAs(string NewFileName) { throw new NotImplementedException(); }
        short EnvDTE.ProjectItem.FileCount { get { return FileCount; } }
        string EnvDTE.ProjectItem.Name { get { return Name; } set { Name = value; } }
        EnvDTE.ProjectItems EnvDTE.ProjectItem.Collection { get { return Collection; } }
        EnvDTE.Properties EnvDTE.ProjectItem.Properties { get { return Properties; } }
        EnvDTE.DTE EnvDTE.ProjectItem.DTE { get { return DTE; } }
        string EnvDTE.ProjectItem.Kind { get { return Kind; } }
        EnvDTE.ProjectItems EnvDTE.ProjectItem.ProjectItems { get { return ProjectItems; } }
        bool EnvDTE.ProjectItem.get_IsOpen(string ViewKind) { throw new NotImplementedException(); }
        EnvDTE.Window EnvDTE.ProjectItem.Open(string ViewKind) { return Open(ViewKind); }
        void EnvDTE.ProjectItem.Remove() { throw new NotImplementedException(); }
        void EnvDTE.ProjectItem.ExpandView() { throw new NotImplementedException(); }
        object EnvDTE.ProjectItem.Object { get { return Object; } }
        object EnvDTE.ProjectItem.get_Extender(string ExtenderName) { throw new NotImplementedException(); }
        object EnvDTE.ProjectItem.ExtenderNames { get { throw new NotImplementedException(); } }
        string EnvDTE.ProjectItem.ExtenderCATID { get { throw new NotImplementedException(); } }
        bool EnvDTE.ProjectItem.Saved { get { return Saved; } set { Saved = value; } }
        EnvDTE.ConfigurationManager EnvDTE.ProjectItem.ConfigurationManager { get { throw new NotImplementedException(); } }
        EnvDTE.FileCodeModel EnvDTE.ProjectItem.FileCodeModel { get { return null; } }
        void EnvDTE.ProjectItem.Save(string FileName) { Save(FileName); }
        EnvDTE.Document EnvDTE.ProjectItem.Document { get { return Document; } }
        EnvDTE.Project EnvDTE.ProjectItem.SubProject { get { return SubProject; } }
        EnvDTE.Project EnvDTE.ProjectItem.ContainingProject { get { return ContainingProject; } }
        void EnvDTE.ProjectItem.Delete() { throw new NotImplementedException(); }
    }
}
