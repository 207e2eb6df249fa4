using System.Collections;

namespace Analysis
{
	/// <summary>
	/// Hands a grid its violations (RuleGridBase.SetViolations, LoadRules), also across threads.
	/// </summary>
	internal delegate void SetViolationsDelegate(ICollection violations);
}
