using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace TalreLio.CodeItRight.Sdk.Core.Services
{
    /// <summary>
    /// The violations grid of the analysis window, as the rules engine asks it.
    /// </summary>
    public interface IViolationViewGridService
    {
        /// <summary>
        /// Tells whether the violation was excluded by the user.
        /// </summary>
        bool IsInExcludedRuleList(IRule rule);
    }
}
