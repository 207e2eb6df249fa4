using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// The checks a documentation-maintenance scan runs (DocumentationMaintenanceService): the
    /// first two for missing comments, the third the sync check, the fourth the default-text check
    /// with the fifth beside it.
    /// </summary>
    [Flags]
    internal enum HolderFlags
    {
        FirstFlag = 1,
        SecondFlag = 2,
        ThirdFlag = 4,
        FourthFlag = 8,
        FifthFlag = 16,
        AllFlags = FirstFlag | SecondFlag | ThirdFlag | FourthFlag | FifthFlag
    }
}
