using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace TalreLio.CodeItRight.RulesEngine.Services
{
    /// <summary>
    /// The violation grid of the analysis window, as the rule service sees it.
    /// </summary>
    public interface IViolationViewGridService
    {
        bool IsInExcludedRuleList(IRule rule);
    }
}
