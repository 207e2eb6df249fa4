/*
 * Holds helpers nested in SolutionAnalyzer. AnalysisContext.GetFilesByActiveDocument walks the
 * documents open in the IDE and maps each one shown in a window to project files through
 * IProjectService. UiInvoker passes a refresh of the RunningDocumentWatcher to a user-interface
 * invoker service. Generic delegate types for selection, mapping and value providers are also
 * declared here.
 */
using System;
using System.Collections.Generic;

using EnvDTE;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.ExceptionHandling;

namespace Singletons
{
    /// <summary>
    /// AnalyzeService.
    /// </summary>
    internal sealed partial class SolutionAnalyzer : AbstractService, IAnalyzeService
    {
        internal sealed partial class AnalysisContext
        {
            /// <summary>
            /// Collects project files for every open document that has a window, not just the
            /// active one; the active document only acts as a gate, so nothing is collected when
            /// there is none. The result is an empty list when the ambience service is missing.
            /// </summary>
            private List<IProjectFile> GetFilesByActiveDocument()
            {
                var result = new List<IProjectFile>();
                var ambienceac = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                if (ambienceac != null)
                {
                    try
                    {
                        if (ambienceac.ApplicationObject.ActiveDocument != null)
                        {
                            // An exception while enumerating the document collection is caught
                            // here, so the method returns the files gathered up to that point.
                            try
                            {
                                var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                                if (ambienceac.ApplicationObject.Documents != null)
                                {
                                    foreach (Document doc in ambienceac.ApplicationObject.Documents)
                                    {
                                        // The per-document try means a document that throws is
                                        // skipped and the scan carries on with the rest.
                                        try
                                        {
                                            var fileName = doc.FullName;
                                            // Documents that are loaded but not shown in any
                                            // window are left out.
                                            if (doc.Windows == null)
                                            {
                                                continue;
                                            }

                                            if (doc.Windows.Count <= 0)
                                            {
                                                continue;
                                            }

                                            if (string.IsNullOrEmpty(fileName))
                                            {
                                                continue;
                                            }

                                            // Only names that IProjectService accepts are mapped,
                                            // and every entry it returns for the name is appended.
                                            if (projectService.IsSupportedProjectFile(fileName))
                                            {
                                                var files = projectService.GetProjectFilesByFileName(fileName);
                                                if (files != null)
                                                {
                                                    result.AddRange(files.ToArray());
                                                }
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                return result;
            }
        }

        private sealed class UiInvoker
        {
            /// <summary>
            /// Must be assigned before DispatchToUserInterface, which calls through it.
            /// </summary>
            public UserInterfaceInvokerService InvokerService;

            /// <summary>
            /// Static, so all UiInvoker instances share one handler, created on first dispatch and
            /// reused afterwards.
            /// </summary>
            private static UserInvocationHandler refreshHandler;

            public UiInvoker()
            {
            }

            /// <summary>
            /// Only queues the refresh through the invoker service; when RefreshRunningDocuments
            /// actually runs is up to that service.
            /// </summary>
            public void DispatchToUserInterface()
            {
                var ambience = this.InvokerService;

                if (refreshHandler == null)
                {
                    refreshHandler = new UserInvocationHandler(RefreshRunningDocuments);
                }

                ambience.InvokeOnUserInterface(refreshHandler);
            }

            /// <summary>
            /// Prunes document paths before refreshing the review state, so the refresh works on
            /// the pruned set. Any exception is logged here and not rethrown, so it does not escape
            /// to the user-interface dispatcher.
            /// </summary>
            private static void RefreshRunningDocuments()
            {
                try
                {
                    RunningDocumentWatcher.GetInstance().PruneDocumentPaths();
                    RunningDocumentWatcher.GetInstance().RefreshReviewState(false);
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler(ex);
                }
            }
        }

        #region Delegate...
        /// <summary>
        /// Generic delegate shapes: a one-argument selector, two- and three-argument mappers, and a
        /// parameterless provider.
        /// </summary>
        public delegate T1 SelectDelegate<T, T1>(T t);
        public delegate T2 MapDelegate2<T, T1, T2>(T t, T1 d);
        public delegate T3 MapDelegate3<T, T1, T2, T3>(T t, T1 d, T2 e);
        public delegate T ProviderDelegate<T>();
        #endregion
    }
}
