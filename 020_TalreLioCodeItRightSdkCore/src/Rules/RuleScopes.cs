using System;

namespace TalreLio.CodeItRight.Sdk.Core.Rules {
  /// <summary>
  /// The modifiers of the types and members a rule looks at (IElementInfo.IsInScope). Flags: a
  /// rule's scopes are combined with |.
  /// </summary>
  [Flags]
  public enum RuleScopes {
    None = 0,
    New = 0x1,
    Public = 0x2,
    Protected = 0x4,
    Internal = 0x8,
    Private = 0x10,
    Abstract = 0x20,
    Sealed = 0x40,
    Static = 0x80,
    Readonly = 0x100,
    Virtual = 0x200,
    Override = 0x400,
    Extern = 0x800,
    Const = 0x1000,
    All = New | Public | Protected | Internal | Private | Abstract | Sealed | Static | Readonly | Virtual | Override | Extern | Const
  }
}
