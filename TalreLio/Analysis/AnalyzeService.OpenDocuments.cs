/*
 * Gathers the project files that match documents open in the Visual Studio automation model,
 * inside the nested AnalysisOptions type, and declares generic delegate shapes nested in
 * AnalyzeService. The collector gets the add-in ambience service to reach the DTE application
 * object. It then uses the project service to map each open document's full path to project file
 * entries. Exceptions from these COM objects are caught, so the method returns whatever it has
 * gathered so far, possibly an empty list.
 */
namespace Analysis
{
    using System;
    using System.Collections.Generic;
    using EnvDTE;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;

    #region AnalyzeService

    internal sealed partial class AnalyzeService : AbstractService, IAnalyzeService
    {
        #region Inner classes

        #region AnalysisOptions

        internal sealed partial class AnalysisOptions
        {
            #region Methods: Private

            /// <summary>
            /// Returns an empty list when the ambience service is not registered or has no
            /// application object. Otherwise it adds every entry the project service returns for
            /// each qualifying open document, without removing duplicates.
            /// </summary>
            private List<IProjectFile> CollectOpenProjectFiles()
            {
                var files = new List<IProjectFile>();
                var ambience = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                if (ambience != null)
                {
                    // This catch stops the walk on any failure outside a single document, such as
                    // enumerating Documents. The files gathered before that point are still
                    // returned.
                    try
                    {
                        if (ambience.ApplicationObject != null)
                        {
                            var project = (IProjectService)
                                ServiceManager.Services.GetService(typeof (IProjectService));

                            if (ambience.ApplicationObject.Documents != null)
                            {
                                foreach (Document file in ambience.ApplicationObject.Documents)
                                {
                                    // Each document is guarded on its own, so a document whose
                                    // properties throw is dropped and the loop moves on to the
                                    // next one.
                                    try
                                    {
                                        string name = file.FullName;
                                        // Documents with no project item, or whose item reports
                                        // zero files, are skipped.
                                        if (file.ProjectItem != null)
                                        {
                                            if (file.ProjectItem.FileCount > 0)
                                            {
                                                if (!string.IsNullOrEmpty(name))
                                                {
                                                    // Only names the project service accepts are looked
                                                    // up, and a null lookup result adds nothing.
                                                    if (project.IsSupportedProjectFile(name))
                                                    {
                                                        var data = project.GetProjectFilesByFileName(name);
                                                        if (data != null)
                                                        {
                                                            files.AddRange(data.ToArray());
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        //Skip item if it throws an exception
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        //Swallow if an exception occurs while working with VS COM object
                    }
                }
                return files;
            }

            #endregion
        }

        #endregion

        #region Delegates

        /// <summary>
        /// Generic callback shapes, referenced through AnalyzeService: BinaryMapper takes two
        /// arguments, CommentInfoGetter three, InfoConverter one and Producer none, and each
        /// returns a value.
        /// </summary>
        public delegate T2 BinaryMapper<A, T1, T2>(A t, T1 d);

        public delegate T3 CommentInfoGetter<A, T1, T2, T3>(A t, T1 d, T2 e);

        public delegate T1 InfoConverter<A, T1>(A t);

        public delegate A Producer<A>();

        #endregion

        #endregion
    }

    #endregion
}
