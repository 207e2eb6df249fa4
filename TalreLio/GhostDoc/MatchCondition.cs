using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc;

using System;
using System.Text.RegularExpressions;

/// <summary>
/// Represents a condition of how another text needs to match.
/// </summary>
public class MatchCondition : ICloneable
{
    /// <summary>
    /// Never null after construction when a non-null text is passed; the regex getter still falls
    /// back to an empty pattern if it is null.
    /// </summary>
    private string m_strMatchText = string.Empty;
    private MatchConditionKind m_eKind;

    /// <summary>
    /// Compiled regex cache, built lazily from the match text and cleared whenever the match text
    /// changes.
    /// </summary>
    private Regex? p_rgxMatch;

    private Regex? MatchRegex
    {
        get
        {
            // A failed compile leaves the cache null, so every later access retries the compile
            // and raises the error event again.
            if(p_rgxMatch == null)
            {
                string strMatch = m_strMatchText ?? string.Empty;

                try
                {
                    // The pattern is compiled with default options, so regex matches are case
                    // sensitive and culture aware.
                    p_rgxMatch = new Regex(strMatch);
                }
                catch(ArgumentException ex)
                {
                    p_rgxMatch = null;

                    // An invalid pattern is reported through the event instead of thrown, so regex
                    // matching then simply fails for every text.
                    this.OnErrorOccurred(new MatchConditionEventArgs("Invalid syntax of match text: " + ex.Message));
                }
            }

            return p_rgxMatch;
        }
        set
        {
            p_rgxMatch = value;
        }
    }

    /// <summary>
    /// Extracts the text between the first and last single quote, so quotes inside the text
    /// survive; for "equals 'a'b'" the result is "a'b".
    /// </summary>
    private static string GetMatchText(string text)
    {
        int start = text.IndexOf('\'');
        // No quote, or a quote as the last character, yields an empty match text rather than an
        // exception.
        if(start == -1 || start == text.Length - 1)
        {
            return string.Empty;
        }

        int end = text.LastIndexOf('\'');
        // A single quote in the whole text gives no closing delimiter, so the match text is empty.
        if(end == start)
        {
            return string.Empty;
        }

        return text.Substring(start + 1, end - start - 1);
    }

    /// <summary>
    /// Raises the ErrorOccurred event.
    /// </summary>
    /// <param name="args">The error message.</param>
    protected void OnErrorOccurred(MatchConditionEventArgs args)
    {
        if(this.ErrorOccurred != null)
        {
            this.ErrorOccurred(this, args);
        }
    }

    /// <summary>
    /// Occurs when an error occurred.
    /// </summary>
    public event MatchConditionEventHandler? ErrorOccurred;

    /// <summary>
    /// Creates another MatchCondition instance which is
    /// a copy of the current.
    /// </summary>
    /// <returns>The new MatchCondition instance.</returns>
    public object Clone()
    {
        return new MatchCondition(this);
    }

    /// <summary>
    /// Gets or sets the kind of match condition.
    /// </summary>
    public MatchConditionKind Kind
    {
        get
        {
            return m_eKind;
        }
        set
        {
            m_eKind = value;
        }
    }

    /// <summary>
    /// Gets or sets the text to match.
    /// </summary>
    public string MatchText
    {
        get
        {
            return m_strMatchText;
        }
        set
        {
            m_strMatchText = value;
            // Drops the cached regex so the next regex match compiles the new text.
            this.MatchRegex = null;
        }
    }

