// Stand-in for a Visual Studio project's items (EnvDTE.ProjectItems.AddFromTemplate, supplied by the IDE): the
// template file copied beside the project under the new item's name and added to the project's items (the project
// file on disk is not changed).
using System.IO;
using EnvDTE;

namespace VisualStudio.StandIn
{
    public partial class StandInProjectItems
    {
        /// <summary>Copies the template to the new item's file in the project's folder and adds it to the project.</summary>
        public ProjectItem AddFromTemplate(string FileName, string Name)
        {
            string target = Path.Combine(Path.GetDirectoryName(ContainingProject.FullName), Name);
            File.Copy(FileName, target);
            return AddFromFile(target);
        }
    }
}
