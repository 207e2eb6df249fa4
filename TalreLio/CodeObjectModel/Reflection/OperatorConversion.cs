using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Kind of a user-defined conversion operator (VB Widening is Implicit, Narrowing is Explicit).
    /// </summary>
    public enum OperatorConversion
    {
        None,
        Implicit,
        Explicit
    }
}
