/*
 * Wraps an IVsSolution with static helpers that read solution properties and list the solution's
 * projects. Three helpers call GetProperty with a fixed numeric id and pass the HRESULT to
 * ErrorHandler.ThrowOnFailure. They log any resulting exception through the
 * IHandledExceptionService from the service manager, then cast the returned object anyway.
 * GetSolutionProjectNames walks every project hierarchy, asks each root for its automation object
 * and collects file names. Its failures are logged, and the names gathered so far are returned.
 */
using System;
using System.Collections.ObjectModel;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace DocComments
{
    internal class SolutionQueries
    {
        #region  Private constructor 

        /// <summary>
        /// The private constructor blocks instances, since all members are static.
        /// </summary>
        private SolutionQueries()
        {}

        #endregion
        #region  Public methods 

        /// <summary>Returns an integer property of the solution.</summary>
        public static int GetSolutionIntProperty(IVsSolution solution)
        {
            object projectCount = null;

            // Logging a failure does not stop the method; the cast below still runs on whatever
            // the call returned.
            int hr = solution.GetProperty(-8006, out projectCount);
            try
            {
                Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(hr);
            }
            catch (Exception ex)
            {
                IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exceptionService.LogExceptionHandler(ex);
            }

            return (int)projectCount;
        }

        /// <summary>Returns if the current Visual Studio solution is open.</summary>
        public static bool IsSolutionOpen(IVsSolution solution)
        {
            // The initial false is replaced by whatever the out argument of GetProperty returns.
            object isSolutionOpen = false;

            int hr = solution.GetProperty(-8005, out isSolutionOpen);

            try
            {
                Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(hr);
            }
            catch (Exception ex)
            {
                IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exceptionService.LogExceptionHandler(ex);
            }

            // The unboxing cast needs the returned object to be a boxed bool.
            return (bool)isSolutionOpen;
        }

        /// <summary>Returns the solution file name.</summary>
        public static string GetSolutionFileName(IVsSolution solution)
        {
            object solutionUserOptions = null;

            int hr = solution.GetProperty(-8003, out solutionUserOptions);

            try
            {
                Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(hr);
            }
            catch (Exception ex)
            {
                IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exceptionService.LogExceptionHandler(ex);
            }

            // A cast of null to string yields null rather than throwing.
            return (string)solutionUserOptions;
        }

        /// <summary>Returns the string array of the solution project file names.</summary>
        public static string[] GetSolutionProjectNames(IVsSolution solution)
        {
            Collection<string> projNames = new Collection<string>();
            IEnumHierarchies projects = null;

            try
            {
                Guid empty = Guid.Empty;
                // EPF_ALLPROJECTS with an empty type guid asks for projects of any type. The
                // HRESULT is not checked, so a null enumerator simply produces an empty result.
                int hr = solution.GetProjectEnum((uint)__VSENUMPROJFLAGS.EPF_ALLPROJECTS, ref empty, out projects);

                if (projects != null)
                {
                    uint fetchedCount;
                    // A one-slot buffer is used because each Next call fetches a single hierarchy.
                    // The loop ends as soon as Next returns anything other than zero.
                    IVsHierarchy[] projList = new IVsHierarchy[1];
                    object context;

                    while (projects.Next(1, projList, out fetchedCount) == 0)
                    {
                        // Get the project automation object
                        int hrLocal = projList[0].GetProperty(VSConstants.VSITEMID_ROOT, (int)
                                                              __VSHPROPID.VSHPROPID_ExtObject,
                                                              out context);

                        // A hierarchy whose automation object is not a Project is skipped.
                        Project project = context as Project;
                        if (project != null)
                        {
                            if (System.IO.File.Exists(project.FullName))
                            {
                                projNames.Add(System.IO.Path.GetFileName(project.FullName));
                            }
                            else
                            {
                                projNames.Add(project.FullName);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the walk, but the names collected before it are still
                // returned.
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("GetSolutionProjectNames: ", ex);
            }
            // The result is copied into an array, which is empty but never null when no project is
            // found.
            string[] projectNames = new string[projNames.Count];
            projNames.CopyTo(projectNames, 0);

            return projectNames;
        }
        #endregion
    }
}
