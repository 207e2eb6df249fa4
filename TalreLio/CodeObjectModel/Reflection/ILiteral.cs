/*
 * Exposes a literal's read-only Value string, Parent, LiteralType and Expression, plus conversions
 * to IReturnType and IType.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
  public interface ILiteral: IScope
  {
    string Value { get; }
    object Parent { get; }
    LiteralType Type { get; }
    IExpression Expression { get; }
    IReturnType ConvertToReturnType();
    IType ConvertToType();
    void PartialCleanup();
  }
}
