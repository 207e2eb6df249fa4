/*
 * Describes one excluded project for XML export as project and parse attributes, plus a Note
 * element copied from the project's note.
 */
using System.Xml.Serialization;

namespace TalreLio.CodeItRight.Sdk.Core.Collections.Export
{
    public sealed class ExcludedProjectWrapper
    {
        [XmlAttribute("project")]
        public string Project;

        [XmlAttribute("parse")]
        public string Parse;

        [XmlElement("Note")]
        public ExclusionNote Note;

        public ExcludedProjectWrapper()
        {
        }

        public ExcludedProjectWrapper(ProjectCollection.ProjectItem project)
        {
            Project = project._projectName;
            Parse = project.Parse;
            Note = new ExclusionNote(project._note);
        }
    }
}
