// Stand-in for Visual Studio's project list (EnvDTE.Projects, supplied by the IDE): the projects of the
// stand-in solution. Only the members the packages call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EnvDTE;

namespace VisualStudio.StandIn
{
    public class StandInProjects : Projects
    {
        private readonly StandInDte dte;
        internal readonly List<StandInProject> Items = new List<StandInProject>();

        internal StandInProjects(StandInDte dte)
        {
            this.dte = dte;
        }

        public DTE DTE { get { return dte; } }

        public DTE Parent { get { return dte; } }

        public int Count { get { return Items.Count; } }

        /// <summary>A project by its position (from 1) or by its name or unique name.</summary>
        public Project Item(object index)
        {
            if (index is int)
            {
                return Items[(int)index - 1];
            }
            return Items.FirstOrDefault(p => p.Name == (string)index || p.UniqueName == (string)index);
        }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        // The interfaces' members: those above forward there, the rest are not called by the packages.
        EnvDTE.Project EnvDTE.Projects.Item(object index) { return Item(index); }
        EnvDTE.DTE EnvDTE.Projects.Parent { get { return Parent; } }
        int EnvDTE.Projects.Count { get { return Count; } }
        System.Collections.IEnumerator EnvDTE.Projects.GetEnumerator() { return GetEnumerator(); }
        EnvDTE.DTE EnvDTE.Projects.DTE { get { return DTE; } }
        EnvDTE.Properties EnvDTE.Projects.Properties { get { throw new NotImplementedException(); } }
        string EnvDTE.Projects.Kind { get { throw new NotImplementedException(); } }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
