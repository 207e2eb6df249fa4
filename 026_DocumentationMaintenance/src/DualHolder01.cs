using System;
using Microsoft.VisualStudio.Shell;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for package.FindToolWindow(toolWindowType, id, create).
    /// </summary>
    internal static class DualHolder01
    {
        public static ToolWindowPane FindToolWindow(Package package, Type toolWindowType, int id, bool create)
        {
            return package.FindToolWindow(toolWindowType, id, create);
        }
    }
}
