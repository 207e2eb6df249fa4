using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Page of an options dialog to open first.
    /// </summary>
    public enum OptionType
    {
        None,
        General,
        Profiles,
        Manager,
        Local,
        Solution,
        Network,
        Proxy,
        Index,
        Search,
        HeaderAndFooter,
        ParallelLines,
        OptionalChanges,
        Own,
        Normal,
        SelectFolder
    }
}
