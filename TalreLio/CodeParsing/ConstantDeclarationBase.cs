/*
 * Abstract base for constant declarations that adds no members of its own, so every field and
 * accessor comes from VariableDeclarationBase.
 */
#pragma warning disable 1591
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    internal abstract class ConstantDeclarationBase : VariableDeclarationBase, ILocalConstant, ILocalVariable, IMemberChild, IClassContent, IReturnTypeContent, IScope, IComparable, IInitExpression, IDeclarationIdentifier
    {
        protected ConstantDeclarationBase ()
        {
        }
    }
}
