namespace DocumentationMaintenance
{
    #region

    using System.Collections;
    using System.Collections.Generic;
    using System.Text;

    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;

    #endregion

    /// <summary>
    ///   All the neccesary information are stored in this instance to access the comment generator core.
    /// </summary>
    internal class ProjectFileContext
    {
        #region Fields

        /// <summary>
        ///   The project item of the current and active file.
        /// </summary>
        private IProjectFile projectFile;

        /// <summary>
        ///   The content of the file.
        /// </summary>
        private StringBuilder content;

        /// <summary>
        ///   The properties of the active file.
        /// </summary>
        private Hashtable fileProperties;

        /// <summary>
        /// </summary>
        private Dictionary<string, string[]> parameterCache;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///   Initializes a new instance of the <see cref="ProjectFileContext" /> class.
        /// </summary>
        /// <param name="projectItem">
        ///   The active item of the document. If the file is not part of a project, the <paramref name="projectItem" />
        ///   should be null.
        /// </param>
        public ProjectFileContext ( IProjectFile projectItem )
        {
            // projectItem may be null. In that case no file properties are added and
            // GetProjectFile returns null.
            projectFile = projectItem;
            fileProperties = CreateFileProperties ( projectItem );
            // Every context gets its own empty cache, so cached entries are never shared between
            // contexts.
            parameterCache = new Dictionary<string, string[]>();
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="ProjectFileContext" /> class.
        /// </summary>
        /// <param name="projectItem">
        ///   The active item of the document. If the file is not part of a project, the <paramref name="projectItem" />
        ///   should be null.
        /// </param>
        /// <param name="text">The current content of the file.</param>
        public ProjectFileContext ( IProjectFile projectItem, StringBuilder text ) : this ( projectItem )
        {
            // content is set only when both an item and a builder are given. Otherwise
            // GetContentBuilder returns null, and readers must handle that.
            if ( projectItem != null )
            {
                if ( text != null )
                {
                    // The caller's builder is filled first and then kept by reference, so later
                    // edits to it through either side are visible to both.
                    FileUtilityService.GetProjectItemContent ( projectItem, text );
                    content = text;
                }
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///   Returns the project file of the active document.
        /// </summary>
        /// <value>
        ///   The <see cref="IProjectFile" /> instance of the active document.
        /// </value>
        public IProjectFile GetProjectFile ( )
        {
            return projectFile;
        }

        /// <summary>
        ///   Returns the content of the file.
        /// </summary>
        /// <value>
        ///   The content of the file.
        /// </value>
        public StringBuilder GetContentBuilder ( )
        {
            return content;
        }

        /// <summary>
        ///   Returns the status of all possible properties of the active file.
        /// </summary>
        /// <value>
        ///   The status of all possible properties of the active file.
        /// </value>
        public Hashtable GetFileProperties ( )
        {
            return fileProperties;
        }

        /// <summary>
        /// </summary>
        public Dictionary<string, string[]> GetParameterCache ( )
        {
            return parameterCache;
        }

        /// <summary>
        /// </summary>
        /// <param name="projectItem"></param>
        /// <returns></returns>
        private static Hashtable CreateFileProperties ( IProjectFile projectItem )
        {
            // Possible keys are DestinationFilePath, AssemblyName, AssemblyVersion,
            // AssemblyCopyright and AssemblyCompany. With a null item none are added; without a
            // project only DestinationFilePath is set.
            var settings = new Hashtable();

            if ( projectItem != null )
            {
                settings["DestinationFilePath"] = projectItem.FullName;

                if ( projectItem.Project != null )
                {
                    // AssemblyName takes the project's Name, not an assembly property.
                    settings["AssemblyName"] = projectItem.Project.Name;

                    var version = projectItem.Project.GetProperty ( "AssemblyVersion" ) as string;

                    if ( version == null )
                    {
                        version = projectItem.Project.GetProperty ( "AssemblyVersion" ) as string;
                    }

                    // A missing or empty value is stored as an empty string, so templates never
                    // see null for these keys.
                    settings["AssemblyVersion"] = string.IsNullOrEmpty(version) ? string.Empty : version;

                    version = projectItem.Project.GetProperty ( "Copyright" ) as string;

                    settings["AssemblyCopyright"] = string.IsNullOrEmpty(version) ? string.Empty : version;

                    version = projectItem.Project.GetProperty ( "Company" ) as string;

                    settings["AssemblyCompany"] = string.IsNullOrEmpty(version) ? string.Empty : version;
                }
            }

            return settings;
        }
        #endregion
    }
}
