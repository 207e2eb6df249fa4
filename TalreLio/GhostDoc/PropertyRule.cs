using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc;

/// <summary>
/// Abstract base class for rules that are applied to properties.
/// </summary>
/// <remarks>
/// User configuration rules for properties should derive from this class.
/// </remarks>
[RuleCategory(RuleCategory.Property)]
[Icon("Property.gif")]
public abstract class PropertyRule : MemberRule<PropertyRuleArgs>
{
    /// <summary>
    /// Gets the text for the specified properties <see langword="summary"/> tag.
    /// </summary>
    /// <param name="args">Object describing the property to get the summary tag text for.</param>
    /// <returns>Summary text for the specified property.</returns>
    protected abstract string DoGetSummaryTagText(PropertyRuleArgs args);

    /// <summary>
    /// Gets the text for a property's <see langword="value"/> tag.
    /// </summary>
    /// <param name="args">Object describing the property to get the value tag text for.</param>
    /// <returns>Text for a <see langword="value"/> tag.</returns>
    protected abstract string DoGetValueTagText(PropertyRuleArgs args);

    /// <summary>
    /// Gets the text for the specified properties <see langword="summary"/> tag.
    /// </summary>
    /// <param name="args">Object describing the property to get the summary tag text for.</param>
    /// <returns>Summary text for the specified property.</returns>
    public string GetSummaryTagText(PropertyRuleArgs args)
    {
        // Existing summary text is kept but cleaned of the when-implemented text.
        if(args.ExistingSummaryTagText.Length > 0)
            return TextHelper.RemoveWhenImplementedText(args.ExistingSummaryTagText);

        // A configured override for the property's actual name wins over the rule's own text.
        if(args.PropertyName != null && args.Configuration != null)
            if(args.Configuration.SummaryOverrides.IsSummaryOverride(args.PropertyName.ActualName))
                return args.Configuration.SummaryOverrides[args.PropertyName.ActualName];

        return this.DoGetSummaryTagText(args);
    }

    /// <summary>
    /// Gets the text for a property's <see langword="value"/> tag.
    /// </summary>
    /// <param name="args">Object describing the property to get the value tag text for.</param>
    /// <returns>Text for a <see langword="value"/> tag.</returns>
    public string GetValueTagText(PropertyRuleArgs args)
    {
        // Existing value text is kept untouched.
        if(args.ExistingValueTagText.Length > 0)
            return args.ExistingValueTagText;

        return this.DoGetValueTagText(args);
    }

    /// <summary>
    /// Initializes a new instance of the PropertyRule class.
    /// </summary>
    protected PropertyRule() :
        base()
    {
        // Tags this rule may produce.
        this.GeneratedTags.Add("summary");
        this.GeneratedTags.Add("param");
        this.GeneratedTags.Add("value");
        this.GeneratedTags.Add("exception");
        this.GeneratedTags.Add("author");
        this.GeneratedTags.Add("returns");
        this.GeneratedTags.Add("remarks");
    }
}
