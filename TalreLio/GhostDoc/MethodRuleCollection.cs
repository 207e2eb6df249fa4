using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc;

using System.Collections;

/// <summary>
/// Represents a strongly-typed collection of <see cref="MethodRule"/> objects.
/// </summary>
public class MethodRuleCollection : RuleCollection
{
    /// <summary>
    /// Adds a <see cref="MethodRule"/> object to the end of the collection.
    /// </summary>
    /// <param name="rule">The <see cref="MethodRule"/> to be added to the end of the collection.</param>
    public void Add(MethodRule rule)
    {
        base.Add(rule);
    }

    /// <summary>
    /// Gets or sets the <see cref="MethodRule"/> object at the specified index.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public new MethodRule this[int index]
    {
        get
        {
            // Null-forgiving cast; a stored element of another type throws InvalidCastException.
            return (MethodRule)base[index]!;
        }

        set
        {
            base[index] = value;
        }
    }

    /// <summary>
    /// Inserts a <see cref="MethodRule"/> object into the collection at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index at which <c>rule</c> should be inserted.</param>
    /// <param name="rule">The <see cref="MethodRule"/> to insert.</param>
    public void Insert(int index, MethodRule rule)
    {
        base.Insert(index, rule);
    }

    /// <summary>
    /// Removes a <see cref="MethodRule"/> object from the collection.
    /// </summary>
    /// <param name="rule">The <see cref="MethodRule"/> object to remove from the collection.</param>
    public void Remove(MethodRule rule)
    {
        base.Remove(rule);
    }

    /// <summary>
    /// Returns the index of a <see cref="MethodRule"/> object in the collection.
    /// </summary>
    /// <param name="rule">The <see cref="MethodRule"/> object whose index will be returned.</param>
    /// <returns>The zero-based index of the specified object, or -1 if the object is not found.</returns>
    public int IndexOf(MethodRule? rule)
    {
        // Passing null to the base lookup is allowed through the null-forgiving operator.
        return base.IndexOf(rule!);
    }

    /// <summary>
    /// Copies the collection to another instance of the <see cref="MethodRuleCollection"/> class.
    /// </summary>
    /// <param name="ruleCollection">The <see cref="MethodRuleCollection"/> to copy the collection to.</param>
    public void CopyTo(MethodRuleCollection ruleCollection)
    {
        // Adds the same rule instances to the target, which then shares them with this collection.
        foreach(MethodRule value in this)
        {
            ruleCollection.Add(value);
        }
    }

    /// <summary>
    /// Copies the collection to another instance of the <see cref="MethodRule"/> array.
    /// </summary>
    /// <param name="array">The <see cref="MethodRule"/> array to copy the collection to.</param>
    /// <param name="index">The index in <c>array</c> at which copying begins.</param>
    public void CopyTo(MethodRule[] array, int index)
    {
        ((ICollection)this).CopyTo(array, index);
    }

    /// <summary>
    /// Gets a <see cref="MethodRule"/> object that matches the specified <see cref="MethodRuleArgs"/> object.
    /// </summary>
    /// <param name="args">A <see cref="MethodRuleArgs"/> instance describing the method, the returned rule has to match.</param>
    /// <returns>A <see cref="MethodRule"/> that applies to the specified object.</returns>
    public MethodRule? FindMatchingRule(MethodRuleArgs? args)
    {
        // First match in collection order wins, so more specific rules must come before general
        // ones.
        foreach(MethodRule rule in this)
            if(rule.Match(args))
                return rule;

        // Null when no rule matches, including for an empty collection.
        return null;
    }

    /// <summary>
    /// Initializes a new instance of the MethodRuleCollection class.
    /// </summary>
    /// <param name="configuration">The <see cref="RuleConfiguration"/> instance this
    /// collection is held by.</param>
    public MethodRuleCollection(RuleConfiguration configuration) :
        base(configuration, "Methods")
    {
    }
}
