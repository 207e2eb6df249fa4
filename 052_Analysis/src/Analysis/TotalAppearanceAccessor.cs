using DevExpress.Utils;
using DevExpress.XtraPivotGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for appearances.FieldValueTotal.
	/// </summary>
	internal static class TotalAppearanceAccessor
	{
		public static AppearanceObject Invoke(PivotGridAppearances appearances)
		{
			return appearances.FieldValueTotal;
		}
	}
}
