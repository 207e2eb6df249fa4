using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// What a project builds.
    /// </summary>
    public enum ProjectOutputType
    {
        Unknown,
        Library,
        Exe,
        WinExe,
        AspNet,
        Other
    }
}
