using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IVariableInfo : ILocalVariableInfo, ICodeElementInfo, IElementInfo, IComparable
    {

    }
}
