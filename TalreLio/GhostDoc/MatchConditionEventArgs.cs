using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc;

using System;

/// <summary>
/// Provides data for MatchCondition event handlers.
/// </summary>
public class MatchConditionEventArgs : EventArgs
{
    /// <summary>
    /// Immutable message set once at construction.
    /// </summary>
    private readonly string m_strErrorMessage;

    /// <summary>
    /// Gets the error message.
    /// </summary>
    public string ErrorMessage
    {
        get
        {
            return m_strErrorMessage;
        }
    }

    /// <summary>
    /// Initializes a new instance of the MatchConditionEventArgs class.
    /// </summary>
    /// <param name="errorMessage">The error message to set.</param>
    public MatchConditionEventArgs(string errorMessage)
    {
        m_strErrorMessage = errorMessage;
    }
}
