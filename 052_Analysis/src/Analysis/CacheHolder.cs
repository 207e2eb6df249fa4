using DevExpress.Utils;
using DevExpress.XtraPivotGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for options.AllowSort = value.
	/// </summary>
	internal static class CacheHolder
	{
		public static void Invoke(PivotGridFieldOptions options, DefaultBoolean value)
		{
			options.AllowSort = value;
		}
	}
}
