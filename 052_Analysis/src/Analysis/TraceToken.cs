using DevExpress.XtraPivotGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for field.Options.
	/// </summary>
	internal static class TraceToken
	{
		public static PivotGridFieldOptions Invoke(PivotGridField field)
		{
			return field.Options;
		}
	}
}
