/*
 * Sealed ViolationMarkerClient subclass whose constructor only passes its IRule on to the base.
 */
using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace Singletons
{
    internal sealed class StyleCopRule : ViolationMarkerClient
    {
        public StyleCopRule(IRule rule) : base(rule)
        {
        }
    }
}
