using System;

namespace TalreLio.CodeItRight.Sdk.Core.Rules {
  /// <summary>
  /// Whether a rule of a profile takes part in the analysis. Profiles store the name.
  /// </summary>
  public enum ActiveStatus {
    Active = 0,
    Inactive = 1,
    // A rule that a rule update brings and the profile does not hold yet.
    New = 2,
    // The rule designer's names of the first two (it toggles a rule between them).
    Enabled = Active,
    Disabled = Inactive
  }
}
