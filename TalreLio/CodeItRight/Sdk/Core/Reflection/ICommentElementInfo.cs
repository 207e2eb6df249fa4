/*
 * Links a comment from the code object model to its project file and an index, and all three can
 * be set.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface ICommentElementInfo : IElementInfo, IComparable
    {
        int Index { get; set; }
        IProjectFile ProjectFile { get; set; }
        IComment Comment { get; set; }
    }
}
