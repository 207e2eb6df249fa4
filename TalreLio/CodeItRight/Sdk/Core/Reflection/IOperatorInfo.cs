using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IOperatorInfo : IMethodInfo, IMemberInfo, ICodeElementInfo, IElementInfo, IComparable
    {
        OperatorConversion Cast { get; }
    }
}
