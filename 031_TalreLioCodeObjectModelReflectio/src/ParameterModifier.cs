using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// How a parameter is passed.
    /// </summary>
    public enum ParameterModifier
    {
        None,
        In,
        Out,
        Ref,
        Params,
        Optional,
        This,
        RetVal,
        Const,
        Default
    }
}
