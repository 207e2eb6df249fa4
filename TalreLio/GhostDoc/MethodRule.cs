using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc;

/// <summary>
/// Abstract base class for rules that are applied to methods.
/// </summary>
/// <remarks>
/// User configuration rules for methods should derive from this class.
/// </remarks>
[RuleCategory(RuleCategory.Method)]
[Icon("Method.gif")]
public abstract class MethodRule : MemberRule<MethodRuleArgs>
{
    /// <summary>
    /// Gets the text for the specified method's <see langword="summary"/> tag.
    /// </summary>
    /// <param name="args">Object describing the method to get the summary tag text for.</param>
    /// <returns>Summary text for the specified method.</returns>
    protected abstract string DoGetSummaryTagText(MethodRuleArgs args);

    /// <summary>
    /// Gets the text for the method's <see langword="returns"/> tag.
    /// </summary>
    /// <param name="args">Object describing the method to get the returns tag text for.</param>
    /// <returns>Returns text for the specified method.</returns>
    protected virtual string OnGetReturnsTagText(MethodRuleArgs args)
    {
        return string.Empty;
    }

    /// <summary>
    /// Gets the text for a method's <see langword="param"/> tag.
    /// </summary>
    /// <param name="args">Object describing the method to get the param tag text for.</param>
    /// <param name="index">Index of the method's parameter to get the param tag text for.</param>
    /// <returns>Parameter text for the specified method and parameter.</returns>
    protected virtual string OnGetParamTagText(MethodRuleArgs args, int index)
    {
        // Parameter text comes from the configuration's parameter rules, not from this method
        // rule.
        ParameterRuleArgs parArgs = args.Parameters[index];

        ParameterRule? parRule = Configuration.ParameterRules.FindMatchingRule(parArgs);
        // The parameter rules are expected to end with a rule that matches every parameter.
        if(parRule == null)
            throw new CorruptedConfigurationException("No default rule for parameters found.");

        return parRule.GetParamTagText(parArgs);
    }

    /// <summary>
    /// Gets the text for a method's <see langword="typeparam"/> tag.
    /// </summary>
    /// <param name="args">Object describing the method to get the typeparam tag text for.</param>
    /// <param name="index">Index of the method's type parameter to get the typeparam tag text for.</param>
    /// <returns>Type parameter text for the specified method and type parameter.</returns>
    protected virtual string OnGetTypeParamTagText(MethodRuleArgs args, int index)
    {
        string strTypeParam = args.TypeParameterNames[index];
        // A one-letter type parameter name gets no generated text.
        if(strTypeParam.Length == 1)
            return string.Empty;

        // Drops the first character, for "TKey" the words come from "Key".
        Words words = new Words(this.Configuration, strTypeParam.Substring(1));
        return "The type of " + words.TheAndAll + ".";
    }

    /// <summary>
    /// Gets the text for a method's <see langword="summary"/> tag.
    /// </summary>
    /// <param name="args">Object describing the method to get the summary tag text for.</param>
    /// <returns>Summary text for the specified method.</returns>
    public string GetSummaryTagText(MethodRuleArgs args)
    {
        // Existing summary text is kept but cleaned of the when-implemented text.
        if(args.ExistingSummaryTagText.Length > 0)
            return TextHelper.RemoveWhenImplementedText(args.ExistingSummaryTagText);

        // A configured override for the method's actual name wins over the rule's own text.
        if(args.MethodName != null && args.Configuration != null)
            if(args.Configuration.SummaryOverrides.IsSummaryOverride(args.MethodName.ActualName))
                return args.Configuration.SummaryOverrides[args.MethodName.ActualName];

        return this.DoGetSummaryTagText(args);
    }

    /// <summary>
    /// Gets the text for a method's <see langword="returns"/> tag.
    /// </summary>
    /// <param name="args">Object describing the method to get the returns tag text for.</param>
    /// <returns>Returns text for the specified method.</returns>
    public string GetReturnsTagText(MethodRuleArgs args)
    {
        if(args.ExistingReturnsTagText.Length > 0)
            return args.ExistingReturnsTagText;

        return this.OnGetReturnsTagText(args);
    }

    /// <summary>
    /// Gets the text for a method's <see langword="param"/> tag.
    /// </summary>
    /// <param name="args">Object describing the method to get the param tag text for.</param>
    /// <param name="index">Index of the method's parameter to get the param tag text for.</param>
    /// <returns>Parameter text for the specified method and parameter.</returns>
    public string GetParamTagText(MethodRuleArgs args, int index)
    {
        string strExistingTag = args.GetExistingParamTagText(index);

        // A null or empty existing tag falls through to generated text.
        if(strExistingTag != null && (strExistingTag.Length > 0))
            return strExistingTag;

        return this.OnGetParamTagText(args, index);
    }

    /// <summary>
    /// Gets the text for a method's <see langword="typeparam"/> tag.
    /// </summary>
    /// <param name="args">Object describing the method to get the typeparam tag text for.</param>
    /// <param name="index">Index of the method's type parameter to get the typeparam tag text for.</param>
    /// <returns>Type parameter text for the specified method and type parameter.</returns>
    public string GetTypeParamTagText(MethodRuleArgs args, int index)
    {
        string strExistingTag = args.GetExistingTypeParamTagText(index);

        if(!string.IsNullOrEmpty(strExistingTag))
            return strExistingTag;

        return this.OnGetTypeParamTagText(args, index);
    }

    /// <summary>
    /// Initializes a new instance of the MethodRule class.
    /// </summary>
    protected MethodRule()
    {
        // Tags this rule may produce.
        this.GeneratedTags.Add("summary");
        this.GeneratedTags.Add("param");
        this.GeneratedTags.Add("typeparam");
        this.GeneratedTags.Add("exception");
        this.GeneratedTags.Add("returns");
        this.GeneratedTags.Add("author");
        this.GeneratedTags.Add("remarks");
    }
}
