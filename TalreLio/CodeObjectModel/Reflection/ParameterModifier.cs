using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// How a parameter is passed. Flags: the parser combines them with |.
    /// </summary>
    [Flags]
    public enum ParameterModifier
    {
        None = 0,
        In = 1 << 0,
        Out = 1 << 1,
        Ref = 1 << 2,
        Params = 1 << 3,
        Optional = 1 << 4,
        This = 1 << 5,
        RetVal = 1 << 6,
        Const = 1 << 7,
        Default = 1 << 8
    }
}
