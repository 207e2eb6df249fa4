namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Groups the file changes of one refactoring or correction into one undo step of the host.
    /// </summary>
    public interface IUndoContextService
    {
        bool IsOpen { get; }

        bool IsAborted { get; }

        void OpenUndoContext(string contextName, bool isStrict);

        void CloseUndoContext();

        void AbortUndoContext();

        /// <summary>
        /// Records a file the open undo step changes.
        /// </summary>
        void AddFile(IProjectFile projectFile);
    }
}
