/*
 * Builds a reflection namespace from a given name and, when supplied, registers one project in the
 * inherited project map under its name.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// This namespace is a virtual namespace.
    /// </summary>
    internal sealed class ProjectNamespace : ReflectionNamespace
    {
        public ProjectNamespace(string namespaceName, IProject project)
            : base()
        {
            FullyQualifiedNameValue = namespaceName;
            // A null project leaves the project map empty.
            if (project != null)
            {
                ProjectMap.Add(project.Name, project);
            }
        }
    }
}
