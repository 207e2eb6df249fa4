/*
 * Combines member-child, comparison, init-expression and declaration contracts, and adds a
 * read-only Statement.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
  public interface ILocalVariable: IMemberChild, IComparable, IInitExpression, IDeclarationIdentifier
  {
    IStatement Statement { get; }
  }
}
