namespace App.Support
{
	using TalreLio.CodeObjectModel.Reflection;

	internal static class Holder024
	{
		public static int CompareRegions(IRegion regionA, IRegion regionB)
		{
			return regionA.CompareTo(regionB);
		}
	}
}
