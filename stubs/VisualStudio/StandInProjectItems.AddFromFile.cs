// Stand-in for a Visual Studio project's items (EnvDTE.ProjectItems.AddFromFile, supplied by the IDE): a file on
// disk added to the stand-in project's items (the project file on disk is not changed).
using System.IO;
using EnvDTE;

namespace VisualStudio.StandIn
{
    public partial class StandInProjectItems
    {
        /// <summary>Adds the file as an item of the project (or gives its item when it has one already).</summary>
        public ProjectItem AddFromFile(string FileName)
        {
            string fullName = Path.GetFullPath(FileName);
            StandInProjectItem item = Items.Find(i => string.Equals(i.FullName, fullName, System.StringComparison.OrdinalIgnoreCase));
            if (item == null)
            {
                item = new StandInProjectItem(dte, (StandInProject)ContainingProject, fullName);
                Items.Add(item);
            }
            return item;
        }
    }
}
