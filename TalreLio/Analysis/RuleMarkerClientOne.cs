using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace Analysis
{
	/// <summary>
	/// Adds nothing to the base class; it exists only as a separate marker client type.
	/// </summary>
	internal sealed class RuleMarkerClientOne : MarkerClientBase
	{
		public RuleMarkerClientOne(IRule rule) : base(rule)
		{
		}
	}
}
