// Stand-in for a Visual Studio project (EnvDTE.Project, supplied by the IDE): a .csproj/.vbproj file on disk,
// its items the files it compiles. Only the members the packages call.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using EnvDTE;

namespace VisualStudio.StandIn
{
    public class StandInProject : Project
    {
        private readonly StandInDte dte;
        private StandInVSProject vsProject;
        private StandInProperties properties;

        internal StandInProject(StandInDte dte, string name, string fullName, string uniqueName)
        {
            this.dte = dte;
            Name = name;
            FullName = Path.GetFullPath(fullName);
            UniqueName = uniqueName;
            Files = new StandInProjectItems(dte, this);
            string directory = Path.GetDirectoryName(FullName);
            string extension = FullName.EndsWith(".vbproj", StringComparison.OrdinalIgnoreCase) ? "*.vb" : "*.cs";
            Document = XDocument.Load(FullName);
            var compiled = Document.Descendants().Where(e => e.Name.LocalName == "Compile")
                .Select(e => (string)e.Attribute("Include")).Where(i => i != null).ToList();
            if (compiled.Count == 0)
            {
                // An SDK-style project compiles the files beside it and below.
                compiled = Directory.GetFiles(directory, extension, SearchOption.AllDirectories)
                    .Select(f => f.Substring(directory.Length + 1)).ToList();
            }
            foreach (string file in compiled)
            {
                string path = Path.Combine(directory, file.Replace('\\', Path.DirectorySeparatorChar));
                Files.Items.Add(new StandInProjectItem(dte, this, path));
            }
        }

        public string Name { get; set; }

        public string FullName { get; private set; }

        public string FileName { get { return FullName; } }

        /// <summary>The project file as read when the project was opened (the IDE reads it once, on load).</summary>
        internal XDocument Document { get; private set; }

        public string UniqueName { get; private set; }

        /// <summary>The IDE's project kind: a C# or a VB project.</summary>
        public string Kind
        {
            get
            {
                return FullName.EndsWith(".vbproj", StringComparison.OrdinalIgnoreCase)
                    ? "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}" : "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
            }
        }

        public DTE DTE { get { return dte; } }

        public Projects Collection { get { return dte.Solution.Projects; } }

        internal StandInProjectItems Files { get; private set; }

        public ProjectItems ProjectItems { get { return Files; } }

        /// <summary>The project's language object (VSLangProj.VSProject).</summary>
        public object Object { get { return vsProject ?? (vsProject = new StandInVSProject(this)); } }

        public CodeModel CodeModel { get { return new StandInCodeModel(this); } }

        /// <summary>The project's properties the packages read, as the IDE reports them from the project file (an
        /// absent AssemblyName or RootNamespace is the project file's name; DefaultNamespace is the root namespace;
        /// FullPath the project's folder); settable, the value kept in memory (the IDE writes it on save; the file here
        /// is not changed).</summary>
        public Properties Properties
        {
            get
            {
                if (properties == null)
                {
                    Func<string, string, string> value = (name, absent) => Document.Descendants()
                        .Where(e => e.Name.LocalName == name && e.Parent.Name.LocalName == "PropertyGroup")
                        .Select(e => e.Value.Trim()).FirstOrDefault() ?? absent;
                    string rootNamespace = value("RootNamespace", Path.GetFileNameWithoutExtension(FullName));
                    properties = new StandInProperties(dte, this, new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "FullPath", Path.GetDirectoryName(FullName) + Path.DirectorySeparatorChar },
                        { "AssemblyName", value("AssemblyName", Path.GetFileNameWithoutExtension(FullName)) },
                        { "RootNamespace", rootNamespace },
                        { "DefaultNamespace", rootNamespace },
                        { "SignAssembly", string.Equals(value("SignAssembly", "false"), "true", StringComparison.OrdinalIgnoreCase) },
                        { "AssemblyOriginatorKeyFile", value("AssemblyOriginatorKeyFile", string.Empty) },
                    }, true);
                }
                return properties;
            }
        }

        public void Save(string FileName)
        {
        }

        // The interfaces' members: those above forward there, the rest are not called by the packages.
        string EnvDTE.Project.Name { get { return Name; } set { Name = value; } }
        string EnvDTE.Project.FileName { get { return FileName; } }
        bool EnvDTE.Project.IsDirty { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        EnvDTE.Projects EnvDTE.Project.Collection { get { return Collection; } }
        void EnvDTE.Project.SaveAs(string NewFileName) { throw new NotImplementedException(); }
        EnvDTE.DTE EnvDTE.Project.DTE { get { return DTE; } }
        string EnvDTE.Project.Kind { get { return Kind; } }
        EnvDTE.ProjectItems EnvDTE.Project.ProjectItems { get { return ProjectItems; } }
        EnvDTE.Properties EnvDTE.Project.Properties { get { return Properties; } }
        string EnvDTE.Project.UniqueName { get { return UniqueName; } }
        object EnvDTE.Project.Object { get { return Object; } }
        object EnvDTE.Project.get_Extender(string ExtenderName) { throw new NotImplementedException(); }
        object EnvDTE.Project.ExtenderNames { get { throw new NotImplementedException(); } }
        string EnvDTE.Project.ExtenderCATID { get { throw new NotImplementedException(); } }
        string EnvDTE.Project.FullName { get { return FullName; } }
        bool EnvDTE.Project.Saved { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        EnvDTE.ConfigurationManager EnvDTE.Project.ConfigurationManager { get { throw new NotImplementedException(); } }
        EnvDTE.Globals EnvDTE.Project.Globals { get { throw new NotImplementedException(); } }
        void EnvDTE.Project.Save(string FileName) { Save(FileName); }
        EnvDTE.ProjectItem EnvDTE.Project.ParentProjectItem { get { throw new NotImplementedException(); } }
        EnvDTE.CodeModel EnvDTE.Project.CodeModel { get { return CodeModel; } }
        void EnvDTE.Project.Delete() { throw new NotImplementedException(); }
    }
}
