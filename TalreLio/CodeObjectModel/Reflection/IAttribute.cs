/*
 * One attribute: its name, its positional arguments as expressions, and its named arguments in a
 * SortedList, with a parent link that SetParent assigns and binary serialization.
 */
using System;
using System.Collections;
using System.IO;
using TalreLio.CodeObjectModel.Reflection.CompilationUnit.ExpressionBody;

namespace TalreLio.CodeObjectModel.Reflection
{
    public interface IAttribute : IComparable, IDeclarationIdentifiers
    {
        string Name { get; }

        ExpressionCollection PositionalArguments { get; }

        SortedList NamedArguments { get; }

        IAttributeSection ParentAttributeSection { get; }

        void PartialCleanup();

        void SetParent(object parent);

        string GetParameterLiteral(int index);

        void Serialize(BinaryWriter writer);
    }
}
