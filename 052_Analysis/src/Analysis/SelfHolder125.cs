using TalreLio.CodeObjectModel.Reflection;

namespace Analysis
{
	/// <summary>
	/// Stands for ProjectFileCollection.Count.
	/// </summary>
	internal static class SelfHolder125
	{
		public static int GetCount(ProjectFileCollection collection)
		{
			return collection.Count;
		}
	}
}
