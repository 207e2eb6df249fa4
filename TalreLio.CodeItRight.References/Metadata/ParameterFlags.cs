using System;

namespace Metadata
{
    /// <summary>
    /// How a parameter is passed, as the data file stores it.
    /// </summary>
    [Flags]
    internal enum ParameterFlags
    {
        None2 = 0,
        IsIn = 1,
        IsOut = 2,
        IsByRef = 4,
        IsParamArray = 8
    }
}
