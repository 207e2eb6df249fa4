/*
 * Extends IMethod with a settable integer Index and a read-only ParentMember.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
  public interface ILocalFunction: IMethod
  {
    int Index { get; set; }
    IMember ParentMember { get; }
  }
}
