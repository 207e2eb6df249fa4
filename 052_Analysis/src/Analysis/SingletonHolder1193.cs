using DevExpress.Utils;
using DevExpress.XtraPivotGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for appearances.FieldValueGrandTotal.
	/// </summary>
	internal static class SingletonHolder1193
	{
		public static AppearanceObject Invoke(PivotGridAppearances appearances)
		{
			return appearances.FieldValueGrandTotal;
		}
	}
}
