using System;

namespace TalreLio.CodeItRight.Sdk.Core.Rules {
  /// <summary>
  /// How serious a violation is. A higher value is more severe: the analysis keeps the highest
  /// severity and the severity threshold filters out lower values. Profiles and reports store the
  /// name; the Element attribute gives the displayed text and colour. The grids index their
  /// images by value, so other spellings of a level share its value (and its Element).
  /// </summary>
  public enum SeverityLevel {
    [Element("None", "Black")]
    None = 0,
    [Element("Information", "Blue")]
    Information = 1,
    [Element("Warning", "Olive")]
    Warning = 2,
    [Element("Critical Warning", "DarkOrange")]
    CriticalWarning = 3,
    [Element("Error", "Red")]
    Error = 4,
    [Element("Critical Error", "DarkRed")]
    CriticalError = 5,
    /// <summary>The top level under its short name (the summary counts it as a critical error).</summary>
    [Element("Critical Error", "DarkRed")]
    Critical = CriticalError,
    /// <summary>The lowest level under the name the markers and the default threshold give it.</summary>
    [Element("Information", "Blue")]
    Suggestion = Information,
    /// <summary>No severity under the name the editor marker styles give it (their level below Suggestion).</summary>
    [Element("None", "Black")]
    Debug = None,
    /// <summary>The rules' Low, Medium, High and Attention name the levels by rank.</summary>
    [Element("Information", "Blue")]
    Low = Information,
    [Element("Warning", "Olive")]
    Medium = Warning,
    [Element("Error", "Red")]
    High = Error,
    [Element("Critical Warning", "DarkOrange")]
    Attention = CriticalWarning
  }
}
