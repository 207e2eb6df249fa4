using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace Analysis
{
	/// <summary>
	/// Adds nothing to the base class; it exists only as a separate marker client type.
	/// </summary>
	internal sealed class RuleMarkerClientTwo : MarkerClientBase
	{
		public RuleMarkerClientTwo(IRule rule) : base(rule)
		{
		}
	}
}
