namespace App.Support
{
	using TalreLio.CodeItRight.Sdk.Core.Reflection;
	using TalreLio.CodeItRight.Sdk.Reflection;
	using TalreLio.CodeObjectModel.Reflection;

	internal static class SingletonHolder052
	{
		public static IProjectFileInfo Convert(IProjectFile projectFile)
		{
			return new ProjectFileInfo(projectFile);
		}
	}
}
