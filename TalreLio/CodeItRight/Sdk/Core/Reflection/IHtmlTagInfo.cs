/*
 * An HTML tag element with a name, a numeric type, an index, a region and a settable project file.
 */
using System;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IHtmlTagInfo : IElementInfo, IComparable
    {
        IRegionInfo Region { get; }
        IProjectFileInfo ProjectFile { get; set; }
        string Name { get; set; }
        int Index { get; set; }
        int Type { get; set; }
    }
}
