// Stand-in for Visual Studio's solution (EnvDTE.Solution, supplied by the IDE): opened from a .sln file on disk,
// its projects the .csproj/.vbproj files the solution lists. Only the members the packages call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using EnvDTE;

namespace VisualStudio.StandIn
{
    public class StandInSolution : Solution
    {
        private static readonly Regex ProjectLine = new Regex("^Project\\(\"[^\"]*\"\\)\\s*=\\s*\"([^\"]*)\"\\s*,\\s*\"([^\"]*)\"");
        private readonly StandInDte dte;
        private readonly StandInProjects projects;

        internal StandInSolution(StandInDte dte)
        {
            this.dte = dte;
            projects = new StandInProjects(dte);
            FullName = string.Empty;
        }

        public DTE DTE { get { return dte; } }

        public DTE Parent { get { return dte; } }

        public string FullName { get; private set; }

        public string FileName { get { return FullName; } }

        public bool IsOpen { get { return FullName.Length > 0; } }

        public Projects Projects { get { return projects; } }

        /// <summary>The solution's properties: its Name (the .sln file's base name).</summary>
        public Properties Properties
        {
            get { return new StandInProperties(dte, this, new Dictionary<string, object> { { "Name", Path.GetFileNameWithoutExtension(FullName) } }); }
        }

        public int Count { get { return projects.Count; } }

        public Project Item(object index)
        {
            return projects.Item(index);
        }

        public IEnumerator GetEnumerator()
        {
            return projects.GetEnumerator();
        }

        /// <summary>Reads the .sln file: every C# or VB project it lists becomes a project of the solution.</summary>
        public void Open(string FileName)
        {
            Close(false);
            FullName = Path.GetFullPath(FileName);
            string directory = Path.GetDirectoryName(FullName);
            foreach (string line in File.ReadAllLines(FullName))
            {
                Match match = ProjectLine.Match(line);
                string path = match.Success ? Path.Combine(directory, match.Groups[2].Value.Replace('\\', Path.DirectorySeparatorChar)) : null;
                if (path != null && (path.EndsWith(".csproj", StringComparison.OrdinalIgnoreCase) || path.EndsWith(".vbproj", StringComparison.OrdinalIgnoreCase)))
                {
                    projects.Items.Add(new StandInProject(dte, match.Groups[1].Value, path, match.Groups[2].Value));
                }
            }
        }

        /// <summary>
        /// New Project: the template project file is copied into the destination folder under the project's name, and the
        /// project is added to the solution (the .sln file on disk is not changed; Exclusive closes the open solution
        /// first) and selected in Solution Explorer.
        /// </summary>
        public Project AddFromTemplate(string FileName, string Destination, string ProjectName, bool Exclusive)
        {
            if (Exclusive)
            {
                Close(true);
            }
            Directory.CreateDirectory(Destination);
            string path = Path.Combine(Destination, ProjectName + Path.GetExtension(FileName));
            File.Copy(FileName, path);
            path = Path.GetFullPath(path);
            string directory = FullName.Length > 0 ? Path.GetDirectoryName(FullName) + Path.DirectorySeparatorChar : string.Empty;
            var project = new StandInProject(dte, ProjectName, path, directory.Length > 0 && path.StartsWith(directory) ? path.Substring(directory.Length) : path);
            projects.Items.Add(project);
            ((StandInUIHierarchy)dte.Windows.Item(EnvDTE.Constants.vsWindowKindSolutionExplorer).Object).Select(project);
            return project;
        }

        public void Close(bool SaveFirst)
        {
            if (SaveFirst)
            {
                dte.Documents.SaveAll();
            }
            projects.Items.Clear();
            FullName = string.Empty;
        }

        public ProjectItem FindProjectItem(string FileName)
        {
            string fullName = Path.GetFullPath(FileName);
            return projects.Items.SelectMany(p => p.Files.Items)
                .FirstOrDefault(i => string.Equals(i.FullName, fullName, StringComparison.OrdinalIgnoreCase));
        }

        // The interfaces' members: those above forward there, the rest are not called by the packages.
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
        EnvDTE.Project EnvDTE._Solution.Item(object index) { return Item(index); }
        System.Collections.IEnumerator EnvDTE._Solution.GetEnumerator() { return GetEnumerator(); }
        EnvDTE.DTE EnvDTE._Solution.DTE { get { return DTE; } }
        EnvDTE.DTE EnvDTE._Solution.Parent { get { return Parent; } }
        int EnvDTE._Solution.Count { get { return Count; } }
        string EnvDTE._Solution.FileName { get { return FileName; } }
        void EnvDTE._Solution.SaveAs(string FileName) { throw new NotImplementedException(); }
        EnvDTE.Project EnvDTE._Solution.AddFromTemplate(string FileName, string Destination, string ProjectName, bool Exclusive) { return AddFromTemplate(FileName, Destination, ProjectName, Exclusive); }
        EnvDTE.Project EnvDTE._Solution.AddFromFile(string FileName, bool Exclusive) { throw new NotImplementedException(); }
        void EnvDTE._Solution.Open(string FileName) { Open(FileName); }
        void EnvDTE._Solution.Close(bool SaveFirst) { Close(SaveFirst); }
        EnvDTE.Properties EnvDTE._Solution.Properties { get { return Properties; } }
        bool EnvDTE._Solution.IsDirty { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        void EnvDTE._Solution.Remove(EnvDTE.Project proj) { throw new NotImplementedException(); }
        string EnvDTE._Solution.get_TemplatePath(string ProjectType) { throw new NotImplementedException(); }
        string EnvDTE._Solution.FullName { get { return FullName; } }
        bool EnvDTE._Solution.Saved { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        EnvDTE.Globals EnvDTE._Solution.Globals { get { throw new NotImplementedException(); } }
        EnvDTE.AddIns EnvDTE._Solution.AddIns { get { throw new NotImplementedException(); } }
        object EnvDTE._Solution.get_Extender(string ExtenderName) { throw new NotImplementedException(); }
        object EnvDTE._Solution.ExtenderNames { get { throw new NotImplementedException(); } }
        string EnvDTE._Solution.ExtenderCATID { get { throw new NotImplementedException(); } }
        bool EnvDTE._Solution.IsOpen { get { return IsOpen; } }
        EnvDTE.SolutionBuild EnvDTE._Solution.SolutionBuild { get { throw new NotImplementedException(); } }
        void EnvDTE._Solution.Create(string Destination, string Name) { throw new NotImplementedException(); }
        EnvDTE.Projects EnvDTE._Solution.Projects { get { return Projects; } }
        EnvDTE.ProjectItem EnvDTE._Solution.FindProjectItem(string FileName) { return FindProjectItem(FileName); }
        string EnvDTE._Solution.ProjectItemsTemplatePath(string ProjectKind) { throw new NotImplementedException(); }
    }
}
