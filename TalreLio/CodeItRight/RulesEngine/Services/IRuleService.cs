/*
 * Declares the rule engine contract. It offers BeforeAnalyze and AfterAnalyze hooks, which take
 * excluded rules and an optional instant-review flag. Validate checks one project element, taking
 * FxCop suppression attributes at four levels: global, type, member and parameter.
 */
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.RulesEngine.Services
{
    /// <summary>
    /// Delegate whose handlers receive the profile that was saved.
    /// </summary>
    public delegate void ProfileSavedInvoker(RulesProfile profile);

    public interface IRuleService
    {
        string RulesDirectory { get; }

        void BeforeAnalyze(RulesCollection excludeRules);
        void BeforeAnalyze(RulesCollection excludeRules, bool isInstantReview);

        void AfterAnalyze();
        void AfterAnalyze(bool isIR);

        IRule[] Validate(IProject project, IElementInfo element, FxCopMappingAttribute[] globalSuppressions, FxCopMappingAttribute[] typeSuppressions, FxCopMappingAttribute[] memberSuppressions, FxCopMappingAttribute[] parameterSuppressions);

        IRule FindRuleByRuleID(string ruleId);

        RulesCollection GetAllRules();
        int GetRulesCount();

        void Clear();
    }
}
