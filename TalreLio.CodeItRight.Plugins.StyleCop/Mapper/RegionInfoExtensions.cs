namespace TalreLio.CodeItRight.Plugins.StyleCop.Mapper
{
	using TalreLio.CodeItRight.Sdk;
	using TalreLio.CodeItRight.Sdk.Core.Reflection;
	using TalreLio.CodeObjectModel.Reflection;

	/// <summary>
	/// Regions as the corrections edit them: a separate copy of the SDK's region.
	/// </summary>
	internal static class RegionInfoExtensions
	{
		public static IRegionInfo ToRegionInfo(this IRegion region)
		{
			return CodeElementInfoFactory.GetRegionInfo(region);
		}

		public static IRegionInfo ToRegionInfo(this IRegionInfo region)
		{
			return (IRegionInfo)region.Clone();
		}
	}
}
