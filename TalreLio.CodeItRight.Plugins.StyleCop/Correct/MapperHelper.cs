namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct
{
	using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
	using TalreLio.CodeItRight.Sdk.Core.Reflection;

	/// <summary>
	/// Reads the file and region a violation rule stands on.
	/// </summary>
	internal static class MapperHelper
	{
		public static void ExtractFileAndRegion(ViolationRule rule, out IProjectFileInfo projectFileInfo, out IRegionInfo regionInfo)
		{
			rule.ResolveElementLocation(out projectFileInfo, out regionInfo);
		}
	}
}
