namespace Analysis
{
	/// <summary>
	/// The statistics upload's server id (a number as text). Nothing in this build registers with
	/// the statistics server, so it is empty and StatisticsReporter sends "-1".
	/// </summary>
	internal static class URLs
	{
		public static readonly string Statistics = string.Empty;
	}
}