    /// <summary>
    /// Matches the specified text.
    /// </summary>
    /// <param name="text">The text to match.</param>
    /// <returns>Indicates whether the specified text is matched.</returns>
    public bool Match(string text)
    {
        switch(m_eKind)
        {
            case MatchConditionKind.Any:
                return true;

            case MatchConditionKind.ExactMatch:
                // Ordinal comparison, so the exact match is case sensitive and culture
                // independent.
                int result = string.CompareOrdinal(text, m_strMatchText);
                return result == 0;

            case MatchConditionKind.StartsWith:
                // StartsWith and EndsWith with a string use the current culture, unlike the
                // ordinal exact match.
                return text.StartsWith(m_strMatchText);

            case MatchConditionKind.Contains:
                // An empty match text is found at index 0, so Contains with empty text matches
                // everything.
                int index = text.IndexOf(m_strMatchText);
                return index != -1;

            case MatchConditionKind.EndsWith:
                return text.EndsWith(m_strMatchText);

            case MatchConditionKind.RegexMatch:
                Regex? rgx = this.MatchRegex;
                if(rgx == null)
                {
                    // An invalid pattern makes the condition match nothing.
                    return false;
                }

                Match match = rgx.Match(text);
                return match.Success;

            default:
                throw new InvalidOperationException(
                    $"MatchConditionKind.{m_eKind} not supported");
        }
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>A string that represents the current object.</returns>
    public override string ToString()
    {
        // The output format is what FromString parses back, so both methods must keep the same
        // prefixes.
        switch(m_eKind)
        {
            case MatchConditionKind.Any:
                return "<any>";
            case MatchConditionKind.ExactMatch:
                return string.Format("equals '{0}'", m_strMatchText);
            case MatchConditionKind.StartsWith:
                return string.Format("starts with '{0}'", m_strMatchText);
            case MatchConditionKind.Contains:
                return string.Format("contains '{0}'", m_strMatchText);
            case MatchConditionKind.EndsWith:
                return string.Format("ends with '{0}'", m_strMatchText);
            case MatchConditionKind.RegexMatch:
                return string.Format("matches regex '{0}'", m_strMatchText);
            default:
                throw new InvalidOperationException(
                    $"MatchConditionKind.{m_eKind} not supported");
        }
    }

    /// <summary>
    /// Creates a new MatchCondition object from a string.
    /// </summary>
    /// <param name="text">The text to create the MatchCondition object from.
    /// Must not be <see langword="null"/>.</param>
    /// <returns>The created MatchCondition object.</returns>
    public static MatchCondition FromString(string text)
    {
        // Prefixes are checked in order and case sensitively; text after the prefix is ignored
        // except for the quoted part.
        string txt = text.Trim();

        // "<any>" must match exactly after trimming; it carries no quoted text.
        if(txt.Equals("<any>"))
            return new MatchCondition(MatchConditionKind.Any, string.Empty);

        if(txt.StartsWith("equals"))
            return new MatchCondition(MatchConditionKind.ExactMatch, GetMatchText(txt));

        if(txt.StartsWith("starts with"))
            return new MatchCondition(MatchConditionKind.StartsWith, GetMatchText(txt));

        if(txt.StartsWith("contains"))
            return new MatchCondition(MatchConditionKind.Contains, GetMatchText(txt));

        if(txt.StartsWith("ends with"))
            return new MatchCondition(MatchConditionKind.EndsWith, GetMatchText(txt));

        if(txt.StartsWith("matches regex"))
            return new MatchCondition(MatchConditionKind.RegexMatch, GetMatchText(txt));

        throw new InvalidOperationException("Cannot create MatchCondition instance from specified text: " +
            text);
    }

    /// <summary>
    /// Determines whether the specified MatchCondition object is equal to this object.
    /// </summary>
    /// <param name="obj">The MatchCondition object to compare to.</param>
    /// <returns>Indicates whether the specified MatchCondition object is equal to this object.</returns>
    public override bool Equals(object? obj)
    {
        if(obj == null)
            return false;

        MatchCondition? matchCondition = obj as MatchCondition;
        if(matchCondition == null)
            return false;

        if(matchCondition.Kind != m_eKind)
            return false;

        // For the Any kind the match text is ignored, so two Any conditions with different texts
        // are equal.
        if(matchCondition.Kind != MatchConditionKind.Any)
            if(matchCondition.MatchText != m_strMatchText)
                return false;

        return true;
    }

    /// <summary>
    /// Returns the hash code for this instance.
    /// </summary>
    /// <returns>The hash code for this instance</returns>
    public override int GetHashCode()
    {
        // Adding one before shifting keeps the first enum value from contributing zero; the text
        // is left out for Any so the hash agrees with Equals.
        int hashCode = (m_eKind.GetHashCode() + 1) << 8;
        if(m_eKind != MatchConditionKind.Any)
            if(m_strMatchText != null)
                hashCode ^= m_strMatchText.GetHashCode();

        return hashCode;
    }

    /// <summary>
    /// Initializes a new instance of the MatchCondition class.
    /// </summary>
    public MatchCondition() :
        this(MatchConditionKind.Any, string.Empty)
    {
    }

    /// <summary>
    /// Initializes a new instance of the MatchCondition class.
    /// </summary>
    /// <param name="kind">The kind of match condition.</param>
    /// <param name="matchText">The text to match.</param>
    public MatchCondition(MatchConditionKind kind, string matchText)
    {
        m_eKind = kind;
        m_strMatchText = matchText;
    }

    /// <summary>
    /// Initializes a new instance of the MatchCondition class that is a copy
    /// of the specified MatchCondition.
    /// </summary>
    /// <param name="matchCondition">The instance to copy.</param>
    public MatchCondition(MatchCondition matchCondition)
    {
        m_eKind = matchCondition.Kind;
        m_strMatchText = matchCondition.MatchText;
    }
}
