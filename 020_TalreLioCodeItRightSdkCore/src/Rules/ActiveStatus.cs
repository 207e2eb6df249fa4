using System;

namespace TalreLio.CodeItRight.Sdk.Core.Rules {
  /// <summary>
  /// Whether a rule of a profile takes part in the analysis. Profiles store the name.
  /// </summary>
  public enum ActiveStatus {
    Active = 0,
    Inactive = 1
  }
}
