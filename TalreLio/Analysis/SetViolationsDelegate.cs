using System.Collections;

namespace Analysis
{
	/// <summary>
	/// Hands a grid the violations to show (RuleGridBase.SetViolations, LoadRules), so the call can be
	/// marshalled to the grid's thread or run asynchronously.
	/// </summary>
	internal delegate void SetViolationsDelegate(ICollection collection);
}
