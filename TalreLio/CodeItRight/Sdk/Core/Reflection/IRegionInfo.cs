using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IRegionInfo : ICloneable, IComparable
    {
        int StartLine { get; set; }
        int StartColumn { get; set; }
        int StartOffset { get; set; }
        int EndLine { get; set; }
        int EndColumn { get; set; }
        int EndOffset { get; set; }
    }
}
