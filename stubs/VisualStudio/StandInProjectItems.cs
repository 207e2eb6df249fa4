// Stand-in for a Visual Studio project's items (EnvDTE.ProjectItems, supplied by the IDE): the files a
// stand-in project compiles. Only the members the packages call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EnvDTE;

namespace VisualStudio.StandIn
{
    public partial class StandInProjectItems : ProjectItems
    {
        private readonly StandInDte dte;
        internal readonly List<StandInProjectItem> Items = new List<StandInProjectItem>();

        internal StandInProjectItems(StandInDte dte, Project project)
        {
            this.dte = dte;
            ContainingProject = project;
        }

        public DTE DTE { get { return dte; } }

        public object Parent { get { return ContainingProject; } }

        public Project ContainingProject { get; private set; }

        public string Kind { get { return "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}"; } }

        public int Count { get { return Items.Count; } }

        /// <summary>An item by its position (from 1) or by its file name.</summary>
        public ProjectItem Item(object index)
        {
            if (index is int)
            {
                return Items[(int)index - 1];
            }
            return Items.FirstOrDefault(i => string.Equals(i.Name, (string)index, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        // The interfaces' members: those above forward there, the rest are not called by the packages.
        EnvDTE.ProjectItem EnvDTE.ProjectItems.Item(object index) { return Item(index); }
        object EnvDTE.ProjectItems.Parent { get { return Parent; } }
        int EnvDTE.ProjectItems.Count { get { return Count; } }
        System.Collections.IEnumerator EnvDTE.ProjectItems.GetEnumerator() { return GetEnumerator(); }
        EnvDTE.DTE EnvDTE.ProjectItems.DTE { get { return DTE; } }
        string EnvDTE.ProjectItems.Kind { get { return Kind; } }
        EnvDTE.ProjectItem EnvDTE.ProjectItems.AddFromFile(string FileName) { return AddFromFile(FileName); }
        EnvDTE.ProjectItem EnvDTE.ProjectItems.AddFromTemplate(string FileName, string Name) { return AddFromTemplate(FileName, Name); }
        EnvDTE.ProjectItem EnvDTE.ProjectItems.AddFromDirectory(string Directory) { throw new NotImplementedException(); }
        EnvDTE.Project EnvDTE.ProjectItems.ContainingProject { get { return ContainingProject; } }
        EnvDTE.ProjectItem EnvDTE.ProjectItems.AddFolder(string Name, string Kind) { throw new NotImplementedException(); }
        EnvDTE.ProjectItem EnvDTE.ProjectItems.AddFromFileCopy(string FilePath) { throw new NotImplementedException(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
