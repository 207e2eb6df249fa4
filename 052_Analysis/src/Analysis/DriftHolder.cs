using DevExpress.Utils;
using DevExpress.XtraPivotGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for appearances.FieldValue.
	/// </summary>
	internal static class DriftHolder
	{
		public static AppearanceObject Invoke(PivotGridAppearances appearances)
		{
			return appearances.FieldValue;
		}
	}
}
