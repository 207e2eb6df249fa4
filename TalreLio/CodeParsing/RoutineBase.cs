/*
 * Routine declaration base that adds an index and the enclosing member on top of
 * MethodDeclaration2, and writes nothing for its children when serialized.
 */
#pragma warning disable 1591
using System;
using System.IO;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    internal class RoutineBase : MethodDeclaration2, ILocalFunction, IMethod, IMember, IDecoration, IComparable, IClassContent, IReturnTypeContent, IDeclarationIdentifier, IScope, IRoutine, IInitExpression, IParameters, ISelectAdapter, IImplementsIdentifiers, IHandlesIdentifiers, ITypeParameters
    {
        /// <summary>
        /// Set by derived constructors; exposed read-only through ParentMember.
        /// </summary>
        protected IMember EnclosingMember;

        public RoutineBase ()
        {
        }

        public int Index { get; set; }

        public IMember ParentMember
        {
            get =>
                EnclosingMember;
        }

        public override void SerializeChildren (BinaryWriter writer)
        {
        }
    }
}
