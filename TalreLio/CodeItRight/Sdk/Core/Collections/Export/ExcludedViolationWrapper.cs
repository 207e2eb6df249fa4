/*
 * Describes one excluded violation for XML export, using the rule's type name, assembly name,
 * display fields and location. The file attribute starts as the rule's own file name. It is
 * replaced by the resolved file's full name when ResolveElementLocation finds one, then made
 * relative to the project's base directory through the open solution's project lookup.
 */
using System;
using System.Xml.Serialization;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Sdk.Core.Collections.Export
{
    public sealed class ExcludedViolationWrapper
    {
        /// <summary>
        /// Type name of the rule.
        /// </summary>
        [XmlAttribute("typeName")]
        public string TypeName;

        /// <summary>
        /// Name of the rule's assembly.
        /// </summary>
        [XmlAttribute("assemblyName")]
        public string AssemblyName;

        [XmlAttribute("name")]
        public string Name;

        [XmlAttribute("category")]
        public string Category;

        [XmlAttribute("severity")]
        public string Severity;

        [XmlAttribute("project")]
        public string Project;

        [XmlAttribute("file")]
        public string File;

        [XmlAttribute("item")]
        public string Item;
        
        [XmlAttribute("type")]
        public string Type;

        /// <summary>
        /// Simple structure for keeping user name and comments.
        /// </summary>
        [XmlElement("Note")]
        public ExclusionNote Note;

        public ExcludedViolationWrapper()
        {
        }

        /// <summary>
        /// Exceptions from ResolveElementLocation are not caught here and pass to the caller.
        /// </summary>
        public ExcludedViolationWrapper(IRule rule)
        {
            var t = rule.GetType();

            TypeName = t.FullName;
            AssemblyName = t.Assembly.FullName;

            Name = rule.Name;
            Category = rule.Category;
            // GetEnumName gives null for a value that matches no SeverityLevel member, and the
            // severity attribute is then omitted.
            Severity = typeof(SeverityLevel).GetEnumName((rule.Severity));
            Project = rule.Project;

            var fileName = rule.File;
            IProjectFileInfo file;
            IRegionInfo region;


            // Only the resolved file is used; the region output is ignored.
            rule.ResolveElementLocation(out file, out region);

            if (file != null)
            {
                fileName = file.FullName;
            }

            File = GetRelativeFileName(rule.Project, fileName);
            Item = rule.ItemName;
            Type = rule.ItemType;

            Note = new ExclusionNote(rule.ExclusionNote);
        }
        
        /// <summary>
        /// Uses the same lookup as ExcludedFileWrapper. With no open solution or no matching
        /// project the name comes back as given, so an absolute path stays absolute.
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
