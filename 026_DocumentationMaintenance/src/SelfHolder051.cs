using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.Text.Languages.DotNet.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for language.RegisterProjectAssembly(projectAssembly).
    /// </summary>
    internal static class SelfHolder051
    {
        public static void Register(ISyntaxLanguage language, IProjectAssembly projectAssembly)
        {
            language.RegisterProjectAssembly(projectAssembly);
        }
    }
}
