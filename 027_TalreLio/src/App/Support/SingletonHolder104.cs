namespace App.Support
{
	using TalreLio.CodeItRight.Sdk.Core.Reflection;
	using TalreLio.CodeItRight.Sdk.Reflection;
	using TalreLio.CodeObjectModel.Reflection;

	internal static class SingletonHolder104
	{
		public static ICommentInfo Convert(IComment comment, int index, IProjectFile projectFile)
		{
			return new CommentInfo(comment, index, projectFile);
		}
	}
}
