using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IXmlCommentElementInfo : IElementInfo, IComparable
    {
        IComment Comment { get; set; }
        int Index { get; set; }
        IProjectFile ProjectFile { get; set; }
    }
}
