namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// The loaded solution with its projects.
    /// </summary>
    public interface ISolution
    {
        string Name { get; set; }

        string DisplayName { get; }

        /// <summary>
        /// Path of the solution file.
        /// </summary>
        string Location { get; set; }

        /// <summary>
        /// Total size of the solution's files in bytes.
        /// </summary>
        long Size { get; set; }

        ProjectListDictionary Projects { get; }

        /// <summary>
        /// The project that holds the files opened outside any project.
        /// </summary>
        IProject MiscFilesProject { get; }

        IProject GetProjectByProjectName(string projectName);

        IProject GetProjectByProjectUniqueName(string projectUniqueName);

        IProject GetProjectByProjectFileName(string projectFileName);

        ProjectFileListDictionary GetAllProjectFiles();

        bool HasProjectNameDuplicates();

        void FilterProjectFilesByPatterns();

        IProject AddProject(object projectIDEObject);

        void RenameProject(object projectIDEObject, string oldName);

        void RemoveProject(string projectFileName);

        void RenameSolution();

        void Clear();
    }
}
