using System;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    /// <summary>
    /// The language of a project. Values follow the code object model's ProjectLanguage (VBNet is its
    /// VisualBasic), which ProjectInfo casts to this type.
    /// </summary>
    public enum ProjectInfoLanguage
    {
        Unknown = 0,
        CSharp = 1,
        VBNet = 2
    }
}
