using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IXamlTagInfo : IElementInfo, IComparable
    {
        int Index { get; }
        IProjectFileInfo ProjectFile { get; }
        string Name { get; set; }
        string Namespace { get; set; }
    }
}
