/*
 * A named code region that gives its raw source text.
 */
using System;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface ICodeRegionInfo : IElementInfo, IComparable
    {
        string Name { get; set; }
        string RawCode { get; }
    }
}
