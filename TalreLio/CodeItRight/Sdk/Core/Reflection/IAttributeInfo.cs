/*
 * One attribute within an attribute section, giving its name, its type and its arguments, which
 * can be read as values or as source text and can be replaced as text.
 */
using System;
using System.Collections;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IAttributeInfo : IComparable
    {
        string Name { get; set; }
        IAttributeSectionInfo ParentAttributeSectionInfo { get; }
        int Index { get; }

        ITypeInfo GetType();
        Array GetPositionalArguments();
        SortedList GetNamedArguments();
        void Comment();
        string GetArgumentText(int index);
        string GetArgumentsText();
        void SetArgumentsText(string argumentText);
    }
}
