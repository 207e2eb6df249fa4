using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IParameterInfo : ICodeElementInfo, IElementInfo, IComparable
    {
        IReturnTypeInfo ReturnType { get; }
        ParameterModifier Modifier { get; }
        bool IsOut { get; }
        bool IsRef { get; }
        bool IsParams { get; }
        bool IsOptional { get; }
        IProjectFileInfo ProjectFile { get; }
        IAttributeSectionInfo[] GetAttributes();
        IMemberInfo Parent { get; }
    }
}
