/*
 * A comment with its index, its text and its project file, and Rename replaces its line with new
 * text.
 */
using System;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface ICommentInfo : IElementInfo, IComparable
    {
        int Index { get; }
        string Text { get; }
        IProjectFileInfo ProjectFile { get; }
        string InvalidWord { get; set; }

        void Rename(string newCommentLine);
    }
}
