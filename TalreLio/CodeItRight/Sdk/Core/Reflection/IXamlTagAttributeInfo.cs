using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IXamlTagAttributeInfo : IElementInfo, IComparable
    {
        IXamlTagInfo Parent { get; }
        string Name { get; set; }
        string Namespace { get; set; }
    }
}
