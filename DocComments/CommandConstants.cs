using System;

namespace DocComments
{
    /// <summary>
    /// The package's menu command group: every command ID it answers belongs to it.
    /// </summary>
    internal static class CommandConstants
    {
        public static readonly Guid CommandGroup = new Guid("0c6a1f5e-3b8d-4f5a-9a2e-6d7c1b4e8f20");
    }
}
