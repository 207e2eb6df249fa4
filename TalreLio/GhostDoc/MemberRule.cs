using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc;

/// <summary>
/// Abstract base class for rules that are applied to methods and properties.
/// </summary>
public abstract class MemberRule<TRuleArgs> : Rule<TRuleArgs>
    where TRuleArgs : RuleArgs
{
    /// <summary>
    /// Gets the tag text for a <see langword="remarks"/> tag.
    /// </summary>
    /// <param name="args">Object describing the method or property to get the remarks tag text for.</param>
    /// <returns>Text for a <see langword="remarks"/> tag.</returns>
    protected virtual string DoGetRemarksTagText(MemberRuleArgs args)
    {
        return string.Empty;
    }

    /// <summary>
    /// Gets the tag text for a <see langword="inheritdoc"/> tag.
    /// </summary>
    /// <param name="args">Object describing the method to get the inheritdoc tag text for.</param>
    /// <returns>Text for a <see langword="inheritdoc"/> tag.</returns>
    protected virtual string DoGetInheritdocTagText(MethodRuleArgs args)
    {
        return string.Empty;
    }

    /// <summary>
    /// Gets the tag text for <see langword="author"/> tag.
    /// </summary>
    /// <param name="args">Object describing the method or property to get the author tag text for.</param>
    /// <returns>Text for a <see langword="author"/> tag.</returns>
    protected virtual string DoGetAuthorTagText(MemberRuleArgs args)
    {
        return string.Empty;
    }

    /// <summary>
    /// Gets the tag text for a remarks tag.
    /// </summary>
    /// <param name="args">Object describing the method or property to get the remarks tag text for.</param>
    /// <returns>Text for a remarks tag.</returns>
    public virtual string GetRemarksTagText(MemberRuleArgs args)
    {
        // Existing remarks win over inherited remarks, and both win over generated text.
        if(args.ExistingRemarksTagText.Length > 0)
            return args.ExistingRemarksTagText;

        if(args.InheritedRemarksTagText.Length > 0)
            return args.InheritedRemarksTagText;

        return this.DoGetRemarksTagText(args);
    }

    /// <summary>
    /// Gets the tag text for an author tag.
    /// </summary>
    /// <param name="args">Object describing the method or property to get the author tag text for.</param>
    /// <returns>Text for an author tag.</returns>
    public string GetAuthorTagText(MemberRuleArgs args)
    {
        // Existing author text is kept; there is no inherited step for authors.
        if(args.ExistingAuthorTagText.Length > 0)
            return args.ExistingAuthorTagText;

        return this.DoGetAuthorTagText(args);
    }

    /// <summary>
    /// Gets the tag text for an inheritdoc tag.
    /// </summary>
    /// <param name="args">Object describing the method to get the inheritdoc tag text for.</param>
    /// <returns>Text for an inheritdoc tag.</returns>
    public string GetInheritdocTagText(MethodRuleArgs args)
    {
        return this.DoGetInheritdocTagText(args);
    }
}
