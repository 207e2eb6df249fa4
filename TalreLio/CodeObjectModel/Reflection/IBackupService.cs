/*
 * Keeps an undo and redo history of code edits. Each Backup overload records one
 * HistoryItemOperation over project files, regions, member regions or an added file name.
 * UndoOperation and RedoOperation name the next steps, and CanUndo and CanRedo tell whether Undo
 * or Redo has anything to do.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
    public interface IBackupService
    {
        string UndoOperation { get; }

        string RedoOperation { get; }

        bool CanUndo { get; }

        bool CanRedo { get; }

        void Undo();

        /// <summary>
        /// Unlike Undo, this takes a restoreFiles flag that controls whether files are restored as
        /// the entry is popped.
        /// </summary>
        void UndoAndPop(bool restoreFiles);

        void Redo();

        // Backup signatures
        void Backup(
            ProjectFileMemberRegionsListDictionary projectFileMemberRegionsList,
            HistoryItemOperation operation);

        void Backup(
            IProjectFile projectFile,
            ProjectFileSortedRegionsDictionary projectFileRegions,
            HistoryItemOperation operation);

        void Backup(
            ProjectFileSortedRegionsDictionary projectFileRegions,
            HistoryItemOperation operation);

        void Backup(
            IProjectFile projectFile,
            HistoryItemOperation operation);

        void Backup(
            ProjectFileCollection projectFiles,
            string addedFileName,
            HistoryItemOperation operation);

        void Backup(
            ProjectFileSortedRegionsDictionary projectFileRegions,
            string addedFileName,
            HistoryItemOperation operation);

        void Clear();
    }
}
