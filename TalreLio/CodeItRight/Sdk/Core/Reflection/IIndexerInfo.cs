using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IIndexerInfo : IPropertyBaseInfo, IMemberInfo, ICodeElementInfo, IElementInfo, IComparable
    {

    }
}
