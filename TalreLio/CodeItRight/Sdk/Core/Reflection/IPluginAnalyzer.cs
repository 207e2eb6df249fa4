using System;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    /// <summary>
    /// An analyzer plug-in (PluginService loads the classes that implement it from the plug-ins
    /// folder): it runs over a line range of one file and gives its violations as rules.
    /// </summary>
    public interface IPluginAnalyzer
    {
        bool IsValid { get; }
        RulesCollection Run(IProjectFile projectFile, int startLine, int endLine);
        void Cleanup();
    }
}
