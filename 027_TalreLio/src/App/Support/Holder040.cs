namespace App.Support
{
	using TalreLio.CodeItRight.Sdk.Core.Reflection;
	using TalreLio.CodeItRight.Sdk.Reflection;
	using TalreLio.CodeObjectModel.Reflection;

	internal static class Holder040
	{
		public static ILineInfo Convert(IRegion region, IProjectFile projectFile)
		{
			return new LineInfo(region, projectFile);
		}
	}
}
