using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// What the parser service favours when it keeps parsed files.
    /// </summary>
    public enum OptimizeFor
    {
        None,
        Speed,
        Memory,
        Parsing,
        Behavior
    }
}
