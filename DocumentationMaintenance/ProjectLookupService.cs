/*
 * Finds projects and documents inside a solution object by reading its properties through
 * reflection-based accessors, and logs how many projects a loaded solution holds. The private
 * openSolution field holds the object whose current-solution property GetOpenSolution and
 * ReportSolutionLoad read, but only while that field is non-null; ResetOpenSolution clears it.
 * Both lookups walk a reflected, non-generic collection and return the first element whose name or
 * file path matches ignoring case, or null when nothing matches.
 */
using System;
using System.Collections;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace DocumentationMaintenance
{
    internal class ProjectLookupService : ProjectService 
    {
        /// <summary>
        /// Object whose current-solution property is read by reflection; while it is null,
        /// GetOpenSolution returns null and ReportSolutionLoad logs nothing.
        /// </summary>
        private object openSolution;

        public ProjectLookupService()
        {
        }

        public object GetOpenSolution()
        {
            // Guards the reflected read so a null target yields null instead of reading the
            // property.
            if (ReadOpenSolution() != null)
            {
                return WorkspaceAccess.CurrentSolutionProperty().GetValue(openSolution, null);
            }
            return null;
        }

        internal object ReadOpenSolution()
        {
            return openSolution;
        }

        internal object FindProjectByName(object solution, string projectName)
        {
            // The as-cast gives null when the reflected value is not enumerable, which skips the
            // loop and goes straight to the log-and-null path.
            IEnumerable projects = SolutionReflection.GetProjects().GetValue(solution, null) as IEnumerable;
            if (projects != null)
            {
                IEnumerator enumerator = projects.GetEnumerator();
                if (enumerator != null)
                {
                    while (enumerator.MoveNext())
                    {
                        object project = enumerator.Current;
                        string name = ProjectReflection.GetName().GetValue(project, null) as string;
                        if (!string.IsNullOrEmpty(name))
                        {
                            // Drops a parenthesised suffix before matching, e.g. "Core (unloaded)"
                            // becomes "Core"; the check is > 0, so a name that starts with "(" is
                            // kept whole.
                            if (name.IndexOf("(") > 0)
                            {
                                name = name.Substring(0, name.IndexOf("(")).Trim();
                            }
                        }
                        if (name != null && projectName != null)
                        {
                            // Comparing lengths first skips the culture-aware compare for most
                            // names; "core" still matches "Core".
                            if (name.Length == projectName.Length)
                            {
                                if (string.Compare(name, projectName, StringComparison.CurrentCultureIgnoreCase) == 0)
                                {
                                    return project;
                                }
                            }
                        }
                    }
                }
            }
            // Reached when projects is null, no name matches, or projectName is null; the message
            // is logged and the caller gets null.
            UnhandledExceptionManager.LogHandler(string.Format("ProjectService.GetProjectByName: cannot find the \"{0}\" project.", projectName));
            return null;
        }

        internal object FindProjectByUniqueName(object solution, string uniqueName)
        {
            // The passed object is read through the project accessor's documents property, and
            // each document's file path is compared with uniqueName ignoring case; unlike
            // FindProjectByName, a miss is not logged.
            IEnumerable documents = ProjectReflection.GetDocuments().GetValue(solution, null) as IEnumerable;
            if (documents != null)
            {
                IEnumerator enumerator = documents.GetEnumerator();
                if (enumerator != null)
                {
                    while (enumerator.MoveNext())
                    {
                        object document = enumerator.Current;
                        string filePath = DocumentReflection.GetFilePath().GetValue(document, null) as string;
                        if (filePath != null && uniqueName != null)
                        {
                            if (filePath.Length == uniqueName.Length)
                            {
                                if (string.Compare(filePath, uniqueName, StringComparison.CurrentCultureIgnoreCase) == 0)
                                {
                                    return document;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        internal void ReportSolutionLoad()
        {
            // Logs only when both the inherited CurrentOpenSolution and the openSolution field are
            // non-null; otherwise the method does nothing.
            if (CurrentOpenSolution != null)
            {
                if (ReadOpenSolution() != null)
                {
                    int projectCount = 0;
                    object solution = WorkspaceAccess.CurrentSolutionProperty().GetValue(openSolution, null);
                    if (solution != null)
                    {
                        object projectIds = SolutionReflection.GetProjectIds().GetValue(solution, null);
                        if (projectIds != null)
                        {
                            // Length is read by reflection and unboxed to int; if solution or
                            // projectIds is null the count stays 0 and the "no projects" message
                            // is logged.
                            projectCount = (int) ReflectionUtility.GetProperty("Length", projectIds);
                        }
                    }
                    if (projectCount > 0)
                    {
                        UnhandledExceptionManager.LogHandler("solution reload successfully. projects: " + projectCount);
                        return;
                    }
                    else
                    {
                        UnhandledExceptionManager.LogHandler("solution reload successfully. no projects.");
                    }
                }
            }
        }

        internal void ResetOpenSolution()
        {
            openSolution = null;
        }
    }
}
