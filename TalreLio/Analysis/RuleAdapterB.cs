/*
 * Passes an IRule to MarkerClientBase and adds no behavior of its own.
 */
using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace Analysis
{
	internal sealed class RuleAdapterB : MarkerClientBase
	{
		public RuleAdapterB(IRule rule) : base(rule)
		{
		}
	}
}
