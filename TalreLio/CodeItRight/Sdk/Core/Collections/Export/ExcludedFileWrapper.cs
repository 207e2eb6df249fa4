/*
 * Describes one excluded file for XML export: its name, the project name, the parse setting and
 * the exclusion note. The name is made relative to its project's base directory when that project
 * can be found. The parameterless constructor is there for XmlSerializer, which needs it when
 * reading.
 */
using System.Xml.Serialization;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Sdk.Core.Collections.Export
{
    public sealed class ExcludedFileWrapper
    {
        [XmlAttribute("name")]
        public string Name;

        [XmlAttribute("project")]
        public string Project;

        [XmlAttribute("parse")]
        public string Parse;

        [XmlElement("Note")]
        public ExclusionNote Note;

        public ExcludedFileWrapper()
        {
        }

        public ExcludedFileWrapper(FileCollection.FileItem file)
        {
            Name = GetRelativeFileName(file.Project, file.FileName);
            Project = file.Project;
            Parse = file.Parse;
            Note = new ExclusionNote(file._note);
        }

        /// <summary>
        /// Returns the name unchanged when no solution is open or no project has the given name.
        /// Otherwise the name is made relative to that project's base directory.
        /// </summary>
        static string GetRelativeFileName(string projectName, string fileName)
        {
            string str = fileName;
            IProjectService service = (IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IProjectService));
            if ((service.CurrentOpenSolution != null))
            {
                IProject current = service.CurrentOpenSolution.GetProjectByProjectName(projectName);
                if ((current != null))
                {
                    string baseDirectory = current.BaseDirectory;
                    str = FileUtilityService.AbsoluteToRelativePath(baseDirectory, fileName);
                }
            }
            return str;
        }
    }
}
