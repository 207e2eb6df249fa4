using System;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    /// <summary>
    /// The language of a project. Values follow the code object model's ProjectLanguage (VBNet is its
    /// VisualBasic), which ProjectInfo casts to this type. The rules spell C# and VB.NET several ways:
    /// each spelling is the same member.
    /// </summary>
    public enum ProjectInfoLanguage
    {
        Unknown = 0,
        CSharp = 1,
        VBNet = 2,
        CPlusPlus = 3,
        CS = CSharp,
        Csharp = CSharp,
        VB = VBNet,
        VbNet = VBNet,
        VBasic = VBNet,
        Basic = VBNet,
        VisualBasic = VBNet,
        VisualBasicNet = VBNet
    }
}
