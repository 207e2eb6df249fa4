using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc;

using System;
using System.Globalization;

/// <summary>
/// Abstract base class for rules that are applied to method parameters.
/// </summary>
/// <remarks>
/// User configuration rules for method parameters should derive from this class.
/// </remarks>
[RuleCategory(RuleCategory.Parameter)]
[Icon("Parameter.gif")]
public abstract class ParameterRule : Rule
{
    /// <summary>
    /// Gets the type of rule arguments of which instances are passed to the instance's methods.
    /// </summary>
    /// <value>The type of rule arguments of which instances are passed to the instance's methods.</value>
    public override Type RuleArgsType
    {
        get
        {
            return typeof(ParameterRuleArgs);
        }
    }

    /// <summary>
    /// Gets whether the current instance applies to the specified instance.
    /// </summary>
    /// <param name="args">Object describing the member the rule instance needs to determine whether
    /// it applies to.</param>
    /// <returns>Indicates whether the current instance applies to the specified object.</returns>
    protected abstract bool DoMatch(ParameterRuleArgs args);

    /// <summary>
    /// Gets the text for a parameter's <see langword="param"/> tag.
    /// </summary>
    /// <param name="args">Object describing the parameter to get the param tag text for.</param>
    /// <returns>Text for a <see langword="param"/> tag.</returns>
    protected abstract string DoGetParamTagText(ParameterRuleArgs args);

    /// <summary>
    /// Gets whether the current instance applies to the specified instance.
    /// </summary>
    /// <param name="args">Object describing the member the rule instance needs to determine whether
    /// it applies to.</param>
    /// <returns>Indicates whether the current instance applies to the specified object.</returns>
    public bool Match(ParameterRuleArgs args)
    {
        return this.DoMatch(args);
    }

    /// <summary>
    /// Gets the text for a parameter's <see langword="param"/> tag.
    /// </summary>
    /// <param name="args">Object describing the parameter to get the param tag text for.</param>
    /// <returns>Text for a <see langword="param"/> tag.</returns>
    public string GetParamTagText(ParameterRuleArgs args)
    {
        return this.DoGetParamTagText(args);
    }

    /// <summary>
    /// Gets the replacement text for variables.
    /// </summary>
    /// <param name="args">Object describing the parameter to get the replacement text for.</param>
    /// <returns>Replacement text if the variable is supported in the filter indicated by ruleArgs.</returns>
    public string GetText(ParameterRuleArgs args)
    {
        // Trimmed so the first two characters checked are the real start of the text.
        string strText = this.GetParamTagText(args).Trim();

        // Lowercases the first letter unless the text starts with two capitals, keeping acronyms
        // such as "ID" intact; for "The name." the result is "the name".
        if(strText.Length > 0 && (strText.Length <= 2 || !char.IsUpper(strText[0]) || !char.IsUpper(strText[1])))
            strText = strText.Substring(0, 1).ToLower(CultureInfo.InvariantCulture) + strText.Substring(1);

        // Remove trailing periods.
        while(strText.EndsWith("."))
            strText = strText.Substring(0, strText.Length - 1);

        return strText;
    }

    /// <summary>
    /// Initializes a new instance of the ParameterRule class.
    /// </summary>
    protected ParameterRule() :
        base()
    {
        this.GeneratedTags.Add("param");
    }
}
