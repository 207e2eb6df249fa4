using System;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    /// <summary>
    /// The output type of a project. Values follow the code object model's ProjectOutputType,
    /// which ProjectInfo casts to this type.
    /// </summary>
    public enum OutputTypeInfo
    {
        Library = 1,
        Exe = 2,
        Other = 5
    }
}
