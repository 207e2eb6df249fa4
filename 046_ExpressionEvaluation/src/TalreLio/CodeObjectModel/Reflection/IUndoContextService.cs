namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// Groups the edits of one correction into one undo step and records the files they touch.
	/// </summary>
	public interface IUndoContextService
	{
		bool IsAborted
		{
			get;
		}

		void OpenUndoContext(string contextName, bool isStrict);

		void AbortUndoContext();

		void CloseUndoContext();

		void AddFile(IProjectFile projectFile);
	}
}
