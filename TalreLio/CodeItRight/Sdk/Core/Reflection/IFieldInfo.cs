/*
 * A field member with its initializer, which can be wrapped in a property with chosen names,
 * modifiers and read-only setting, and whose references can be updated.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IFieldInfo : IMemberInfo, ICodeElementInfo, IElementInfo, IComparable
    {
        IExpressionInfo InitExpression { get; }

        void EncapsulateField(string newFieldName, string propertyName, MemberInfoModifiers modifiers, bool isReadOnly, bool updateLocalReferences);
        void UpdateReferencesWithoutDeclaration(string methodName);
    }
}
