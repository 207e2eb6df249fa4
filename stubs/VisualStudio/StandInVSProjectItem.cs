// Stand-in for a C# or VB project item's language object (VSLangProj.VSProjectItem, ProjectItem.Object in the IDE):
// the item and its project. Only the members the packages call.
using System;
using EnvDTE;

namespace VisualStudio.StandIn
{
    public class StandInVSProjectItem : VSLangProj.VSProjectItem
    {
        private readonly StandInProjectItem projectItem;

        internal StandInVSProjectItem(StandInProjectItem projectItem)
        {
            this.projectItem = projectItem;
        }

        public ProjectItem ProjectItem { get { return projectItem; } }

        public Project ContainingProject { get { return projectItem.ContainingProject; } }

        public DTE DTE { get { return projectItem.DTE; } }

        public void RunCustomTool()
        {
            throw new NotImplementedException();
        }
    }
}
