using System;

namespace TalreLio.CodeItRight.Sdk.Core.Rules {
  /// <summary>
  /// Shared rule settings.
  /// </summary>
  public static class RuleFactory {
    /// <summary>
    /// The severity of a rule that gives none of its own: a warning, as most rules declare.
    /// </summary>
    public const SeverityLevel DEFAULT_RULE_SEVERITY = SeverityLevel.Warning;
  }
}
