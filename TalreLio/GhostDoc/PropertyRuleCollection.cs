using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc;

using System.Collections;

/// <summary>
/// Represents a strongly-typed collection of <see cref="PropertyRule"/> objects.
/// </summary>
public class PropertyRuleCollection : RuleCollection, ICollection, IEnumerable
{
    /// <summary>
    /// Adds a <see cref="PropertyRule"/> object to the end of the collection.
    /// </summary>
    /// <param name="rule">The <see cref="PropertyRule"/> to be added to the end of the collection.</param>
    public void Add(PropertyRule rule)
    {
        base.Add(rule);
    }

    /// <summary>
    /// Gets or sets the <see cref="PropertyRule"/> object at the specified index.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public new PropertyRule this[int index]
    {
        get
        {
            // Null-forgiving cast; a stored element of another type throws InvalidCastException.
            return (PropertyRule)base[index]!;
        }
        set
        {
            base[index] = value;
        }
    }

    /// <summary>
    /// Returns a value that indicates whether the specified <see cref="PropertyRule"/> object resides in the collection.
    /// </summary>
    /// <param name="rule">The <see cref="PropertyRule"/> to check for.</param>
    /// <returns><see langword="true"/> if the object resides in the collection; otherwise, <see langword="false"/>.</returns>
    public new bool Contains(PropertyRule rule)
    {
        return base.Contains(rule);
    }

    /// <summary>
    /// Inserts a <see cref="PropertyRule"/> object into the collection at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index at which <c>rule</c> should be inserted.</param>
    /// <param name="rule">The <see cref="PropertyRule"/> to insert.</param>
    public new void Insert(int index, PropertyRule rule)
    {
        base.Insert(index, rule);
    }

    /// <summary>
    /// Removes a <see cref="PropertyRule"/> object from the collection.
    /// </summary>
    /// <param name="rule">The <see cref="PropertyRule"/> object to remove from the collection.</param>
    public new void Remove(PropertyRule rule)
    {
        base.Remove(rule);
    }

    /// <summary>
    /// Removes the item at the given index.
    /// </summary>
    /// <param name="index">The index of the value to remove.</param>
    public new void Remove(int index)
    {
        // Index-based removal, separate from removing by rule instance.
        this.RemoveAt(index);
    }

    /// <summary>
    /// Returns the index of a <see cref="PropertyRule"/> object in the collection.
    /// </summary>
    /// <param name="rule">The <see cref="PropertyRule"/> object whose index will be returned.</param>
    /// <returns>The zero-based index of the specified object, or -1 if the object is not found.</returns>
    public int IndexOf(PropertyRule rule)
    {
        return base.IndexOf(rule);
    }

    /// <summary>
    /// Gets a <see cref="PropertyRule"/> object that matches the specified <see cref="PropertyRuleArgs"/> object.
    /// </summary>
    /// <param name="args">A <see cref="PropertyRuleArgs"/> instance describing the property, the returned rule has to match.</param>
    /// <returns>A <see cref="PropertyRule"/> that applies to the specified object.</returns>
    public PropertyRule? FindMatchingRule(PropertyRuleArgs args)
    {
        // First match in collection order wins, so rule order decides which rule applies.
        foreach(PropertyRule rule in this)
            if(rule.Match(args))
                return rule;

        // Null when no rule matches, including for an empty collection.
        return null;
    }

    /// <summary>
    /// Copies the collection to another instance of the <see cref="PropertyRuleCollection"/> class.
    /// </summary>
    /// <param name="ruleCollection">The <see cref="PropertyRuleCollection"/> to copy the collection to.</param>
    public void CopyTo(PropertyRuleCollection ruleCollection)
    {
        // Adds the same rule instances; the rules are shared, not cloned.
        foreach(PropertyRule value in this)
        {
            ruleCollection.Add(value);
        }
    }

    /// <summary>
    /// Copies the collection to another instance of the <see cref="PropertyRule"/> array.
    /// </summary>
    /// <param name="array">The <see cref="PropertyRule"/> array to copy the collection to.</param>
    /// <param name="index">The index in <c>array</c> at which copying begins.</param>
    public void CopyTo(PropertyRule[] array, int index)
    {
        ((ICollection)this).CopyTo(array, index);
    }

    /// <summary>
    /// Initializes a new instance of the PropertyRuleCollection class.
    /// </summary>
    /// <param name="configuration">The <see cref="RuleConfiguration"/> instance this
    /// collection is held by.</param>
    public PropertyRuleCollection(RuleConfiguration configuration) :
        base(configuration, "Properties")
    {
    }
}
