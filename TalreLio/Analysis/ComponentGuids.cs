namespace Analysis
{
	/// <summary>
	/// Fixed GUID strings. The private constructor prevents instances.
	/// </summary>
	internal sealed class ComponentGuids
	{
		public const string ServiceGuid = "01CE1727-44E5-4F10-8B7D-9D93A5A34D18";
		public const string PageGuid = "8260D08C-81FB-4711-9771-D3296854191F";

		private ComponentGuids()
		{
		}
	}
}
