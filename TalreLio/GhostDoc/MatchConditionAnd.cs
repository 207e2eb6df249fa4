using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc;

/// <summary>
/// Base class for ConditionAnd related classes.
/// </summary>
public abstract class MatchConditionAnd
{
    /// <summary>
    /// Both conditions are owned copies, so changes to a caller's condition object do not reach
    /// this instance.
    /// </summary>
    private MatchCondition m_objFirstCondition = new MatchCondition();

    /// <summary>
    /// Gets or sets the first match condition.
    /// </summary>
    public MatchCondition FirstCondition
    {
        get
        {
            return m_objFirstCondition;
        }
        set
        {
            // Copies the value; setting null throws in the copy constructor.
            m_objFirstCondition = new MatchCondition(value);
        }
    }

    private MatchCondition m_objSecondCondition = new MatchCondition();

    /// <summary>
    /// Gets or sets the second match condition.
    /// </summary>
    public MatchCondition SecondCondition
    {
        get
        {
            return m_objSecondCondition;
        }
        set
        {
            m_objSecondCondition = new MatchCondition(value);
        }
    }

    /// <summary>
    /// Matches the current object against the specified object.
    /// </summary>
    /// <param name="firstText">First text to match.</param>
    /// <param name="secondText">Second text to match.</param>
    /// <returns>Indicates whether the match was successful.</returns>
    public bool Match(string firstText, string secondText)
    {
        // Non-short-circuit AND, so both conditions are evaluated even when the first fails; a
        // regex error event from the second still fires.
        return m_objFirstCondition.Match(firstText) & m_objSecondCondition.Match(secondText);
    }

    /// <summary>
    /// Determines whether the specified MatchConditionAnd object is equal to this object.
    /// </summary>
    /// <param name="obj">The MatchConditionAnd object to compare to.</param>
    /// <returns>Indicates whether the specified MatchConditionAnd object is equal to this object.</returns>
    public override bool Equals(object? obj)
    {
        if(obj == null)
            return false;

        MatchConditionAnd? t = obj as MatchConditionAnd;
        if(t == null)
            return false;

        return t.FirstCondition.Equals(m_objFirstCondition) && t.SecondCondition.Equals(m_objSecondCondition);
    }

    /// <summary>
    /// Returns the hash code for this instance.
    /// </summary>
    /// <returns>The hash code for this instance</returns>
    public override int GetHashCode()
    {
        // Shifting the first hash keeps swapped conditions from giving the same hash.
        return (m_objFirstCondition.GetHashCode() << 8) ^ m_objSecondCondition.GetHashCode();
    }

    /// <summary>
    /// Initializes a new instance of the MatchConditionAnd class.
    /// </summary>
    public MatchConditionAnd()
    {
    }

    /// <summary>
    /// Initializes a new instance of the MatchConditionAnd class that
    /// is a copy of the specified MatchConditionAnd.
    /// </summary>
    /// <param name="matchConditionAnd">The instance to copy.</param>
    public MatchConditionAnd(MatchConditionAnd matchConditionAnd)
    {
        // Copies through the properties into the default instances, so the cached regex is rebuilt
        // rather than shared.
        m_objFirstCondition.Kind = matchConditionAnd.FirstCondition.Kind;
        m_objFirstCondition.MatchText = matchConditionAnd.FirstCondition.MatchText;

        m_objSecondCondition.Kind = matchConditionAnd.SecondCondition.Kind;
        m_objSecondCondition.MatchText = matchConditionAnd.SecondCondition.MatchText;
    }

    /// <summary>
    /// Initializes a new instance of the MatchConditionAnd class.
    /// </summary>
    /// <param name="firstCondition">The first match condition.</param>
    /// <param name="secondCondition">The second match condition</param>
    public MatchConditionAnd(MatchCondition firstCondition, MatchCondition secondCondition)
    {
        m_objFirstCondition.Kind = firstCondition.Kind;
        m_objFirstCondition.MatchText = firstCondition.MatchText;

        m_objSecondCondition.Kind = secondCondition.Kind;
        m_objSecondCondition.MatchText = secondCondition.MatchText;
    }
}
