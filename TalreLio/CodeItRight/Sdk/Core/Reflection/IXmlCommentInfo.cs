using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IXmlCommentInfo : IElementInfo, IComparable
    {
        int Index { get; }
        string Text { get; }
        IProjectFileInfo ProjectFile { get; }
        string InvalidWord { get; set; }
        void Rename(string newCommentLine);
    }
}
