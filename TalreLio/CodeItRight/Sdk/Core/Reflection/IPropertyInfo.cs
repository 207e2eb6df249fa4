using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IPropertyInfo : IPropertyBaseInfo, IMemberInfo, ICodeElementInfo, IElementInfo, IComparable
    {
        bool IsDefault { get; }
        void ConvertToMethods();
    }
}
