// Stand-in for a node of Solution Explorer's tree (EnvDTE.UIHierarchyItem, supplied by the IDE): the solution, a
// project or a project item it shows, by name. Only the members the packages call.
using System;
using System.IO;
using EnvDTE;

namespace VisualStudio.StandIn
{
    public class StandInUIHierarchyItem : UIHierarchyItem
    {
        private readonly StandInDte dte;

        internal StandInUIHierarchyItem(StandInDte dte, object node)
        {
            this.dte = dte;
            Object = node;
        }

        /// <summary>The automation object shown: a Solution, Project or ProjectItem.</summary>
        public object Object { get; private set; }

        public string Name
        {
            get
            {
                Solution solution = Object as Solution;
                if (solution != null)
                {
                    return Path.GetFileNameWithoutExtension(solution.FullName);
                }
                Project project = Object as Project;
                return project != null ? project.Name : ((ProjectItem)Object).Name;
            }
        }

        // The interfaces' members: those above forward there, the rest are not called by the packages.
        object EnvDTE.UIHierarchyItem.Object { get { return Object; } }
        string EnvDTE.UIHierarchyItem.Name { get { return Name; } }
        EnvDTE.DTE EnvDTE.UIHierarchyItem.DTE { get { return dte; } }
        EnvDTE.UIHierarchyItems EnvDTE.UIHierarchyItem.Collection { get { throw new NotImplementedException(); } }
        EnvDTE.UIHierarchyItems EnvDTE.UIHierarchyItem.UIHierarchyItems { get { throw new NotImplementedException(); } }
        bool EnvDTE.UIHierarchyItem.IsSelected { get { throw new NotImplementedException(); } }
        void EnvDTE.UIHierarchyItem.Select(EnvDTE.vsUISelectionType How) { throw new NotImplementedException(); }
    }
}
