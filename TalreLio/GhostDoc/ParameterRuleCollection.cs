using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc;

using System.Collections;

/// <summary>
/// Represents a strongly-typed collection of <see cref="ParameterRule"/> objects.
/// </summary>
public class ParameterRuleCollection : RuleCollection, ICollection, IEnumerable
{
    /// <summary>
    /// Adds a <see cref="ParameterRule"/> object to the end of the collection.
    /// </summary>
    /// <param name="rule">The <see cref="ParameterRule"/> to be added to the end of the collection.</param>
    public void Add(ParameterRule rule)
    {
        base.Add(rule);
    }

    /// <summary>
    /// Gets or sets the <see cref="ParameterRule"/> object at the specified index.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public new ParameterRule this[int index]
    {
        get
        {
            // Null-forgiving cast; a stored element of another type throws InvalidCastException.
            return (ParameterRule)base[index]!;
        }
        set
        {
            base[index] = value;
        }
    }

    /// <summary>
    /// Returns a value that indicates whether the specified <see cref="ParameterRule"/> object resides in the collection.
    /// </summary>
    /// <param name="rule">The <see cref="ParameterRule"/> to check for.</param>
    /// <returns><see langword="true"/> if the object resides in the collection; otherwise, <see langword="false"/>.</returns>
    public new bool Contains(ParameterRule rule)
    {
        return base.Contains(rule);
    }

    /// <summary>
    /// Inserts a <see cref="ParameterRule"/> object into the collection at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index at which <c>rule</c> should be inserted.</param>
    /// <param name="rule">The <see cref="ParameterRule"/> to insert.</param>
    public new void Insert(int index, ParameterRule rule)
    {
        base.Insert(index, rule);
    }

    /// <summary>
    /// Removes a <see cref="ParameterRule"/> object from the collection.
    /// </summary>
    /// <param name="rule">The <see cref="ParameterRule"/> object to remove from the collection.</param>
    public new void Remove(ParameterRule rule)
    {
        base.Remove(rule);
    }

    /// <summary>
    /// Returns the index of a <see cref="ParameterRule"/> object in the collection.
    /// </summary>
    /// <param name="rule">The <see cref="ParameterRule"/> object whose index will be returned.</param>
    /// <returns>The zero-based index of the specified object, or -1 if the object is not found.</returns>
    public int IndexOf(ParameterRule? rule)
    {
        return base.IndexOf(rule!);
    }

    /// <summary>
    /// Gets a <see cref="ParameterRule"/> object that matches the specified <see cref="ParameterRuleArgs"/> object.
    /// </summary>
    /// <param name="args">A <see cref="ParameterRuleArgs"/> instance describing the parameter, the returned rule has to match.</param>
    /// <returns>A <see cref="ParameterRule"/> that applies to the specified object.</returns>
    public ParameterRule? FindMatchingRule(ParameterRuleArgs args)
    {
        // First match in collection order wins, so a catch-all rule belongs last.
        foreach(ParameterRule rule in this)
            if(rule.Match(args))
                return rule;

        // Null here makes the method rule report a corrupted configuration.
        return null;
    }

    /// <summary>
    /// Copies the collection to another instance of the <see cref="ParameterRuleCollection"/> class.
    /// </summary>
    /// <param name="ruleCollection">The <see cref="ParameterRuleCollection"/> to copy the collection to.</param>
    public void CopyTo(ParameterRuleCollection ruleCollection)
    {
        // Adds the same rule instances; the rules are shared, not cloned.
        foreach(ParameterRule value in this)
        {
            ruleCollection.Add(value);
        }
    }

    /// <summary>
    /// Copies the collection to another instance of the <see cref="ParameterRule"/> array.
    /// </summary>
    /// <param name="array">The <see cref="ParameterRule"/> array to copy the collection to.</param>
    /// <param name="index">The index in <c>array</c> at which copying begins.</param>
    public void CopyTo(ParameterRule[] array, int index)
    {
        ((ICollection)this).CopyTo(array, index);
    }

    /// <summary>
    /// Initializes a new instance of the ParameterRuleCollection class.
    /// </summary>
    /// <param name="configuration">The <see cref="RuleConfiguration"/> instance this
    /// collection is held by.</param>
    public ParameterRuleCollection(RuleConfiguration configuration) :
        base(configuration, "Parameters")
    {
    }
}
