/*
 * Reads values from a Visual Studio solution through IVsSolution. Each of the three typed getters
 * fetches one fixed property id. If the returned HRESULT is a failure, it is logged through the
 * IHandledExceptionService found in ServiceManager, and the getter then casts the returned object
 * to its type. GetSolutionProjectNames walks the solution's project hierarchies one at a time and
 * turns each into an EnvDTE Project to collect its name. Any exception during that walk is logged,
 * and the names gathered so far are still returned.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.IO;
using Microsoft.VisualStudio.Shell.Interop;
using System.Runtime.InteropServices;
using EnvDTE;
using Microsoft.VisualStudio;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Singletons
{
    internal class SolutionQueries
    {
        /// <summary>
        /// Property ids passed to IVsSolution.GetProperty, and each typed getter reads exactly one
        /// of them.
        /// </summary>
        private const int IntPropertyId = -8006;
        private const int BoolPropertyId = -8005;
        private const int StringPropertyId = -8003;

        private SolutionQueries()
        {
        }

        public static int GetSolutionIntProperty(IVsSolution vsSolution)
        {
            object obj;
            var hr = vsSolution.GetProperty(IntPropertyId, out obj);
            // ThrowOnFailure turns a failing HRESULT into an exception that is logged here rather
            // than passed to the caller, so the cast below runs in either case.
            try
            {
                ErrorHandler.ThrowOnFailure(hr);
            }
            catch (Exception ex)
            {
                ((IHandledExceptionService) ServiceManager.Services.GetService(typeof (IHandledExceptionService))).LogExceptionHandler(ex);
            }
            return (int) obj;
        }

        public static bool GetSolutionBoolProperty(IVsSolution vsSolution)
        {
            object obj;
            var hr = vsSolution.GetProperty(BoolPropertyId, out obj);
            try
            {
                ErrorHandler.ThrowOnFailure(hr);
            }
            catch (Exception ex)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
            }
            return (bool)obj;
        }

        public static string GetSolutionStringProperty(IVsSolution vsSolution)
        {
            object obj2;
            var hr = vsSolution.GetProperty(StringPropertyId, out obj2);
            try
            {
                ErrorHandler.ThrowOnFailure(hr);
            }
            catch (Exception ex)
            {
                ((IHandledExceptionService) ServiceManager.Services.GetService(typeof (IHandledExceptionService))).LogExceptionHandler(ex);
            }
            return (string) obj2;
        }

        public static string[] GetSolutionProjectNames(IVsSolution vsSolution)
        {
            var collection = new Collection<string>();

            try
            {
                var pUID = Guid.Empty;

                IEnumHierarchies ppEnum;
                var hr = vsSolution.GetProjectEnum(27u, ref pUID, out ppEnum);

                // The enumerator is checked because it can be null, in which case an empty array
                // is returned.
                if (ppEnum != null)
                {
                    uint fetched;
                    var rgelt = new IVsHierarchy[1];

                    // Next returns 0 while it has fetched one hierarchy into rgelt, and the loop
                    // stops on any other result.
                    while (ppEnum.Next(1u, rgelt, out fetched) == 0)
                    {
                        object pvar;
                        // The root item's extensibility object is read, and a hierarchy whose
                        // object is not a Project is skipped.
                        hr = rgelt[0].GetProperty((uint)VSConstants.VSITEMID.Root, (int)__VSHPROPID.VSHPROPID_ExtObject, out pvar);
                        var prj = pvar as Project;
                        if (prj != null)
                        {
                            // A rooted path is reduced to its file name, so
                            // "C:\src\App\App.csproj" gives "App.csproj"; other values are kept
                            // unchanged.
                            if (Path.IsPathRooted(prj.FullName))
                            {
                                collection.Add(Path.GetFileName(prj.FullName));
                            }
                            else
                            {
                                collection.Add(prj.FullName);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logging here keeps the names collected before the exception.
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("GetSolutionProjectNames: ", ex);
            }
            
            // The array matches the collection's size, so it is empty when no project was found.
            var array = new string[collection.Count];
            collection.CopyTo(array, 0);
            return array;
        }
    }
}
